// The rest of ImageCapture: UpdateIsCapturing, which sets IsCapturing from the recording panel's two switches.
internal partial class ImageCapture
{
    // Capturing runs while frames are to be written as files or kept for the GIF (the recording panel's two switches).
    internal void UpdateIsCapturing()
    {
        // CaptureViewFrame calls this first, so a switch change takes effect on the next capture.
        IsCapturing = SaveFrameFiles || KeepFramesForGif;
    }
}
