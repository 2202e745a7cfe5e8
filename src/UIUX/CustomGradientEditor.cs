/*
 * Draws a horizontal color gradient from a list of positioned color stops and lets the user
 * recolor a stop with the mouse. OnPaint fills a bitmap column by column with colors from
 * GetInterpolatedColor. That method finds the two stops around a position and blends them through
 * InterpolateColors. OnPaint then draws each stop as a circle. OnMouseMove keeps the stop under
 * the pointer in selectedStop, which OnPaint enlarges, and OnMouseDown opens a color dialog on a
 * primary click over a stop, updates it and raises GradientChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;

namespace BellaNex.UIUX
{
    public class CustomGradientEditor : Drawable
    {
        /// <summary>
        /// Raised only after a stop's color was changed and confirmed through the dialog.
        /// </summary>
        public event EventHandler GradientChanged;
        /// <summary>
        /// Positions are fractions of the control width, listed in ascending order, which the
        /// interpolation loop relies on.
        /// </summary>
        internal List<ColorStop> color_stop = new List<ColorStop>() { new ColorStop(0, Colors.Blue), new ColorStop(0.2f, Colors.Green), new ColorStop(0.5f, Colors.Yellow), new ColorStop(0.8f, Colors.Orange), new ColorStop(1, Colors.Red) };
        /// <summary>
        /// Stop under the pointer as set by OnMouseMove, or null when none; OnPaint draws it with
        /// doubled radius and a thicker outline.
        /// </summary>
        private ColorStop selectedStop = null;

        public CustomGradientEditor(int width, int height)
        {
            this.Size = new Size(width, height);
            MouseDown += OnMouseDown;
            MouseMove += OnMouseMove;
        }
        public CustomGradientEditor(List<Color> gradientColors, int width, int height)
        {
            this.Size = new Size(width, height);
            List<ColorStop> map = new List<ColorStop>();
            for (int i = 0; i < gradientColors.Count; i++)
            {
                // For example, three colors get positions 0, 0.5 and 1.
                float pos = (float)i / (gradientColors.Count - 1); // Distribute evenly
                map.Add(new ColorStop(pos, gradientColors[i]));
            }
            color_stop = map;

            MouseDown += OnMouseDown;
            MouseMove += OnMouseMove;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            int barY = Height / 2;
            int stopSize = 6;

            g.AntiAlias = true;

            // Create a bitmap for pixel-by-pixel gradient rendering
            using (var bitmap = new Bitmap(Width, Height, PixelFormat.Format32bppRgba))
            {
                for (int x = 0; x < Width; x++)
                {
                    // Dividing by Width - 1 maps the last column to exactly 1, so the rightmost
                    // pixel takes the last stop's color.
                    float t = (float)x / (Width - 1); // Normalize to 0-1
					Eto.Drawing.Color color = GetInterpolatedColor(t);

                    // Set the pixel to the computed color
                    for (int y = 0; y < Height; y++)
                    {
                        bitmap.SetPixel(x, y, color);
                    }
                }

                g.DrawImage(bitmap, 2, 2); // Draw the gradient at (2, 2)
            }

            // Draw color stops
            foreach (var stop in color_stop)
            {
                // A stop at position 1 is centered on the right edge of the control.
                int px = (int)(stop.position * Width);
                int size = (stop == selectedStop) ? stopSize * 2 : stopSize;

                // Circle of radius size centered on the stop and on the vertical middle of the
                // control.
                var rect = new RectangleF(px - size, barY - size, size * 2, size * 2);
                g.FillEllipse(stop.color, rect);
                g.DrawEllipse(new Pen(Colors.Black, (stop == selectedStop) ? 2 : 1), rect);
            }
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            int barTop = Height - 20;
            int barY = Height / 2;
            int stopSize = 6;

            foreach (var stop in color_stop.ToList()) // ToList to avoid modification errors
            {
                int px = (int)(stop.position * Width);
                // Hit box is 12 by 12 pixels around the stop center, matching the normal circle
                // even when the stop is drawn enlarged.
                var rect = new RectangleF(px - stopSize, barY - stopSize, stopSize * 2, stopSize * 2);

                if (rect.Contains(e.Location))
                {
                    // The search ends at the first stop hit; only the primary button opens the
                    // dialog, other buttons do nothing.
                    if (e.Buttons == MouseButtons.Primary) // Left click - open color picker
                    {
                        try
                        {
							var colorDialog = new ColorDialog { Color = stop.color };
                            // Color, event and repaint happen only on confirmation; cancelling
                            // changes nothing, and any exception from the dialog is swallowed.
                            if (colorDialog.ShowDialog(this) == DialogResult.Ok)
                            {
                                stop.color = colorDialog.Color;
                                GradientChanged?.Invoke(this, EventArgs.Empty);
                                Invalidate();
                            }
                        }
                        catch
                        {
                            // Ignored for robustness
                        }
                        return;
                    }
                    return;
                }
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            int barTop = Height - 20;
            int barY = Height / 2;
            int stopSize = 6;
            ColorStop closestStop = null;

            foreach (var stop in color_stop)
            {
                int px = (int)(stop.position * Width);
                // Hover box reaches 2 pixels further on each side than the click box, 16 by 16,
                // and the first stop found wins.
                var rect = new RectangleF(px - stopSize - 2, barY - stopSize - 2, (stopSize + 2) * 2, (stopSize + 2) * 2);

                if (rect.Contains(e.Location))
                {
                    closestStop = stop;
                    break;
                }
            }

            // Skips repainting while the pointer stays over the same stop or stays off every stop.
            if (selectedStop == closestStop) return; // Don't invalidate if same object
            selectedStop = closestStop;
            Invalidate();
        }

        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            // Clears the highlight and repaints only when a stop was selected.
            if (selectedStop != null)
            {
                selectedStop = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Returns the color at a position from 0 to 1: Transparent with no stops, the only stop's
        /// color with one.
        /// </summary>
        private Eto.Drawing.Color GetInterpolatedColor(float position)
        {
            if (color_stop.Count == 0)
                return Colors.Transparent;

            if (color_stop.Count == 1)
                return color_stop[0].color;

            ColorStop prev = color_stop[0];
            ColorStop next = color_stop[color_stop.Count - 1];

            // Walks stops in order: prev ends as the last stop at or before the position, next as
            // the first at or after it; with the defaults, 0.35 gives prev at 0.2 and next at 0.5.
            foreach (var stop in color_stop)
            {
                if (stop.position <= position)
                    prev = stop;
                if (stop.position >= position)
                {
                    next = stop;
                    break;
                }
            }

            // An exact hit on a stop makes prev and next the same stop, so no division by zero
            // occurs below.
            if (prev == next)
                return prev.color;
            else
            {
                // Continuing the example, t = (0.35 - 0.2) / (0.5 - 0.2) = 0.5, halfway from Green
                // to Yellow.
                float t = (position - prev.position) / (next.position - prev.position);
                return InterpolateColors(prev.color, next.color, t);
            }
        }

		private Eto.Drawing.Color InterpolateColors(Eto.Drawing.Color a, Eto.Drawing.Color b, float t)
        {
			// Each byte channel is blended as a + (b - a) * t, and the cast truncates, so a = 0, b
			// = 255, t = 0.5 gives 127.
			return Eto.Drawing.Color.FromArgb(
                (byte)(a.Rb + (b.Rb - a.Rb) * t),
                (byte)(a.Gb + (b.Gb - a.Gb) * t),
                (byte)(a.Bb + (b.Bb - a.Bb) * t),
                (byte)(a.Ab + (b.Ab - a.Ab) * t)
            );
        }

        /// <summary>
        /// Color is reassigned in place by OnMouseDown, so the change is seen directly through the
        /// shared list.
        /// </summary>
        internal class ColorStop
        {
            public float position;
			public Eto.Drawing.Color color;

			public ColorStop(float position, Eto.Drawing.Color color)
            {
                this.position = position;
                this.color = color;
            }
        }
    }
}
