/*
 * Builds a closed rectangle outline in an Eto GraphicsPath, one corner and side at a time in
 * clockwise order from the top-left. Each corner is a quarter arc, or a zero-length line when its
 * radius is zero, and the straight sides join them. Radii are clamped first so the arcs fit.
 */
using System;
using Eto.Drawing;

namespace BellaNex.UI.Controls
{
    /// <summary>
    /// Extension methods for GraphicsPath to add geometric shapes
    /// </summary>
    public static class GraphicsPathExtensions
    {
        /// <summary>
        /// Adds a rectangle with optionally rounded corners to the path
        /// </summary>
        public static void AddRoundedRectangle(
            this GraphicsPath path,
            float width,
            float height,
            float nwRadius,
            float neRadius,
            float seRadius,
            float swRadius,
            float x = 0,
            float y = 0)
        {
            // The far edges come from the origin plus the size, so every arc and side below is
            // placed relative to x, y, right and bottom.
            float right = x + width;
            float bottom = y + height;

            // Ensure radii don't exceed half the smallest dimension
            float maxRadius = Math.Max(0, Math.Min(width, height) / 2);
            // Example: with width 40 and height 20, maxRadius is 10, so a radius of 15 becomes 10
            // and -3 becomes 0.
            nwRadius = Math.Max(0, Math.Min(nwRadius, maxRadius));
            neRadius = Math.Max(0, Math.Min(neRadius, maxRadius));
            seRadius = Math.Max(0, Math.Min(seRadius, maxRadius));
            swRadius = Math.Max(0, Math.Min(swRadius, maxRadius));

            // Starting a new figure keeps this outline from joining any earlier figure in the same
            // path.
            path.StartFigure();

            // Top-left corner
            if (nwRadius > 0)
            {
                // The arc's bounding box is a square of side 2r in the corner, swept 90 degrees
                // starting at 180.
                path.AddArc(x, y, nwRadius * 2, nwRadius * 2, 180, 90);
            }
            else
            {
                // A zero-length line marks the sharp corner point, so the top side begins exactly
                // at the corner.
                path.AddLine(x, y, x, y);
            }

            // Top side
            path.AddLine(x + nwRadius, y, right - neRadius, y);

            // Top-right corner
            if (neRadius > 0)
            {
                // The box starts at right minus 2r, so the arc stays inside the right edge.
                path.AddArc(right - neRadius * 2, y, neRadius * 2, neRadius * 2, 270, 90);
            }
            else
            {
                path.AddLine(right, y, right, y);
            }

            // Right side
            path.AddLine(right, y + neRadius, right, bottom - seRadius);

            // Bottom-right corner
            if (seRadius > 0)
            {
                path.AddArc(right - seRadius * 2, bottom - seRadius * 2, seRadius * 2, seRadius * 2, 0, 90);
            }
            else
            {
                path.AddLine(right, bottom, right, bottom);
            }

            // Bottom side
            path.AddLine(right - seRadius, bottom, x + swRadius, bottom);

            // Bottom-left corner
            if (swRadius > 0)
            {
                path.AddArc(x, bottom - swRadius * 2, swRadius * 2, swRadius * 2, 90, 90);
            }
            else
            {
                path.AddLine(x, bottom, x, bottom);
            }

            // Left side
            path.AddLine(x, bottom - swRadius, x, y + nwRadius);

            // Closing the figure joins the end of the left side back to the first corner.
            path.CloseFigure();
        }
    }
}
