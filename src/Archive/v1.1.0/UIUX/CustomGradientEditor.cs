/*
 * Draws a horizontal color gradient with round markers for its stops, and lets the user recolor a
 * marker by clicking it with the primary button. OnPaint fills a bitmap column by column. Each
 * column's color comes from CalculateColorAt, which finds the two stops around a position and
 * blends them with InterpolateColors. The stops list and hoveredStop are shared between painting
 * and the mouse handlers, and both handlers call Invalidate to trigger a repaint. GradientChanged
 * is raised after a recolor is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;


namespace BellaNex.Archive.v1._1._0.UIUX;
public class CustomGradientEditor : Drawable
{
    public event EventHandler GradientChanged;
    /// <summary>
    /// CalculateColorAt scans forward and stops at the first stop at or past the position, so stops
    /// must be kept in ascending Position order.
    /// </summary>
    internal List<GradientStop> stops = new() { new(0, Theme.m[0]), new(0.25f, Theme.m[2]), new(0.5f, Theme.m[Values.a(15)]), new(0.75f, Theme.m[Values.a(45)]), new(1, Theme.m[Values.a(16)]) };
    
    /// <summary>
    /// Set by HandleMouseMove and read by OnPaint to enlarge and thicken the marker under the
    /// pointer; it is null when the pointer is over no marker.
    /// </summary>
    private GradientStop hoveredStop = null;

    //Default Constructor
    public CustomGradientEditor(int width, int height)
    {
        // The stops from the field initializer stay in place.
        MouseDown += HandleMouseDown;
        MouseMove += HandleMouseMove;
        Size = new Size(width, height);
    }

    //Overload Constructor for providing a list of chart color values
    public CustomGradientEditor(List<Color> gradientColors, int width, int height)
    {
        List<GradientStop> tempGradientStops = new();
        for (int i = 0; i < gradientColors.Count; i++)
        {
            // Spreads the colors evenly from 0 to 1; three colors give positions 0, 0.5 and 1. An
            // empty list leaves stops empty, so the bar paints transparent.
            float position = (float)i / (gradientColors.Count - 1);
            tempGradientStops.Add(new GradientStop(position, gradientColors[i]));
        }
        stops = tempGradientStops;

        MouseDown += HandleMouseDown;
        MouseMove += HandleMouseMove;
        Size = new Size(width, height);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics graphics = e.Graphics;
        graphics.AntiAlias = true;
        // The markers are centered vertically at a quarter of the control's height.
        int gradientStopY = Height / 4;
        int gradientStopRadius = 12;

        base.OnPaint(e);

        // Draw gradient bar
        using (Bitmap gradientBitmap = new(Width, Height, PixelFormat.Format32bppRgba))
        {
            for (int x = 0; x < Width; x++)
            {
                // The first column maps to 0 and the last to 1; with a width of 201, column 100
                // gives 0.5.
                float position = (float)x / (Width - 1);
                Color color = CalculateColorAt(position);

                for (int y = 0; y < Height; y++)
                {
                    gradientBitmap.SetPixel(x, y, color);
                }
            }

            graphics.DrawImage(gradientBitmap, 0, 0);
        }

        // Draw gradient stop indicators
        foreach (var stop in stops)
        {
            // A stop at 0.25 on a 200-pixel-wide control is centered at x = 50.
            int x = (int)(stop.Position * Width);
            // The hovered marker doubles its radius from 12 to 24.
            int radius = stop == hoveredStop ? gradientStopRadius * 2 : gradientStopRadius;

            RectangleF rect = new(x - radius, gradientStopY - radius, radius * 2, radius * 2);

            // Fill Color
            graphics.FillEllipse(stop.Color, rect);

            // Draw stop indicator outline
            using Pen blackPen = new(Colors.Black, stop == hoveredStop ? 2 : 1);
            graphics.DrawEllipse(blackPen, rect);
        }
    }

    private void HandleMouseDown(object sender, MouseEventArgs e)
    {
        int gradientStopY = Height - Values.a(43) + Values.a(68);
        int gradientStopRadius = 12;

        // Iterates over a copy, so changes to stops while the modal dialog is open can't break the
        // enumeration.
        foreach (var stop in stops.ToList())
        {
            int x = (int)(stop.Position * Width);
            // Hit testing always uses the base radius of 12, even when the marker is drawn
            // enlarged.
            RectangleF rect = new((float)(x - gradientStopRadius), (float)(gradientStopY - gradientStopRadius), (float)(gradientStopRadius * 2), (float)(gradientStopRadius * 2));
            bool stopContain = rect.Contains(e.Location);

            if (stopContain)
            {
                // Check if left mouse button clicked
                if (e.Buttons == MouseButtons.Primary)
                {
                    // Create a ColorDialog instance
                    try
                    {
                        ColorDialog colorDialog = new()
                        {
                            Color = stop.Color
                        };

                        // Only on Ok are the color, the event and the repaint applied; Cancel
                        // leaves the stop as it was.
                        if (colorDialog.ShowDialog(this) == DialogResult.Ok)
                        {
                            stop.Color = colorDialog.Color;

                            // Invoke GradientChanged event
                            GradientChanged?.Invoke(this, EventArgs.Empty);

                            Invalidate();
                        }
                    }
                    catch
                    {
                        // DO NOTHING...
                    }
                }

                // Stops after the first marker hit, whatever the button, so among overlapping
                // markers only the earliest in the list responds.
                break;
            }
        }
    }

    private void HandleMouseMove(object sender, MouseEventArgs e)
    {
        int gradientStopY = Height - Values.a(43) + Values.a(68);
        int gradientStopRadius = 12;

        GradientStop selectedStop = null;

        foreach (var stop in stops)
        {
            int x = (int)(stop.Position * Width);
            // The hover area extends 2 pixels past the radius on each side, giving a 28 by 28
            // square.
            RectangleF rect = new((float)(x - gradientStopRadius - 2), (float)(gradientStopY - gradientStopRadius - 2), (float)((gradientStopRadius + 2) * 2), (float)((gradientStopRadius + 2) * 2));
            bool stopContain = rect.Contains(e.Location);

            if (stopContain)
            {
                selectedStop = stop;
                break;
            }
        }

        // Repaints only when the hovered marker changes, not on every mouse move.
        if (selectedStop != hoveredStop)
        {
            hoveredStop = selectedStop;
            Invalidate();
        }
    }

    private Color CalculateColorAt(float position)
    {
        // Interpolation function to calculate color at a given position
        if (stops.Count == 0)
        {
            return Colors.Transparent;
        }
        if (stops.Count == 1)
        {
            return stops[0].Color;
        }

        // The loop leaves minStop as the last stop at or below position and maxStop as the first
        // at or above it. With stops at 0, 0.25 and 0.5, position 0.3 gives t = 0.05 / 0.25 = 0.2.
        GradientStop minStop = stops[0];
        GradientStop maxStop = stops[stops.Count - 1];

        foreach (var stop in stops)
        {
            if (stop.Position <= position)
            {
                minStop = stop;
            }

            if (stop.Position >= position)
            {
                maxStop = stop;
                break;
            }
        }

        // A position exactly on a stop makes both ends the same stop, so its color is returned
        // instead of dividing by zero.
        if (minStop == maxStop)
        {
            return minStop.Color;
        }

        float t = (position - minStop.Position) / (maxStop.Position - minStop.Position);
        return InterpolateColors(minStop.Color, maxStop.Color, t);
    }

    private Color InterpolateColors(Color color1, Color color2, float t)
    {
        // InterpolateColors Function
        static float LinearInterpolation(int v0, int v1, float t) => v0 + (float)(v1 - v0) * t;
        // Interpolation Function
        Color interpolatedColor = Color.FromArgb(
            (byte)LinearInterpolation(color1.Rb, color2.Rb, t),
            (byte)LinearInterpolation(color1.Gb, color2.Gb, t),
            (byte)LinearInterpolation(color1.Bb, color2.Bb, t),
            (byte)LinearInterpolation(color1.Ab, color2.Ab, t)
        );

        return interpolatedColor;
    }

    // Internal Class for the color gradient stop structure
    internal class GradientStop
    {
        /// <summary>
        /// A fraction of the control's width, from 0 at the left edge to 1 at the right.
        /// </summary>
        public float Position;

        public Color Color;

        public GradientStop(float position, Color color)
        {
            this.Position = position;
            this.Color = color;
        }
    }
}
