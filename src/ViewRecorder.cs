/*
 * Captures the active Rhino viewport at a fixed size, optionally saving each frame as a numbered
 * PNG and buffering copies for an animated GIF. Capture is called once per frame, and ExportGif is
 * called afterwards to turn the buffered GDI+ bitmaps into ImageSharp frames through an in-memory
 * BMP. ExportGif then encodes a looping GIF and, if the buffer was not empty, disposes and clears
 * it whether or not encoding succeeded. ResourceLookup is the state the two methods share, and
 * CaptureEnabled and GifEnabled gate them.
 */
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects.Tables;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Processing.Processors.Quantization;

internal class ViewRecorder
{
    internal bool CaptureEnabled;
    internal bool GifEnabled;
    internal bool SavePngEnabled;
    internal int Width;
    internal int Height;
    /// <summary>
    /// ExportGif turns this into a GIF delay in hundredths of a second by dividing by 10, so the
    /// default 25 gives 2; integer division clamped to at least 1 makes any value under 20 give 1.
    /// </summary>
    internal int FrameTime;
    internal string OutputFolder;
    internal string FileNamePrefix;
    /// <summary>
    /// Holds clones owned by this recorder until ExportGif disposes them.
    /// </summary>
    internal List<Bitmap> ResourceLookup;

    internal ViewRecorder()
    {
        CaptureEnabled = false;
        GifEnabled = false;
        SavePngEnabled = false;
        Width = 3072;
        Height = 1728;
        FrameTime = 25;
        OutputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        FileNamePrefix = "Panorama360";
        ResourceLookup = new List<Bitmap>();
    }

    /// <summary>
    /// _loopCount is used only for the PNG file name and the error message.
    /// </summary>
    internal void Capture(int _loopCount)
    {
        if(CaptureEnabled == false)
        {
            return;
        }
        try
        {
            var doc = Rhino.RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                RhinoApp.WriteLine("No active Rhino document");
                return;
            }

            var views = doc.Views;                        // RhinoView collection
            RhinoView? view = views?.ActiveView;          // nullable RhinoView


            if (view is null)
            {
                RhinoApp.WriteLine("No active Rhino view");
                return;
            }

            using Bitmap? bitmap = view.CaptureToBitmap(
                new System.Drawing.Size(Width, Height),
                false,
                false,
                false);

            if (bitmap == null)
            {
                RhinoApp.WriteLine("Failed to capture viewport");
                return;
            }

            // Save the screenshot if enabled
            if (SavePngEnabled)
            {
                SaveScreenshot(bitmap, _loopCount);
            }

            // Save to GIF frame buffer if enabled
            if (GifEnabled)
            {
                // A clone is stored because the captured bitmap is disposed when the using scope
                // ends.
                ResourceLookup.Add((Bitmap)bitmap.Clone());
            }

        }
        catch (Exception ex)
        {
            RhinoApp.WriteLine($"Error capturing viewport frame {_loopCount}: {ex.Message}");
        }
    }

    private void SaveScreenshot(Bitmap bitmap, int frameNumber)
    {
        string dir = OutputFolder;
        // With the defaults, frame 3 becomes Panorama360_frame_3.png, and saving the same frame
        // number again overwrites that file.
        string path = Path.Combine(dir, $"{FileNamePrefix}_frame_{frameNumber}.png");

        try
        {
            Directory.CreateDirectory(OutputFolder);
            bitmap.Save(path, ImageFormat.Png);
        }
        catch (Exception ex)
        {
            RhinoApp.WriteLine($"Error saving screenshot {frameNumber} to {path}: {ex.Message}");
        }
    }

    internal void ExportGif(bool _Activate)
    {
        if(GifEnabled == false)
        {
            return;
        }
        if(_Activate == false)
        {
            return;
        }
        string gifPath = Path.Combine(OutputFolder, $"{FileNamePrefix}.gif");
        // An empty buffer returns before the try/finally, so there is nothing to dispose and no
        // file is written.
        if (ResourceLookup == null || ResourceLookup.Count == 0)
        {
            return;
        }

        int frameDelayMs = Math.Max(1, FrameTime / 10);

        Image<Rgba32>? gif = null;
        try
        {
            try
            {
                // The first buffered bitmap becomes the root frame, and its metadata carries the
                // loop setting, where a RepeatCount of 0 means loop forever.
                gif = Convert_Bitmap_To_Image(ResourceLookup[0]);
                gif.Metadata.GetGifMetadata().RepeatCount = 0; // infinite loop
                gif.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = frameDelayMs;

                for (int i = 1; i < ResourceLookup.Count; i++)
                {
                    using (var extraFrame = Convert_Bitmap_To_Image(ResourceLookup[i]))
                    {
                        extraFrame.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = frameDelayMs;
                        gif.Frames.AddFrame(extraFrame.Frames.RootFrame);
                    }
                }

                // A global color table gives all frames one shared palette, which the Wu quantizer
                // builds.
                var gifEncoder = new GifEncoder
                {
                    ColorTableMode = GifColorTableMode.Global,
                    Quantizer = new WuQuantizer()
                };

                gif.SaveAsGif(gifPath, gifEncoder);
                RhinoApp.WriteLine($"GIF saved to: {gifPath}");
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Error creating GIF: " + ex.Message);
            }
        }
        finally
        {
            // This runs after success or failure and empties the buffer, so the next recording
            // starts with no leftover frames.
            gif?.Dispose();

            foreach (var bmp in ResourceLookup)
                bmp.Dispose();
            ResourceLookup.Clear();
        }
    }
    // Converts a GDI+ Bitmap to an ImageSharp Image<Rgba32>
    private Image<Rgba32> Convert_Bitmap_To_Image(Bitmap bitmap)
    {
        using (var msIn = new MemoryStream())
        {
            // The bitmap is written to a stream as BMP so ImageSharp can decode it, and the stream
            // is rewound to the start before loading.
            bitmap.Save(msIn, ImageFormat.Bmp);
            msIn.Seek(0, SeekOrigin.Begin);
            return SixLabors.ImageSharp.Image.Load<Rgba32>(msIn);
        }
    }
}
