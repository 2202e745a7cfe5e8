using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static BellaNex.Tests.TestHost;

namespace BellaNex.Tests
{
    // The CA chain: agent type, environment, programs, compile and run, through the stand-in document.
    public class CATests
    {
        /// <summary>
        /// Single throws unless output 1 holds exactly one item, so every caller also asserts that
        /// the run component produced one message.
        /// </summary>
        private static string Message(CAChain c) => (string)Output(c.Run, 1).Single();

        /// <summary>
        /// Takes the number just before the word, so a message containing "2 waiting" gives
        /// Count(c, "waiting") == 2. A missing word makes the match fail and int.Parse throw.
        /// </summary>
        private static int Count(CAChain c, string word) => int.Parse(Regex.Match(Message(c), @"(-?\d+) " + word).Groups[1].Value);

        private static int Step(CAChain c) => int.Parse(Regex.Match(Message(c), @"step (\d+)").Groups[1].Value);

        // A click on a button of the run component (a rectangle its attributes draw), then the solutions it schedules.
        private static void Click(CAChain c, string rectangle, int solutions) => TestHost.Click(c.Run, rectangle).SolveUntilIdle(solutions);

        [Fact]
        public void AgentTypeComponentTurnsTargetsAndGroupIntoAnAgentType()
        {
            var c = CAChain.Build(3, 200);
            object agentType = Output(c.Agent, 0).Single();
            Assert.Equal("0", Get(agentType, "_Name"));
            Assert.Equal(3, Get(agentType, "_Count"));
            // Both sides are compared item by item, so the agent type must keep the targets in the
            // exit program's output order.
            Assert.Equal(Output(c.ExitProgram, 0), ((IList)Get(agentType, "_Targets")).Cast<object>());
            Assert.Equal(Output(c.EntranceProgram, 0), ((IList)Get(agentType, "_Gates")).Cast<object>());
        }

        [Fact]
        public void ProgramComponentPlacesAProgramAtItsLocation()
        {
            var c = CAChain.Build(1, 200);
            object exit = Output(c.ExitProgram, 0).Single();
            Assert.Equal("100", Get(exit, "_Name"));
            Assert.Equal(Exit, Get(exit, "_Location"));
            // compiled, the agent enters at the entrance's ground cell and walks to the exit's
            object agent = Get(((IList)Get(Output(c.Compile, 1).Single(), "_AgentInstancesList"))[0], "_Characteristics");
            object target = ((IList)Get(agent, "_Targets")).Cast<object>().Single();
            Assert.Equal(Exit, Get(target, "_Location"));
            Assert.Equal(19, Get(target, "Index"));
            Assert.Equal(20, Get(Get(agent, "_Gate"), "Index"));
        }

        [Fact]
        public void EnvironmentComponentRefusesModesOtherThanTrail()
        {
            var c = CAChain.Build(3, 200);
            Assert.Single(Output(c.Environment, 0));

            // Only a mode of 1.0 is set here; the Build default, which the first assertion shows
            // is accepted, is left as it is. Expiring without recompute and then solving
            // explicitly makes the environment run again with the new value.
            GH_Document.SetPersistentData(c.Environment.Params.Input[0], 1.0);
            c.Environment.ExpireSolution(false);
            c.Doc.NewSolution(false);
            Assert.Empty(Output(c.Environment, 0));
            Assert.Contains(c.Environment.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("Trail"));
        }

        [Fact]
        public void EnvironmentMeshesEveryFaceOfABrepGround()
        {
            // one Brep whose two faces are the two 15 x 3 halves of the ground
            var halves = Brep.CreatePlanarBreps(new[] { 0.0, 3.0 }.Select(y => new PolylineCurve(new[] { new Point3d(0, y, 0), new Point3d(15, y, 0), new Point3d(15, y + 3, 0), new Point3d(0, y + 3, 0), new Point3d(0, y, 0) })), 0.01);
            ((IList)Get(halves[0], "_faces")).Add(((IList)Get(halves[1], "_faces"))[0]);
            var environment = new BellaNex.Domain.CA.Melvofen_CA_Environment(0, halves[0], new List<GeometryBase>(), new BellaNex.Defaults.CA.Melvofen_CA_MilieuDefaults(""), 0.01);
            // A maximum of y = 6 needs the second half's face; meshing only the first face would
            // stop at y = 3.
            Assert.Equal(new Point3d(15, 6, 0), ((Mesh)Get(environment, "_Ground")).GetBoundingBox(true).Max);
        }

