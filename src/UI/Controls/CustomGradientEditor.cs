/*
 * Draws a horizontal color gradient from a list of stops and puts a round marker on each stop,
 * which the user can hover and click to recolor. OnPaint fills a bitmap column by column:
 * GetPositionFromX turns each column into a 0..1 value and InterpolateColor turns that value into
 * a color. It then draws the markers at the places GetMarkerPosition gives. The mouse handlers
 * share _selectedMarker, which the painter enlarges. A primary click on a marker opens a color
 * dialog, changes the stop in place and raises GradientChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;

namespace BellaNex.UI.Controls
{
    public class CustomGradientEditor : Drawable
    {
        /// <summary>
        /// Base radius of a marker in pixels. A hovered marker is drawn at 1.25 times this (5), and
        /// hit tests use 1.2 times this (4.8).
        /// </summary>
        private const float MarkerRadius = 4f;
        private const float GradientHeight = 8f;
        private const float GradientMargin = 2f;
        // ============================================================================
        // FIELDS
        // ============================================================================
        internal List<GradientStop> stops = new List<GradientStop>
        {
            new GradientStop(0.0f, AppTheme.Palette[0]),
            new GradientStop(0.5f, AppTheme.Palette[2]),
            new GradientStop(0.75f, AppTheme.Palette[2]),
            new GradientStop(0.9f, AppTheme.Palette[3]),
            new GradientStop(1.0f, AppTheme.Palette[4])
        };
        /// <summary>
        /// Holds the stop under the mouse, not a persistent selection. It is compared by reference
        /// against entries in stops.
        /// </summary>
        private GradientStop? _selectedMarker = null;
        /// <summary>
        /// Raised only after a stop's color is changed through the dialog, never on hover.
        /// </summary>
        public event EventHandler? GradientChanged;
        // ============================================================================
        // CONSTRUCTORS
        // ============================================================================
        public CustomGradientEditor(int width, int height)
        {
            Size = new Size(width, height);
            InitializeComponent();
        }
        public CustomGradientEditor(List<Color> gradientColors, int width, int height)
        {
            // Replaces the default stops with evenly spaced ones built from the given colors.
            stops = ConvertFromColorList(gradientColors);
            Size = new Size(width, height);
            InitializeComponent();
        }
        // ============================================================================
        // INITIALIZATION
        // ============================================================================
        private void InitializeComponent()
        {
            MouseDown += OnMouseDown;
            MouseMove += OnMouseMove;
            MouseLeave += OnMouseLeave;
        }
        // ============================================================================
        // CONVERSION METHODS
        // ============================================================================
        private static List<GradientStop> ConvertFromColorList(List<Color> colors)
        {
            if (colors == null)
                throw new ArgumentNullException(nameof(colors));
            if (colors.Count == 0)
                throw new ArgumentException("Colors list cannot be empty.", nameof(colors));
            // A single color gets one stop at 1.0. InterpolateColor returns that color for every
            // t, so the position has no visible effect.
            if (colors.Count == 1)
            {
                return new List<GradientStop> { new GradientStop(1.0f, colors[0]) };
            }
            var colorSteps = new List<GradientStop>(colors.Count);
            for (int i = 0; i < colors.Count; i++)
            {
                // The count is at least 2 here, so the divisor is never zero. For example, 5
                // colors give positions 0, 0.25, 0.5, 0.75 and 1.
                float position = (float)i / (colors.Count - 1);
                colorSteps.Add(new GradientStop(position, colors[i]));
            }
            return colorSteps;
        }
        // ============================================================================
        // PAINTING
        // ============================================================================
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            graphics.AntiAlias = true;
            // =====================================
            // Draw Gradient Background
            // =====================================
            using (var bitmap = new Bitmap(Width, Height, PixelFormat.Format32bppRgba))
            {
                for (int x = 0; x < Width; x++)
                {
                    // t is clamped, so columns inside the left and right inset take the first and
                    // last stop colors.
                    float t = GetPositionFromX(x);
                    var color = InterpolateColor(t);
                    for (int y = 0; y < Height; y++)
                    {
                        bitmap.SetPixel(x, y, color);
                    }
                }
                graphics.DrawImage(bitmap, 0, 0);
            }
            // =====================================
            // Draw Color Markers
            // =====================================
            using (var thin = new Pen(Colors.Black, 1))
            using (var thick = new Pen(Colors.Black, 2))
                foreach (var colorStep in stops)
                {
                    // Reference equality, because GradientStop does not override equality.
                    bool isSelected = colorStep == _selectedMarker;
                    float radius = isSelected ? MarkerRadius * 1.25f : MarkerRadius;
                    var markerBounds = GetMarkerBounds(colorStep, radius);
                    graphics.FillEllipse(colorStep.Color, markerBounds);
                    Pen selectedMarkerBorder = isSelected ? thick : thin;
                    graphics.DrawEllipse(selectedMarkerBorder, markerBounds);
                }
        }
        // ============================================================================
        // MOUSE EVENTS
        // ============================================================================
        private void OnMouseDown(object? sender, MouseEventArgs e)
        {

            // The list is copied before searching and the first hit in list order wins, so where
            // markers overlap the earlier stop takes the click.
            var clickedMarker = stops.ToList().FirstOrDefault(cs =>
                GetMarkerBounds(cs, MarkerRadius * 1.2f).Contains(e.Location));
            if (clickedMarker == null)
                return;

            // Only the primary button opens the dialog. Other buttons on a marker do nothing.
            if (e.Buttons == MouseButtons.Primary)
            {
                // Any exception from creating or showing the dialog is discarded, and the stop
                // keeps its color.
                try
                {
                    e.Handled = true;
                    var colorDialog = new ColorDialog
                    {
                        Color = clickedMarker.Color
                    };
                    if (colorDialog.ShowDialog(this) == DialogResult.Ok)
                    {
                        // The stop object is changed in place. Because it is the same instance
                        // held in stops, the repaint after Invalidate shows the new color.
                        clickedMarker.Color = colorDialog.Color;
                        GradientChanged?.Invoke(this, EventArgs.Empty);
                        Invalidate();
                    }
                }
                catch
                {
                }
            }
        }
        private void OnMouseMove(object? sender, MouseEventArgs e)
        {
            GradientStop? hoveredMarker = null;
            foreach (var colorStep in stops)
            {
                var markerBounds = GetMarkerBounds(colorStep, MarkerRadius * 1.2f);
                if (markerBounds.Contains(e.Location))
                {
                    hoveredMarker = colorStep;
                    break;
                }
            }
            // Repaints only when the hovered marker changes, not on every mouse move.
            if (_selectedMarker != hoveredMarker)
            {
                _selectedMarker = hoveredMarker;
                Invalidate();
            }
        }
        private void OnMouseLeave(object? sender, MouseEventArgs e)
        {
            if (_selectedMarker != null)
            {
                _selectedMarker = null;
                Invalidate();
            }
        }
        // ============================================================================
        // GEOMETRY METHODS
        // ============================================================================
        private float GetGradientStartX()
        {
            // The gradient is inset by the enlarged marker radius, so end markers fit inside the
            // control. Width 200 gives min(5, 100) = 5; width 6 gives min(5, 3) = 3.
            return Math.Min(MarkerRadius * 1.25f, Math.Max(0, Width / 2f));
        }
        private PointF GetMarkerPosition(GradientStop colorStep)
        {
            float startX = GetGradientStartX();
            // With width 200, gradientWidth is 200 - 10 = 190, and a stop at 0.5 lands at x = 5 +
            // 95 = 100.
            float gradientWidth = Math.Max(0, Width - 2 * startX);

            // Positions outside 0..1 are clamped here for drawing only. InterpolateColor uses the
            // raw value.
            float positionT = Math.Max(0, Math.Min(1, colorStep.Position));

            return new PointF(
                startX + positionT * gradientWidth,
                Height / 2f
            );
        }
        private RectangleF GetMarkerBounds(GradientStop colorStep, float radius)
        {
            var position = GetMarkerPosition(colorStep);
            return new RectangleF(
                position.X - radius,
                position.Y - radius,
                radius * 2,
                radius * 2
            );
        }
        /// <summary>
        /// Inverse of GetMarkerPosition's x mapping. With width 200, x = 100 gives (100 - 5) / 190
        /// = 0.5.
        /// </summary>
        private float GetPositionFromX(float x)
        {
            float startX = GetGradientStartX();
            float gradientWidth = Width - 2 * startX;
            // A control too narrow for any gradient maps every column to 0, which avoids a
            // division by zero or a negative width.
            if (gradientWidth <= 0) return 0;
            return Math.Max(0, Math.Min(1, (x - startX) / gradientWidth));
        }
        // ============================================================================
        // COLOR INTERPOLATION
        // ============================================================================
        private Color InterpolateColor(float t)
        {
            // No color steps: return transparent
            if (stops.Count == 0)
                return Colors.Transparent;

            // Only one color step: return its color
            if (stops.Count == 1)
                return stops[0].Color;

            // These defaults stay in place if no stop passes the tests, for example when t lies
            // below the first stop.
            GradientStop startStep = stops[0];
            GradientStop endStep = stops[stops.Count - 1];

            // Find two adjacent color steps to interpolate between
            foreach (var step in stops)
            {
                // The loop assumes the stops are sorted by ascending Position. startStep becomes
                // the last stop at or before t, and endStep the first stop at or after t. With the
                // default stops and t = 0.8, startStep is 0.75 and endStep is 0.9.
                if (step.Position <= t)
                    startStep = step;

                // When t sits exactly on a stop, that stop becomes both startStep and endStep. The
                // equal-reference check below then returns its color and avoids a zero divisor.
                if (step.Position >= t)
                {
                    endStep = step;
                    break;
                }
            }

            // If t is outside all steps or on a step, return that step's color
            if (startStep == endStep)
                return startStep.Color;

            // Interpolate between the two color steps
            float localT = (t - startStep.Position) / (endStep.Position - startStep.Position);

            // Use normal linear interpolation:
            return InterpolateColorComponents(startStep.Color, endStep.Color, localT);
        }
        /// <summary>
        /// Linear blend of each byte channel, truncated by the cast. Red 0 to 255 at t = 0.4 gives
        /// 102.
        /// </summary>
        private Color InterpolateColorComponents(Color startColor, Color endColor, float t)
        {

            return Color.FromArgb(
                (byte)(startColor.Rb + (endColor.Rb - startColor.Rb) * t),
                (byte)(startColor.Gb + (endColor.Gb - startColor.Gb) * t),
                (byte)(startColor.Bb + (endColor.Bb - startColor.Bb) * t),
                (byte)(startColor.Ab + (endColor.Ab - startColor.Ab) * t));
        }
        // ============================================================================
        // COLOR STEP CLASS
        // ============================================================================
        internal class GradientStop
        {
            /// <summary>
            /// Nothing in this class checks that Position lies in range or keeps the list sorted.
            /// </summary>
            public float Position { get; set; } // 0..1
            public Eto.Drawing.Color Color { get; set; }

            public GradientStop(float position, Eto.Drawing.Color color)
            {
                Position = position;
                this.Color = color;
            }
        }
    } 
}
