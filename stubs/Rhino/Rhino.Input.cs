// Stand-in for RhinoCommon (not served here): Rhino.Input(.Custom) - GetPoint takes its picks from a queue the host program fills (GetPoint.HostPoints; null = the person presses Enter); nobody clicks here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Input
{
    public enum GetResult { Cancel = 1, Nothing = 2, Point = 8, CustomMessage = 14 }
}

namespace Rhino.Input.Custom
{
    public abstract class GetBaseClass : IDisposable
    {
        private static readonly ConcurrentQueue<object> _messages = new ConcurrentQueue<object>();
        private object _customMessage;

        // A message posted while a get is running makes that get return GetResult.CustomMessage.
        public static void PostCustomMessage(object messageData) => _messages.Enqueue(messageData);

        protected bool AcceptsCustomMessage { get; private set; }
        protected bool AcceptsNothing { get; private set; }
        public void AcceptCustomMessage(bool enable) => AcceptsCustomMessage = enable;
        public void AcceptNothing(bool enable) => AcceptsNothing = enable;
        public void SetCommandPrompt(string prompt) { }
        public object CustomMessage() => _customMessage;

        protected bool TakeCustomMessage()
        {
            if (!AcceptsCustomMessage || !_messages.TryDequeue(out var m)) return false;
            _customMessage = m;
            return true;
        }

        public void Dispose() { }
    }

    public class GetPointDrawEventArgs : EventArgs
    {
        public DisplayPipeline Display { get; } = new DisplayPipeline();
    }

    public class GetPointMouseEventArgs : EventArgs
    {
        public System.Drawing.Point WindowPoint { get; internal set; }
    }

    public class GetPoint : GetBaseClass
    {
        // Host hook: what a person would do at each Get(), in order: a point picked (world coordinates),
        // or null for pressing Enter. An empty queue means the person pressed Escape.
        public static ConcurrentQueue<Point3d?> HostPoints { get; } = new ConcurrentQueue<Point3d?>();

        private Point3d _point = Point3d.Unset;

        public bool FullFrameRedrawDuringGet { get; set; }
        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;
        public event EventHandler<GetPointMouseEventArgs> MouseDown;

        public GetResult Get(bool onMouseUp, bool get2DPoint)
        {
            if (TakeCustomMessage()) return GetResult.CustomMessage;
            if (!HostPoints.TryDequeue(out var pick)) return GetResult.Cancel;
            if (pick == null) return AcceptsNothing ? GetResult.Nothing : GetResult.Cancel;
            var p = pick.Value;
            _point = p;
            MouseDown?.Invoke(this, new GetPointMouseEventArgs { WindowPoint = RhinoViewport.ToClient(p) });
            DynamicDraw?.Invoke(this, new GetPointDrawEventArgs());
            return GetResult.Point;
        }

        public System.Drawing.Point Point2d() => RhinoViewport.ToClient(_point);
        public RhinoView View() => RhinoDoc.ActiveDoc.Views.ActiveView;
    }
}
