// The rest of ImageCapture: the names under which the template's recording panel and the run components
// reach its settings (one field each, in declaration order: sx..td, n, o), and its two short operations.
internal partial class ImageCapture
{
    internal ref bool sx => ref IsCapturing;
    internal ref bool sy => ref SkipMemoryCache;
    internal ref bool sz => ref SkipFileSave;
    internal ref int ta => ref CaptureWidth;
    internal ref int tb => ref CaptureHeight;
    internal ref int tc => ref DelayDivisor;
    internal ref int td => ref CaptureInterval;
    internal ref string n => ref OutputFolder;
    internal ref string o => ref FileNamePrefix;

    // The same settings as the physics and network run components name them.
    internal ref bool UseMultithreading => ref IsCapturing;
    internal ref bool UseCuda => ref SkipMemoryCache;
    internal ref bool UseNetwork => ref SkipFileSave;
    internal ref int StepsCount => ref DelayDivisor;
    internal ref int PhysicsStepsPerSecond => ref CaptureInterval;
    internal ref int ThreadsPerBlock => ref CaptureHeight;
    internal ref int BlockCount => ref CaptureWidth;
    internal ref string SliderName => ref FileNamePrefix;
    internal ref string LoadedUserSettings => ref OutputFolder;
    internal ref bool FlagOption1 => ref IsCapturing;
    internal ref bool FlagOption2 => ref SkipMemoryCache;
    internal ref bool FlagOption3 => ref SkipFileSave;
    internal ref int IntOption1 => ref DelayDivisor;
    internal ref int IntOption2 => ref CaptureInterval;
    internal ref int IntOption3 => ref CaptureWidth;
    internal ref int IntOption4 => ref CaptureHeight;
    internal ref string TextOption1 => ref OutputFolder;
    internal ref string TextOption2 => ref FileNamePrefix;

    // Capturing runs while frames are to be written as files or kept for the GIF (the recording panel's two switches).
    internal void a()
    {
        IsCapturing = SkipFileSave || SkipMemoryCache;
    }

    internal void b(bool resetIndex) => DisposeFrames(resetIndex);

    internal void Reset(bool resetIndex) => DisposeFrames(resetIndex);
}
