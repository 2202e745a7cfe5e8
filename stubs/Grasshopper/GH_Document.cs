// Stand-in for Grasshopper (not served here): GH_Document with its solution, scheduled solutions, undo records (Grasshopper.Kernel.Undo), Instances.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Undo;

namespace Grasshopper.Kernel
{
    public enum GH_ProcessStep { PreProcess, Process, PostProcess }

    public class GH_Document
    {
        public delegate void GH_ScheduleDelegate(GH_Document doc);

        private readonly List<IGH_DocumentObject> m_objects = new List<IGH_DocumentObject>();
        private readonly List<GH_ScheduleDelegate> m_scheduleCallbacks = new List<GH_ScheduleDelegate>();
        private bool m_abortRequested;
        private bool m_newSolutionAfterCurrent;

        public GH_Document() { }

        public IList<IGH_DocumentObject> Objects => m_objects.AsReadOnly();
        public GH_ProcessStep SolutionState { get; private set; } = GH_ProcessStep.PostProcess;
        public GH_UndoUtil UndoUtil { get; } = new GH_UndoUtil();

        // Host entry point: true while a ScheduleSolution request waits for the host to run it.
        public bool HasScheduledSolution => ScheduleDelay >= 0;
        // The delay (ms) of the pending scheduled solution, or -1.
        public int ScheduleDelay { get; private set; } = -1;

        public static bool IsEscapeKeyDown() => false;
        public void RequestAbortSolution() { m_abortRequested = true; }

        // Adds an object: its attributes are made (CreateAttributes, laid out) and it pings this document.
        public bool AddObject(IGH_DocumentObject obj, bool update, int index = -1)
        {
            if (obj == null || m_objects.Contains(obj)) return false;
            if (index < 0 || index > m_objects.Count) m_objects.Add(obj); else m_objects.Insert(index, obj);
            if (obj is GH_DocumentObject d) d.m_document = this;
            if (obj is GH_Component c) foreach (var p in c.Params) if (p is GH_DocumentObject pd) pd.m_document = this;
            if (obj.Attributes == null) obj.CreateAttributes();
            obj.Attributes?.PerformLayout();
            if (update) NewSolution(false);
            return true;
        }

        // Records a solution to run after the delay; the callbacks run at its start. A host runs it with RunScheduledSolution().
        public void ScheduleSolution(int delay) => ScheduleSolution(delay, null);
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            if (callback != null) m_scheduleCallbacks.Add(callback);
            delay = Math.Max(0, delay);
            ScheduleDelay = ScheduleDelay < 0 ? delay : Math.Min(ScheduleDelay, delay);
        }

        // Host entry point: runs the pending scheduled solution (callbacks, then a new solution). False if none was scheduled.
        public bool RunScheduledSolution()
        {
            if (!HasScheduledSolution) return false;
            NewSolution(false);
            return true;
        }

        // Host entry point: runs scheduled solutions until none is left (or maxRounds); returns how many ran.
        public int SolveUntilIdle(int maxRounds = 1000)
        {
            int n = 0;
            while (n < maxRounds && RunScheduledSolution()) n++;
            return n;
        }

        // Host entry point: sets the persistent data of a parameter (an unwired input), as typing values into it would.
        public static void SetPersistentData(IGH_Param param, params object[] values)
        {
            ((IGH_ParamInternal)param).SetPersistentValues(values);
            if (param is GH_ActiveObject a) a.ExpireSolution(false);
        }

        internal static IGH_DocumentObject OwnerOf(IGH_Param param) => ((IGH_ParamInternal)param).OwnerObject;

        internal void NewSolutionOrQueue()
        {
            if (SolutionState == GH_ProcessStep.Process) m_newSolutionAfterCurrent = true;
            else if (SolutionState != GH_ProcessStep.PreProcess) NewSolution(false);
        }

        // Runs a solution: scheduled callbacks first, then every expired object, each after the objects it takes data from.
        public void NewSolution(bool expireAllObjects)
        {
            if (SolutionState == GH_ProcessStep.Process) { m_newSolutionAfterCurrent = true; return; }
            var callbacks = m_scheduleCallbacks.ToList();
            m_scheduleCallbacks.Clear();
            ScheduleDelay = -1;
            m_abortRequested = false;
            SolutionState = GH_ProcessStep.PreProcess;
            foreach (var cb in callbacks) cb(this);
            if (expireAllObjects) foreach (var o in m_objects.OfType<IGH_ActiveObject>()) o.ClearData();
            SolutionState = GH_ProcessStep.Process;
            var done = new HashSet<IGH_DocumentObject>();
            foreach (var o in m_objects.OfType<IGH_ActiveObject>().ToList())
            {
                if (m_abortRequested) break;
                Solve(o, done);
            }
            SolutionState = GH_ProcessStep.PostProcess;
            if (m_newSolutionAfterCurrent) { m_newSolutionAfterCurrent = false; ScheduleSolution(0); }
        }

        private void Solve(IGH_ActiveObject obj, HashSet<IGH_DocumentObject> done)
        {
            if (!done.Add(obj)) return;
            IEnumerable<IGH_Param> inputs = obj is GH_Component c ? c.Params.Input : obj is IGH_Param p ? new[] { p } : Enumerable.Empty<IGH_Param>();
            foreach (var input in inputs)
                foreach (var source in input.Sources)
                    if (OwnerOf(source) is IGH_ActiveObject upstream && m_objects.Contains(upstream)) Solve(upstream, done);
            if (obj.Phase != GH_SolutionPhase.Blank) return;
            obj.ComputeData();
        }
    }
}

namespace Grasshopper.Kernel.Undo
{
    public interface IGH_UndoAction { }

    public class GH_UndoRecord
    {
        public GH_UndoRecord(string name) { }
        public List<IGH_UndoAction> Actions { get; } = new List<IGH_UndoAction>();
        public void AddAction(IGH_UndoAction action) => Actions.Add(action);
    }

    public class GH_UndoUtil
    {
        public List<GH_UndoRecord> Records { get; } = new List<GH_UndoRecord>();
        public void RecordEvent(GH_UndoRecord record) => Records.Add(record);
        public void RecordGenericObjectEvent(string name, IGH_DocumentObject obj) => Records.Add(new GH_UndoRecord(name));
        public void RecordAddObjectEvent(string name, IGH_DocumentObject obj) => Records.Add(new GH_UndoRecord(name));
    }
}

namespace Grasshopper.Kernel.Undo.Actions
{
    public class GH_WireAction : IGH_UndoAction
    {
        public GH_WireAction(IGH_Param param) { }
    }
}

namespace Grasshopper
{
    public static partial class Instances
    {
        // Null unless a host sets one.
        public static GH_Canvas ActiveCanvas { get; set; }
        public static GUI.GH_CursorServer CursorServer { get; } = new GUI.GH_CursorServer();
    }
}
