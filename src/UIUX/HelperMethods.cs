/*
 * Adds a closed rounded rectangle to an Eto GraphicsPath, with a separate radius for each corner.
 * The shape is offset by x and y and traced clockwise from the top-left corner.
 */
using Eto.Drawing;
using System;

namespace BellaNex.UIUX
{
    public static class GraphicsPathExtensions
    {
        public static void AddRoundedRectangle(this GraphicsPath path, float width, float height, float nwRadius, float neRadius, float seRadius, float swRadius, float x = 0, float y = 0)
        {
            var right = x + width;
            var bottom = y + height;
            var halfWidth = width / 2;
            var halfHeight = height / 2;

            path.StartFigure();

            // Each radius is clamped to half the smaller side; for example, a 40×10 box with
            // radius 8 gets radius 5.
            nwRadius = Math.Min(nwRadius, Math.Min(halfWidth, halfHeight));
            neRadius = Math.Min(neRadius, Math.Min(halfWidth, halfHeight));
            seRadius = Math.Min(seRadius, Math.Min(halfWidth, halfHeight));
            swRadius = Math.Min(swRadius, Math.Min(halfWidth, halfHeight));

            var oneRadius = nwRadius > 0;

            if (oneRadius)
                path.AddArc(x, y, nwRadius * 2, nwRadius * 2, 180, 90);
            else
                path.AddLine(x, y, x, y); // sets the current point

            path.AddLine(x + nwRadius, y, right - neRadius, y);

            if (neRadius > 0)
                path.AddArc(right - neRadius * 2, y, neRadius * 2, neRadius * 2, 270, 90);
            else
                path.AddLine(right, y, right, y);

            path.AddLine(right, y + neRadius, right, bottom - seRadius);

            if (seRadius > 0)
                path.AddArc(right - seRadius * 2, bottom - seRadius * 2, seRadius * 2, seRadius * 2, 0, 90);
            else
                path.AddLine(right, bottom, right, bottom);

            path.AddLine(right - seRadius, bottom, x + swRadius, bottom);

            if (swRadius > 0)
                path.AddArc(x, bottom - swRadius * 2, swRadius * 2, swRadius * 2, 90, 90);
            else
                path.AddLine(x, bottom, x, bottom);

            // The left edge returns to the start of the top-left corner, and CloseFigure seals the
            // outline.
            path.AddLine(x, bottom - swRadius, x, y + nwRadius);
            path.CloseFigure();
        }
    }
}
