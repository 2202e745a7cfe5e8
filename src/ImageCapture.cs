/*
 * Captures the active Rhino view as bitmaps keyed by a frame index, optionally writing each one as
 * a PNG and keeping a clone in memory, then encodes the kept frames as a looping GIF with
 * ImageSharp. CaptureIfChanged and RequestCapture both lead into CaptureViewFrame, which first
 * refreshes IsCapturing through UpdateIsCapturing and checks the settings, then records the index
 * in LastFrameIndex. ExportGif turns each kept frame into an ImageSharp image, flattens
 * transparency onto opaque black, quantizes each frame to its own palette and writes the file. It
 * then disposes the kept frames but leaves LastFrameIndex as it was.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Display;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Processing.Processors.Quantization;
using Bitmap = System.Drawing.Bitmap;

internal partial class ImageCapture
{
    internal bool IsCapturing;
    internal bool KeepFramesForGif;
    internal bool SaveFrameFiles;
    internal int CaptureWidth;
    internal int CaptureHeight;
    /// <summary>
    /// Sets the GIF frame delay as round(100 / DelayDivisor) hundredths of a second, with a minimum
    /// of 1. For example, 10 gives 10 (0.1 s), 3 gives 33, and 240 rounds to 0 and is raised to 1.
    /// </summary>
    internal int DelayDivisor;
    /// <summary>
    /// A capture that isn't forced happens only when the frame index is a multiple of this value.
    /// For example, 3 captures frames 0, 3, 6 and so on.
    /// </summary>
    internal int CaptureInterval;

    /// <summary>
    /// Width and height, interval and delay divisor are checked against these bounds when they are
    /// used, and a capture or export is refused with a message if any is outside them.
    /// </summary>
    private const int MinCaptureSize = 1;
    private const int MaxCaptureSize = 8192;
    private const int MinCaptureInterval = 1;
    private const int MaxCaptureInterval = 100000;
    private const int MinDelayDivisor = 1;
    private const int MaxDelayDivisor = 240;

    internal string OutputFolder;
    internal string FileNamePrefix;
    /// <summary>
    /// Holds clones owned by this class, which DisposeFrames releases.
    /// </summary>
    internal List<Bitmap> Frames;
    /// <summary>
    /// A value of -1 means no frame has been captured since the last reset.
    /// </summary>
    internal int LastFrameIndex;

    internal ImageCapture()
    {
        IsCapturing = false;
        KeepFramesForGif = false;
        SaveFrameFiles = false;
        CaptureWidth = 1920;
        CaptureHeight = 1080;
        DelayDivisor = 10;
        CaptureInterval = 1;
        OutputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        FileNamePrefix = "capture";
        Frames = new List<Bitmap>();
        LastFrameIndex = -1;
    }

    /// <summary>
    /// Passing false keeps LastFrameIndex, so a later CaptureIfChanged for that same index still
    /// skips the capture after the frames are released.
    /// </summary>
    internal void DisposeFrames(bool resetIndex = true)
    {
        foreach (Bitmap frame in Frames)
        {
            frame?.Dispose();
        }
        Frames.Clear();

        if (resetIndex)
        {
            LastFrameIndex = -1;
        }
    }

    /// <summary>
    /// Forces a capture, ignoring CaptureInterval, but only when the index differs from the last
    /// one captured. Calling it again with the same index does nothing.
    /// </summary>
    internal void CaptureIfChanged(int frameIndex)
    {
        if (LastFrameIndex != frameIndex)
        {
            CaptureViewFrame(frameIndex, true);
        }
    }

    /// <summary>
    /// Unlike CaptureIfChanged, this one is filtered by CaptureInterval and captures again even if
    /// the index was just captured.
    /// </summary>
    internal void RequestCapture(int frameIndex)
    {
        CaptureViewFrame(frameIndex, false);
    }

    internal void CaptureViewFrame(int frameIndex, bool force)
    {
        UpdateIsCapturing();
        if (!IsCapturing)
        {
            return;
        }

        try
        {
            if (!IsInRange(CaptureInterval, MinCaptureInterval, MaxCaptureInterval))
            {
                RhinoApp.WriteLine($"Capture interval {CaptureInterval} is out of range ({MinCaptureInterval} - {MaxCaptureInterval}).");
                return;
            }

            // Forced captures skip this filter. The interval was checked first, so the modulo
            // never divides by zero.
            if (!force && frameIndex % CaptureInterval != 0)
            {
                return;
            }

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                RhinoApp.WriteLine("No active document to capture.");
                return;
            }

            RhinoView view = doc.Views?.ActiveView;
            if (view == null)
            {
                RhinoApp.WriteLine("No active view to capture.");
                return;
            }

            if (!IsInRange(CaptureWidth, MinCaptureSize, MaxCaptureSize) || !IsInRange(CaptureHeight, MinCaptureSize, MaxCaptureSize))
            {
                RhinoApp.WriteLine($"Capture size {CaptureWidth} x {CaptureHeight} is out of range ({MinCaptureSize} - {MaxCaptureSize}).");
                return;
            }

            // The bitmap is disposed at the end of this block, so anything that must outlive it is
            // cloned.
            using (Bitmap bitmap = view.CaptureToBitmap(new System.Drawing.Size(CaptureWidth, CaptureHeight), false, false, false))
            {
                if (bitmap == null)
                {
                    RhinoApp.WriteLine("View capture returned no image.");
                    return;
                }

                if (SaveFrameFiles)
                {
                    SaveFrame(bitmap, frameIndex);
                }

                if (KeepFramesForGif)
                {
                    // A clone is stored because the captured bitmap itself is disposed when the
                    // using block ends.
                    Frames.Add((Bitmap)bitmap.Clone());
                }

                // This is set only after a capture succeeds, even if neither saving nor keeping is
                // turned on. Failed or skipped captures leave the previous value.
                LastFrameIndex = frameIndex;
            }
        }
        catch (Exception ex)
        {
            RhinoApp.WriteLine($"Capture of frame {frameIndex} failed: {ex.Message}");
        }
    }

    private static bool IsInRange(int value, int min, int max)
    {
        return value >= min && value <= max;
    }

    private void SaveFrame(Bitmap bitmap, int frameIndex)
    {
        // For example, prefix "capture" and frame 12 give capture_12.png, and any existing file
        // with that name is overwritten. A failed save is reported but doesn't stop the frame from
        // being kept.
        string path = Path.Combine(OutputFolder, $"{FileNamePrefix}_{frameIndex}.png");
        try
        {
            Directory.CreateDirectory(OutputFolder);
            bitmap.Save(path, ImageFormat.Png);
        }
        catch (Exception ex)
        {
            RhinoApp.WriteLine($"Saving frame {frameIndex} to {path} failed: {ex.Message}");
        }
    }

    /// <summary>
    /// The early returns leave the kept frames in place. Once an export is attempted, whether it
    /// succeeds or fails, the frames are disposed.
    /// </summary>
    internal void ExportGif(bool export)
    {
        if (!KeepFramesForGif)
        {
            return;
        }

        if (!export)
        {
            return;
        }

        string path = Path.Combine(OutputFolder, FileNamePrefix + ".gif");
        if (Frames == null || Frames.Count == 0)
        {
            return;
        }

        if (!IsInRange(DelayDivisor, MinDelayDivisor, MaxDelayDivisor))
        {
            RhinoApp.WriteLine($"Delay divisor {DelayDivisor} is out of range ({MinDelayDivisor} - {MaxDelayDivisor}).");
            return;
        }

        int frameDelay = Math.Max(1, (int)Math.Round(100.0 / DelayDivisor));
        Image<Rgba32> image = null;
        try
        {
            try
            {
                image = ToImageSharp(Frames[0]);
                // Every frame is made fully opaque over black before encoding.
                FlattenAlpha(image, new Rgba32(0, 0, 0, 255));
                image.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = frameDelay;
                // A repeat count of 0 makes the GIF loop forever.
                image.Metadata.GetGifMetadata().RepeatCount = 0;

                for (int i = 1; i < Frames.Count; i++)
                {
                    using (Image<Rgba32> frame = ToImageSharp(Frames[i]))
                    {
                        FlattenAlpha(frame, new Rgba32(0, 0, 0, 255));
                        frame.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = frameDelay;
                        image.Frames.AddFrame(frame.Frames.RootFrame);
                    }
                }

                QuantizerOptions options = new QuantizerOptions
                {
                    MaxColors = 256,
                    Dither = KnownDitherings.FloydSteinberg,
                    DitherScale = 1f
                };

                // Local color tables give each frame its own palette of up to 256 colors, built by
                // the Wu quantizer with Floyd–Steinberg dithering.
                GifEncoder encoder = new GifEncoder
                {
                    ColorTableMode = GifColorTableMode.Local,
                    Quantizer = new WuQuantizer(options)
                };

                image.SaveAsGif(path, encoder);
                RhinoApp.WriteLine("GIF saved: " + path);
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("GIF export failed: " + ex.Message);
            }
        }
        finally
        {
            image?.Dispose();
            DisposeFrames(false);
        }
    }

    /// <summary>
    /// Converts a System.Drawing bitmap to a new ImageSharp image that the caller must dispose.
    /// Non-ARGB formats are first converted into a temporary 32bpp ARGB copy, which is then locked
    /// and read byte by byte.
    /// </summary>
    private Image<Rgba32> ToImageSharp(Bitmap bitmap)
    {
        if (bitmap == null)
        {
            throw new ArgumentNullException(nameof(bitmap));
        }

        System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
        Bitmap source = bitmap;
        Bitmap converted = null;
        try
        {
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                converted = bitmap.Clone(rect, PixelFormat.Format32bppArgb);
                source = converted;
            }

            BitmapData data = source.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                int stride = data.Stride;
                // The stride is negative for bitmaps stored bottom-up, so its absolute value is
                // used as the row length and the sign chooses the row order.
                int rowBytes = Math.Abs(stride);
                int height = source.Height;
                byte[] buffer = new byte[rowBytes * height];
                Marshal.Copy(data.Scan0, buffer, 0, buffer.Length);

                Image<Rgba32> result = new Image<Rgba32>(source.Width, height);
                result.ProcessPixelRows(accessor =>
                {
                    for (int y = 0; y < height; y++)
                    {
                        int rowStart = stride >= 0 ? y * rowBytes : (height - 1 - y) * rowBytes;
                        Span<Rgba32> row = accessor.GetRowSpan(y);
                        for (int x = 0; x < row.Length; x++)
                        {
                            int index = rowStart + x * 4;
                            // Format32bppArgb stores each pixel in memory as blue, green, red,
                            // alpha, so the bytes are reordered into RGBA here.
                            row[x] = new Rgba32(buffer[index + 2], buffer[index + 1], buffer[index], buffer[index + 3]);
                        }
                    }
                });
                return result;
            }
            finally
            {
                // The bits are unlocked before the outer finally disposes the converted copy,
                // which may be the bitmap that was locked.
                source.UnlockBits(data);
            }
        }
        finally
        {
            converted?.Dispose();
        }
    }

    /// <summary>
    /// Blends each pixel over the background using its alpha and rounds to the nearest value. For
    /// example, red 255 at alpha 128 over black gives (255·128 + 0 + 127) / 255 = 128.
    /// </summary>
    private static void FlattenAlpha(Image<Rgba32> image, Rgba32 background)
    {
        image.ProcessPixelRows(accessor =>
        {
            for (int y = 0; y < image.Height; y++)
            {
                Span<Rgba32> row = accessor.GetRowSpan(y);
                for (int x = 0; x < row.Length; x++)
                {
                    Rgba32 pixel = row[x];
                    // Fully opaque pixels are already final and are skipped.
                    if (pixel.A == 255)
                    {
                        continue;
                    }

                    int alpha = pixel.A;
                    int inverse = 255 - alpha;
                    byte r = (byte)((pixel.R * alpha + background.R * inverse + 127) / 255);
                    byte g = (byte)((pixel.G * alpha + background.G * inverse + 127) / 255);
                    byte b = (byte)((pixel.B * alpha + background.B * inverse + 127) / 255);
                    row[x] = new Rgba32(r, g, b, 255);
                }
            }
        });
    }
}
