// Stand-in for RhinoCommon (not served here): Rhino.Display - the display pipeline draws nothing; a view captures a blank bitmap; the viewport is a plan (top) view, one pixel per model unit, screen y pointing down (-Y).
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum PointStyle { Simple = 1, RoundSimple = 15, RoundActivePoint = 17 }

    public class DisplayMaterial
    {
        public DisplayMaterial(Color diffuse) { }
    }

    public class DisplayPipeline
    {
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) { }
        public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, float radius, Color color) { }
        public void DrawDot(Point3d worldPosition, string text, Color dotColor, Color textColor) { }
        public void DrawCurve(Curve curve, Color color, int thickness) { }
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) { }
        public void DrawMeshFalseColors(Mesh mesh) { }
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) { }
        public void DrawSubDShaded(SubD subd, DisplayMaterial material) { }
    }

    public class RhinoView
    {
        public RhinoViewport ActiveViewport { get; } = new RhinoViewport();

        public Bitmap CaptureToBitmap(Size size, bool grid, bool worldAxes, bool cplaneAxes) => new Bitmap(size.Width, size.Height);
    }

    public class RhinoViewport
    {
        internal const double PixelsPerUnit = 1.0;

        internal static System.Drawing.Point ToClient(Point3d p) =>
            new System.Drawing.Point((int)Math.Round(p.X * PixelsPerUnit), (int)Math.Round(-p.Y * PixelsPerUnit));

        public Point2d WorldToClient(Point3d worldPoint) => new Point2d(worldPoint.X * PixelsPerUnit, -worldPoint.Y * PixelsPerUnit);

        // The vertical line through the screen point, from far above to far below.
        public bool GetFrustumLine(double screenX, double screenY, out Line worldLine)
        {
            double x = screenX / PixelsPerUnit, y = -screenY / PixelsPerUnit;
            worldLine = new Line(new Point3d(x, y, 1.0e4), new Point3d(x, y, -1.0e4));
            return true;
        }

        public bool GetWorldToScreenScale(Point3d pointInFrustum, out double pixelsPerUnit)
        {
            pixelsPerUnit = PixelsPerUnit;
            return true;
        }
    }
}