        [Theory]
        [InlineData(30.0, true)]
        [InlineData(80.0, false)]
        public void AgentsMeetOnlyNearTheirAge(double otherAge, bool meet)
        {
            // two moving agents of one sociability in a sociable environment: the first of age 30 tries to meet the second
            var c = CAChain.Build(2, 200);
            object simulation = Output(c.Compile, 1).Single();
            var agents = (IList)Get(simulation, "_AgentInstancesList");
            Set(Get(agents[0], "_Characteristics"), "_Age", 30.0);
            Set(Get(agents[1], "_Characteristics"), "_Age", otherAge);
            Set(Get(agents[1], "_Characteristics"), "_Sociability", Get(Get(agents[0], "_Characteristics"), "_Sociability"));
            Set(Get(agents[1], "_State"), "_CurrentStatus", Enum.Parse(Plugin.GetType("AgentStatus"), "Moving"));
            Set(Get(simulation, "_Environment"), "_Sociability", 1.0);
            // TryInteract takes a set typed to the agent class, which the test can only build by
            // reflection.
            object modified = Activator.CreateInstance(typeof(HashSet<>).MakeGenericType(agents[0].GetType()));
            Assert.Equal(meet, Call(agents[0], "TryInteract", agents, Get(simulation, "_Environment"), Get(simulation, "_SimulationDefaults"), modified));
        }

        [Fact]
        public void CompileCreatesTheAgentsOfEachAgentType()
        {
            var c = CAChain.Build(3, 200);
            Assert.Equal("CA_Simulation_41", Output(c.Compile, 1).Single().ToString());
            Assert.Equal(3, Output(c.Compile, 2).Count);
            // Output 0 is the ground mesh that compile passes on.
            Assert.Equal(40, ((Mesh)Output(c.Compile, 0).Single()).Faces.Count);
        }

        [Fact]
        public void CompileWithoutAgentTypeWarns()
        {
            var c = CAChain.Build(3, 200, withAgentType: false);
            // The warning text is the one the document raises when a required input is empty.
            // SolveInstance is then skipped, which leaves output 1 empty.
            Assert.Contains("Input parameter Agent Types failed to collect data", c.Compile.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(Output(c.Compile, 1));
        }

        [Fact]
        public void RunMovesAgentsCellByCellAndRetiresThemAtTheExit()
        {
            var c = CAChain.Build(2, 200);
            Assert.StartsWith("CA simulation stopped", Message(c));

            Click(c, "Boxs", 3);
            string before = Message(c);
            // A single further solution must already change the message, showing that each
            // solution advances the run.
            c.Doc.SolveUntilIdle(1);
            Assert.NotEqual(before, Message(c));

            c.Doc.SolveUntilIdle(2000);
            Assert.StartsWith("CA simulation completed", Message(c));
            Assert.Equal(2, Count(c, "retired"));
            // Cell 19 is the exit's ground cell found in
            // ProgramComponentPlacesAProgramAtItsLocation, so both agents retire at the exit.
            Assert.Equal(2, Regex.Matches(Message(c), @"retired at cell 19 ").Count);
        }

        [Fact]
        public void PauseHoldsStepAdvancesOneAndStopResets()
        {
            var c = CAChain.Build(2, 200);
            Click(c, "Boxs", 5);
            // Per the test's name, less_Record pauses, edit_Record advances one step and
            // more_Record stops and resets the step to 0.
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
            var c = CAChain.Build(3, 200);
            Click(c, "Boxs", 2);
            // Two solutions after the click leave the step at 1: one agent has entered and the
            // other two still wait.
            Assert.Equal(1, Step(c));
            Assert.Equal(2, Count(c, "waiting"));

            c.Doc.SolveUntilIdle(40);
            // After 40 more solutions the step is 41. The second agent entered at step 40, so only
            // one still waits.
            Assert.Equal(41, Step(c));
            Assert.Equal(1, Count(c, "waiting"));
        }

        [Fact]
        public void NoAgentEntersAfterTheStartPointSteps()
        {
            // With 1 as the second argument, only the agent entering at step 0 gets in. The run
            // still completes, with one agent retired and one never entering.
            var c = CAChain.Build(2, 1);
            Click(c, "Boxs", 2000);
            Assert.StartsWith("CA simulation completed", Message(c));
            Assert.Equal(1, Count(c, "retired"));
            Assert.Equal(1, Count(c, "waiting"));
        }

        [Fact]
        public void AReachedTargetGivesWayToTheNextAndAnUnreachedOneStays()
        {
            var c = CAChain.Build(1, 200);
            object simulation = Output(c.Compile, 1).Single();
            object agent = ((IList)Get(simulation, "_AgentInstancesList"))[0];
            var targets = (IList)Get(Get(agent, "_Characteristics"), "_Targets");
            object exit = targets[0];
            // Passing true lets Activator use a non-public parameterless constructor of the target
            // type.
            object here = Activator.CreateInstance(exit.GetType(), true);
            Set(here, "Index", 5);
            targets.Insert(0, here);
            // The agent now stands on the inserted target's cell 5 but not on the exit's cell.
            Set(Get(agent, "_State"), "_CurrentLocation", 5);

            var agents = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(agent.GetType()));
            agents.Add(agent);
            // The first call drops the reached target at cell 5, which leaves the exit first
            // again. The second call keeps the exit, which the agent has not reached.
            Call(simulation, "AdvanceReachedTargets", agents);
            Assert.Same(exit, targets[0]);
            Call(simulation, "AdvanceReachedTargets", agents);
            Assert.Single(targets);
        }
    }
}
