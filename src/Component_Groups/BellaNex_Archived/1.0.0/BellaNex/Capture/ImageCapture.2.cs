// The rest of ImageCapture: the names under which the template's recording panel and the run components
// reach its settings (one field each, in declaration order: sx..td, n, o), and its two short operations.
internal partial class ImageCapture
{
    // Capturing runs while frames are to be written as files or kept for the GIF (the recording panel's two switches).
    internal void UpdateIsCapturing()
    {
        IsCapturing = SaveFrameFiles || KeepFramesForGif;
    }
}
