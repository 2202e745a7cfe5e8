/*
 * Extends Eto's GraphicsPath with one method that appends a closed rectangle whose four corners
 * each take their own radius. It walks clockwise from the top-left corner, adding an arc or a
 * zero-length line per corner and a straight line per edge, then closes the figure.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace BellaNex.Archive.v1._1._0.UIUX
{
    public static class GraphicsPathExtensions
    {
        /// <summary>
        /// A radius of zero or less adds a zero-length line at the square corner, so the
        /// neighbouring edges still meet at that point.
        /// </summary>
        public static void AddRoundedRectangle(this GraphicsPath path, float width, float height,
            float nwRadius, float neRadius, float seRadius, float swRadius, float x = 0, float y = 0)
        {
            // x and y are the top-left origin and default to 0; right and bottom are absolute edge
            // coordinates.
            float right = x + width;
            float bottom = y + height;

            float halfWidth = width / 2;
            float halfHeight = height / 2;

            // Each radius is capped at half the shorter side, so two arcs on one side can at most
            // touch; e.g. width 40, height 10, radius 8 becomes 5.
            nwRadius = Math.Min(nwRadius, Math.Min(halfWidth, halfHeight));
            neRadius = Math.Min(neRadius, Math.Min(halfWidth, halfHeight));
            seRadius = Math.Min(seRadius, Math.Min(halfWidth, halfHeight));
            swRadius = Math.Min(swRadius, Math.Min(halfWidth, halfHeight));

            // Start our path figure
            path.StartFigure();

            // Top Left Corner
            if (nwRadius > 0)
                path.AddArc(x, y, nwRadius * 2, nwRadius * 2, 180f, 90f);
            else
                path.AddLine(x, y, x, y);

            // Top Edge
            path.AddLine(x + nwRadius, y, right - neRadius, y);

            // Top Right Corner
            if (neRadius > 0)
                path.AddArc(right - neRadius * 2, y, neRadius * 2, neRadius * 2, 270f, 90f);
            else
                path.AddLine(right, y, right, y);

            // Right Edge
            path.AddLine(right, y + neRadius, right, bottom - seRadius);

            // Bottom Right Corner
            if (seRadius > 0)
                path.AddArc(right - seRadius * 2, bottom - seRadius * 2, seRadius * 2, seRadius * 2, 0, 90);
            else
                path.AddLine(right, bottom, right, bottom);

            // Bottom Edge
            path.AddLine(right - seRadius, bottom, x + swRadius, bottom);

            // Bottom Left Corner
            if (swRadius > 0)
                path.AddArc(x, bottom - swRadius * 2, swRadius * 2, swRadius * 2, 90, 90);
            else
                path.AddLine(x, bottom, x, bottom);

            // Left Edge
            path.AddLine(x, bottom - swRadius, x, y + nwRadius);

            // The left edge ends at (x, y + nwRadius), where the first arc begins, so closing
            // gives a fillable outline.
            path.CloseFigure();
        }
    }

}
