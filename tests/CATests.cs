using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BellaNex.Components.CA;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace BellaNex.Tests
{
    // The CA chain: agent type, environment, programs, compile and run, through the stand-in document.
    public class CATests
    {
        // 15 x 6 ground, cut into 1.5 cells (10 x 4): the entrance lies in cell 20, the exit in cell 19
        private static readonly Point3d Entrance = new Point3d(0.75, 3.75, 0);
        private static readonly Point3d Exit = new Point3d(14.25, 2.25, 0);

        private class Chain
        {
            internal GH_Document Doc = new GH_Document();
            internal ConstructCAEnvironment Environment = new ConstructCAEnvironment();
            internal ConstructCAProgram EntranceProgram = new ConstructCAProgram();
            internal ConstructCAProgram ExitProgram = new ConstructCAProgram();
            internal ConstructCAAgentType Agent = new ConstructCAAgentType();
            internal Melvofen_CompileCASimulation Compile = new Melvofen_CompileCASimulation();
            internal RunCASimulation Run = new RunCASimulation();
        }

        private static Chain Build(int agents, int startPoints, bool withAgentType = true)
        {
            var c = new Chain();
            foreach (GH_Component component in new GH_Component[] { c.Environment, c.EntranceProgram, c.ExitProgram, c.Agent, c.Compile, c.Run })
                c.Doc.AddObject(component, false);

            var outline = new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(15, 0, 0), new Point3d(15, 3, 0), new Point3d(15, 6, 0), new Point3d(0, 6, 0), new Point3d(0, 3, 0), new Point3d(0, 0, 0) });
            GH_Document.SetPersistentData(c.Environment.Params.Input[1], Mesh.CreateFromClosedPolyline(outline));
            GH_Document.SetPersistentData(c.EntranceProgram.Params.Input[2], Entrance);
            GH_Document.SetPersistentData(c.ExitProgram.Params.Input[2], Exit);

            c.Agent.Params.Input[1].AddSource(c.ExitProgram.Params.Output[0]);
            c.Agent.Params.Input[7].AddSource(c.EntranceProgram.Params.Output[0]);
            GH_Document.SetPersistentData(c.Agent.Params.Input[6], (double)agents);

            GH_Document.SetPersistentData(c.Compile.Params.Input[0], true);
            if (withAgentType) c.Compile.Params.Input[1].AddSource(c.Agent.Params.Output[0]);
            c.Compile.Params.Input[2].AddSource(c.EntranceProgram.Params.Output[0]);
            c.Compile.Params.Input[2].AddSource(c.ExitProgram.Params.Output[0]);
            c.Compile.Params.Input[3].AddSource(c.Environment.Params.Output[0]);

            GH_Document.SetPersistentData(c.Run.Params.Input[0], startPoints);
            c.Run.Params.Input[2].AddSource(c.Compile.Params.Output[1]);

            c.Doc.NewSolution(false);
            return c;
        }

        private static List<object> Output(GH_Component component, int index) =>
            component.Params.Output[index].VolatileData.AllData(true).Select(g => g is Grasshopper.Kernel.Types.GH_ObjectWrapper w ? w.Value : g.ScriptVariable()).ToList();

        private static string Message(Chain c) => (string)Output(c.Run, 1).Single();

        private static int Count(Chain c, string word) => int.Parse(Regex.Match(Message(c), @"(-?\d+) " + word).Groups[1].Value);

        private static int Step(Chain c) => int.Parse(Regex.Match(Message(c), @"step (\d+)").Groups[1].Value);

        // A click on a button of the run component (a rectangle its attributes draw), then the solutions it schedules.
        private static void Click(Chain c, string rectangle, int solutions)
        {
            var attributes = c.Run.Attributes;
            attributes.PerformLayout();
            object value = attributes.GetType().GetField(rectangle, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(attributes);
            RectangleF rect = value is List<RectangleF> list ? list[0] : (RectangleF)value;
            var canvas = new GH_Canvas { Document = c.Doc };
            var e = new GH_CanvasMouseEvent(new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f));
            attributes.RespondToMouseDown(canvas, e);
            attributes.RespondToMouseUp(canvas, e);
            c.Doc.SolveUntilIdle(solutions);
        }

        [Fact]
        public void AgentTypeComponentTurnsTargetsAndGroupIntoAnAgentType()
        {
            var c = Build(3, 200);
            Assert.Equal("AgentType = 0", Output(c.Agent, 0).Single().ToString());
        }

        [Fact]
        public void ProgramComponentPlacesAProgramAtItsLocation()
        {
            var c = Build(3, 200);
            Assert.Equal("CA: 100", Output(c.ExitProgram, 0).Single().ToString());
        }

        [Fact]
        public void EnvironmentComponentRefusesModesOtherThanTrail()
        {
            var c = Build(3, 200);
            Assert.Single(Output(c.Environment, 0));

            GH_Document.SetPersistentData(c.Environment.Params.Input[0], 1.0);
            c.Environment.ExpireSolution(false);
            c.Doc.NewSolution(false);
            Assert.Empty(Output(c.Environment, 0));
            Assert.Contains(c.Environment.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("Trail"));
        }

        [Fact]
        public void CompileCreatesTheAgentsOfEachAgentType()
        {
            var c = Build(3, 200);
            Assert.Equal("CA_Simulation_41", Output(c.Compile, 1).Single().ToString());
            Assert.Equal(3, Output(c.Compile, 2).Count);
            Assert.Equal(40, ((Mesh)Output(c.Compile, 0).Single()).Faces.Count);
        }

        [Fact]
        public void CompileWithoutAgentTypeWarns()
        {
            var c = Build(3, 200, withAgentType: false);
            Assert.Contains("CompileCASimulation Input \"Agent Types\" has no data", c.Compile.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(Output(c.Compile, 1));
        }

        [Fact]
        public void RunMovesAgentsCellByCellAndRetiresThemAtTheExit()
        {
            var c = Build(2, 200);
            Assert.StartsWith("CA simulation stopped", Message(c));

            Click(c, "Boxs", 3);
            string before = Message(c);
            c.Doc.SolveUntilIdle(1);
            Assert.NotEqual(before, Message(c));

            c.Doc.SolveUntilIdle(2000);
            Assert.StartsWith("CA simulation completed", Message(c));
            Assert.Equal(2, Count(c, "retired"));
            Assert.Equal(2, Regex.Matches(Message(c), @"retired at cell 19 ").Count);
        }

        [Fact]
        public void PauseHoldsStepAdvancesOneAndStopResets()
        {
            var c = Build(2, 200);
            Click(c, "Boxs", 5);
            Click(c, "less_Record", 1);
            int paused = Step(c);
            c.Doc.SolveUntilIdle(5);
            Assert.Equal(paused, Step(c));
            Assert.Contains("paused", Message(c));

            Click(c, "edit_Record", 1);
            Assert.Equal(paused + 1, Step(c));

            Click(c, "more_Record", 1);
            Assert.Equal(0, Step(c));
        }

        [Fact]
        public void AgentsEnterOneByOneAfterTheGateDelay()
        {
            // the gate's delay is 40 steps: one agent enters at step 0, the next at step 40
            var c = Build(3, 200);
            Click(c, "Boxs", 2);
            Assert.Equal(1, Step(c));
            Assert.Equal(2, Count(c, "waiting"));

            c.Doc.SolveUntilIdle(40);
            Assert.Equal(41, Step(c));
            Assert.Equal(1, Count(c, "waiting"));
        }

        [Fact]
        public void NoAgentEntersAfterTheStartPointSteps()
        {
            var c = Build(2, 1);
            Click(c, "Boxs", 2000);
            Assert.StartsWith("CA simulation completed", Message(c));
            Assert.Equal(1, Count(c, "retired"));
            Assert.Equal(1, Count(c, "waiting"));
        }

        [Fact]
        public void AReachedTargetGivesWayToTheNextAndAnUnreachedOneStays()
        {
            var c = Build(1, 200);
            object simulation = Output(c.Compile, 1).Single();
            object agent = ((IList)Field(simulation, "_AgentInstancesList"))[0];
            var targets = (IList)Field(Field(agent, "_Characteristics"), "_Targets");
            object exit = targets[0];
            object here = Activator.CreateInstance(exit.GetType(), true);
            here.GetType().GetField("Index", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(here, 5);
            targets.Insert(0, here);
            object state = Field(agent, "_State");
            state.GetType().GetField("_CurrentLocation", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(state, 5);

            var agents = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(agent.GetType()));
            agents.Add(agent);
            MethodInfo advance = simulation.GetType().GetMethod("AdvanceReachedTargets", BindingFlags.Instance | BindingFlags.NonPublic);
            advance.Invoke(simulation, new[] { agents });
            Assert.Same(exit, targets[0]);
            advance.Invoke(simulation, new[] { agents });
            Assert.Single(targets);
        }

        private static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }
}
