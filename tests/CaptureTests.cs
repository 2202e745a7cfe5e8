using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BellaNex.Components.CA;
using BellaNex.UI.Controls;
using Xunit;
using static BellaNex.Tests.TestHost;

namespace BellaNex.Tests
{
    // Viewport capture (ImageCapture) switched on in the settings window's recording panel, during a CA run.
    public class CaptureTests
    {
        // Opens the run's settings window; in its recording panel presses the given toggles (0: frames as files,
        // 1: frames kept for the GIF), types the interval and a small capture size, and picks the folder with its button.
        private static string SwitchOn(RunCASimulation run, int interval, params int[] toggles)
        {
            var recording = Panel(run, 4);
            foreach (int t in toggles) Press(recording.OfType<CustomToggle>().ElementAt(t));
            var boxes = recording.OfType<CustomTextBox>().ToList();
            // boxes[1] is the interval, and boxes[2] and boxes[3] are the capture width and
            // height. The test checks that the PNG is 16 by 9.
            Type(boxes[1], interval.ToString());
            Type(boxes[2], "16");
            Type(boxes[3], "9");

            // A fresh folder per test keeps one run's frames from being counted by another.
            string folder = Path.Combine(Path.GetTempPath(), "bellanex-capture-" + Guid.NewGuid().ToString("N"));
            // The stubbed save dialog returns this queued path. Frames are written beside it as
            // frame_N.png, and the GIF as frame.gif.
            Eto.Forms.SaveFileDialog.HostFileNames.Enqueue(Path.Combine(folder, "frame"));
            Press(recording.OfType<CustomButton>().First());
            return folder;
        }

        // Clicks the run button, then solves until the run has completed.
        private static int RunToTheEnd(RunCASimulation run)
        {
            Click(run, "Boxs").SolveUntilIdle(2000);
            string message = (string)Output(run, 1).Single();
            Assert.StartsWith("CA simulation completed", message);
            return int.Parse(Regex.Match(message, @"step (\d+)").Groups[1].Value);
        }

        private static int[] Frames(string folder)
            => Directory.GetFiles(folder, "frame_*.png").Select(f => int.Parse(Regex.Match(Path.GetFileName(f), @"_(\d+)\.png").Groups[1].Value)).OrderBy(i => i).ToArray();

        [Fact]
        public void WithBothRecordingSwitchesOnARunWritesEachStepAsPngAndItsEndAsGif()
        {
            var run = CAChain.Build(1, 200).Run;
            string folder = SwitchOn(run, 1, 0, 1);
            int steps = RunToTheEnd(run);

            // Frames are numbered from 1, one per step, with no gap.
            Assert.Equal(Enumerable.Range(1, steps), Frames(folder));
            using (var png = System.Drawing.Image.FromFile(Path.Combine(folder, "frame_1.png")))
                Assert.Equal(new Size(16, 9), png.Size);
            // every step once in the GIF: the last frame, captured by the step, is not captured again at the end
            using (var gif = SixLabors.ImageSharp.Image.Load(Path.Combine(folder, "frame.gif")))
                Assert.Equal(steps, gif.Frames.Count);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheFileSwitchAloneWritesEveryIntervalthStepAndTheLastButNoGif()
        {
            var run = CAChain.Build(1, 200).Run;
            string folder = SwitchOn(run, 4, 0);
            int steps = RunToTheEnd(run);

            // If the last step were a multiple of 4, the final frame would coincide with an
            // interval frame and the expected list would repeat it. For example, 22 steps give
            // frames 4, 8, 12, 16, 20 and 22.
            Assert.NotEqual(0, steps % 4);
            Assert.Equal(Enumerable.Range(1, steps / 4).Select(i => 4 * i).Concat(new[] { steps }), Frames(folder));
            Assert.False(File.Exists(Path.Combine(folder, "frame.gif")));
            Directory.Delete(folder, true);
        }
    }
}
