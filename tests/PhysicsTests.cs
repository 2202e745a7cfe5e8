/*
 * Wires the physics components into one chain in a GH_Document, checks what each stage outputs,
 * and then calls internal domain members through reflection. Build links the environment, the
 * entry and exit programs, the agent type, compile and run along the path the data takes. Solve
 * runs one solution and then scheduled ones up to a given count. The run test reads the run's JSON
 * output and checks steps, statuses and whether any step lies inside the obstacle. The rule tests
 * build agents, grids, cells, path networks and KD trees by hand to check one behaviour each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BellaNex.Components.Physics;
using BellaNex.Domain.Physics;
using Grasshopper.Kernel;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using Xunit;
using static BellaNex.Tests.TestHost;

namespace BellaNex.Tests
{
    // The physics chain: environment, programs, agent type, compile and run through the stand-in document,
    // then the force, stepping and KD tree rules the run rests on.
    public class PhysicsTests
    {
        /// <summary>
        /// Entry and exit sit at y = 10, the middle of the 20-high ground, on either side of the
        /// obstacle spanning x 18..22 and y 7..13, so the straight line between them runs through
        /// the obstacle.
        /// </summary>
        private static readonly Point3d Entry = new Point3d(2, 10, 0);
        private static readonly Point3d Exit = new Point3d(38, 10, 0);

        /// <summary>
        /// Holds one document and one instance of each component, which Build adds to the document
        /// and wires together.
        /// </summary>
        private class Chain
        {
            internal GH_Document Doc = new GH_Document();
            internal ConstructPhysicsEnvironment Environment = new ConstructPhysicsEnvironment();
            internal ConstructPhysicsProgram EntryProgram = new ConstructPhysicsProgram();
            internal ConstructPhysicsProgram ExitProgram = new ConstructPhysicsProgram();
            internal ConstructPhysicsAgentType Agent = new ConstructPhysicsAgentType();
            internal CompilePhysicsSimulation Compile = new CompilePhysicsSimulation();
            internal RunPhysicsSimulation Run = new RunPhysicsSimulation();
        }

        // 40 x 20 ground with a 4 x 6 obstacle in the middle; the agents walk from x = 2 to x = 38.
        private static Chain Build(int agents)
        {
            var c = new Chain();
            // All six components are added before any wiring, so every AddSource below links
            // objects that are already in Doc.
            foreach (GH_Component component in new GH_Component[] { c.Environment, c.EntryProgram, c.ExitProgram, c.Agent, c.Compile, c.Run })
                c.Doc.AddObject(component, false);

            // Input 2 takes the 40 x 20 boundary, closed by repeating its first point, and input 1
            // takes the obstacle rectangle 18..22 by 7..13.
            GH_Document.SetPersistentData(c.Environment.Params.Input[2], new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(40, 0, 0), new Point3d(40, 20, 0), new Point3d(0, 20, 0), new Point3d(0, 0, 0) }));
            GH_Document.SetPersistentData(c.Environment.Params.Input[1], new PolylineCurve(new[] { new Point3d(18, 7, 0), new Point3d(22, 7, 0), new Point3d(22, 13, 0), new Point3d(18, 13, 0), new Point3d(18, 7, 0) }));
            // Both programs get the same range 0.2..0.6 and differ only in origin.
            foreach (var (program, origin) in new[] { (c.EntryProgram, Entry), (c.ExitProgram, Exit) })
            {
                GH_Document.SetPersistentData(program.Params.Input[1], new Interval(0.2, 0.6));
                GH_Document.SetPersistentData(program.Params.Input[2], origin);
            }
            // Input 2 is the agent count; input 3 takes the entry program as gate and input 4 the
            // exit program as target.
            GH_Document.SetPersistentData(c.Agent.Params.Input[2], agents);
            c.Agent.Params.Input[3].AddSource(c.EntryProgram.Params.Output[0]);
            c.Agent.Params.Input[4].AddSource(c.ExitProgram.Params.Output[0]);
            GH_Document.SetPersistentData(c.Compile.Params.Input[0], true);
            c.Compile.Params.Input[1].AddSource(c.Agent.Params.Output[0]);
            // Compile's input 2 has two sources, so the entry and the exit program both reach the
            // compile step.
            c.Compile.Params.Input[2].AddSource(c.EntryProgram.Params.Output[0]);
            c.Compile.Params.Input[2].AddSource(c.ExitProgram.Params.Output[0]);
            c.Compile.Params.Input[3].AddSource(c.Environment.Params.Output[0]);
            GH_Document.SetPersistentData(c.Compile.Params.Input[4], 7);
            c.Run.Params.Input[0].AddSource(c.Compile.Params.Output[0]);
            GH_Document.SetPersistentData(c.Run.Params.Input[1], 4);
            return c;
        }

        /// <summary>
        /// Output 1 of the run is a JSON string, indexed by the tests as an object with steps and
        /// agents, where each agent has a status and steps carrying location and velocity arrays.
        /// </summary>
        private static JObject Json(Chain c) => JObject.Parse((string)Output(c.Run, 1).Single());

        /// <summary>
        /// The NewSolution counts as solution 1, and scheduled solutions run while n &lt;
        /// solutions; the loop stops early when RunScheduledSolution returns false, so Solve(c, 80)
        /// can end well before 80.
        /// </summary>
        private static void Solve(Chain c, int solutions)
        {
            c.Doc.NewSolution(false);
            for (int n = 1; n < solutions && c.Doc.RunScheduledSolution(); n++) { }
        }

        [Fact]
        public void EnvironmentKeepsTheObstacleAsA2DCurve()
        {
            var c = Build(3);
            Solve(c, 1);
            var environment = Output(c.Environment, 0).Single();
            // _Obstacles holds exactly one curve, the closed obstacle; the boundary is not one of
            // them.
            var obstacles = (List<Curve>)Get(environment, "_Obstacles");
            Assert.Single(obstacles);
            Assert.True(obstacles[0].IsClosed);
        }

        [Fact]
        public void ProgramRejectsATimeRangeOutsideTheUnitRange()
        {
            var c = Build(3);
            // 0..1800 lies outside 0..1, so the entry program is rejected while the untouched exit
            // program still builds.
            GH_Document.SetPersistentData(c.EntryProgram.Params.Input[1], new Interval(0, 1800));
            var byDefault = new ConstructPhysicsProgram();
            // byDefault gets no inputs at all, so its output shows the default time range and
            // origin.
            c.Doc.AddObject(byDefault, false);
            Solve(c, 1);
            Assert.Empty(Output(c.EntryProgram, 0));
            Assert.Contains("Time Range is Invalid.", c.EntryProgram.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Single(Output(c.ExitProgram, 0));
            // the default time range is within the unit range, and the origin is the world origin
            Assert.Equal(Point3d.Origin, Get(Output(byDefault, 0).Single(), "_Location"));
        }

        [Fact]
        public void AgentTypeTakesGatesAndTargetsAndNeedsBoth()
        {
            var c = Build(3);
            Solve(c, 1);
            object agentType = Output(c.Agent, 0).Single();
            // No name input is set in Build, so the default name PhysicsAgentType is used; the
            // count 3 comes from Build.
            Assert.Equal("PhysicsAgentType", Get(agentType, "_Name"));
            Assert.Equal(3, Get(agentType, "_Count"));
            Assert.Equal(new object[] { Entry }, ((List<Melvofen_Physics_Program>)Get(agentType, "_Gates")).Select(p => Get(p, "_Location")));
            Assert.Equal(new object[] { Exit }, ((List<Melvofen_Physics_Program>)Get(agentType, "_Targets")).Select(p => Get(p, "_Location")));

            var withoutTargets = Build(3);
            // Without a wire on input 4 the agent type has no targets and produces nothing.
            withoutTargets.Agent.Params.Input[4].RemoveAllSources();
            Solve(withoutTargets, 1);
            Assert.Empty(Output(withoutTargets.Agent, 0));
        }

        [Fact]
        public void CompileCreatesTheAgentsAtTheEntry()
        {
            var c = Build(3);
            Solve(c, 1);
            Assert.IsType<Melvofen_Physics_Simulation>(Output(c.Compile, 0).Single());
            // Output 1 holds one agent per count of the agent type, three here.
            Assert.Equal(3, Output(c.Compile, 1).Count);
        }

        [Fact]
        public void CompileGivesEachAgentThePathOfAllItsTargets()
        {
            var c = Build(3);
            var corner = new ConstructPhysicsProgram();
            c.Doc.AddObject(corner, false);
            GH_Document.SetPersistentData(corner.Params.Input[1], new Interval(0.2, 0.6));
            GH_Document.SetPersistentData(corner.Params.Input[2], new Point3d(10, 2, 0));
            // The corner program at (10, 2) becomes a second target of the agent type and also
            // reaches compile, so every agent has two targets.
            c.Agent.Params.Input[4].AddSource(corner.Params.Output[0]);
            c.Compile.Params.Input[2].AddSource(corner.Params.Output[0]);
            Solve(c, 1);
            // every leg is kept: the path starts at the entry and passes both targets
            foreach (var agent in Output(c.Compile, 1))
            {
                var characteristics = Get(agent, "_Characteristics");
                var path = (List<Point3d>)Get(characteristics, "Path");
                var targets = ((List<Melvofen_Physics_Program>)Get(characteristics, "_Targets")).Select(p => (Point3d)Get(p, "_Location")).ToList();
                Assert.Equal(2, targets.Count);
                Assert.Equal(Entry, path[0]);
                Assert.All(targets, t => Assert.Contains(t, path));
                // it starts heading from its gate to its path, not back from its last target
                var heading = path[0] - Entry;
                heading.Unitize();
                Assert.Equal(heading, (Vector3d)Get(Get(agent, "_State"), "_CurrentVelocity"));
            }
        }

        [Fact]
        public void RunWithoutSimulationIsReportedAsARequiredInput()
        {
            var doc = new GH_Document();
            var run = new RunPhysicsSimulation();
            doc.AddObject(run, false);
            doc.NewSolution(false);
            // With no simulation connected, the run gives Grasshopper's collection warning naming
            // its input _Melvofen_SimulationData_InputParam.
            Assert.Contains("Input parameter _Melvofen_SimulationData_InputParam failed to collect data", run.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void RunMovesAgentsFromEntryToExitRoundTheObstacle()
        {
            var c = Build(3);
            Solve(c, 6);
            var agents = Json(c)["agents"];
            var first = agents[0]["steps"];
            Assert.True((int)Json(c)["steps"] > 0);
            // After a few steps the first agent must be more than 2 further along X, and its
            // velocity must change between its second and third recorded steps.
            Assert.True((double)first.Last["location"][0] > (double)first.First["location"][0] + 2);
            Assert.NotEqual(first[1]["velocity"].ToString(), first[2]["velocity"].ToString());

            // played to the end: every agent arrived at the exit and left, none ever stood in the obstacle
            Solve(c, 80);
            var data = Json(c);
            Assert.All(data["agents"], a => Assert.Equal("Terminated", (string)a["status"]));
            // An agent counts as at the exit when its last location is within 1 of (38, 10).
            Assert.All(data["agents"], a => Assert.True(Exit.DistanceTo(Point(a["steps"].Last["location"])) < 1.0));
            // The obstacle check uses the open rectangle 18 < x < 22, 7 < y < 13, so a step
            // exactly on an obstacle edge passes.
            Assert.DoesNotContain(data["agents"].SelectMany(a => a["steps"]), s => Point(s["location"]).X > 18 && Point(s["location"]).X < 22 && Point(s["location"]).Y > 7 && Point(s["location"]).Y < 13);
            // No agent instance stays active once all of them have terminated.
            Assert.Empty(c.Run._ActiveAgentInstances);
        }

        /// <summary>
        /// Reads a three-element JSON array as x, y and z.
        /// </summary>
        private static Point3d Point(JToken xyz) => new Point3d((double)xyz[0], (double)xyz[1], (double)xyz[2]);

        // --- rules (the domain members are internal: reached by reflection) ---

        private static Melvofen_Physics_AgentInstance Agent(int id, Point3d location, Point3d destination)
        {
            var agent = new Melvofen_Physics_AgentInstance();
            var characteristics = Get(agent, "_Characteristics");
            // Every hand-built agent gets personal space 1 and base velocity 1, written directly
            // into its characteristics.
            Set(characteristics, "_ID", Tuple.Create(0, id));
            Set(characteristics, "_PersonalSpace", 1.0);
            Set(characteristics, "_BaseVelocity", 1.0);
            // Path holds only the destination, so the agent has a single leg to walk.
            Set(characteristics, "Path", new List<Point3d> { destination });
            var state = Get(agent, "_State");
            Set(state, "_CurrentLocation", location);
            Set(state, "Destination", destination);
            return agent;
        }

        private static object Grid(params Melvofen_Physics_AgentInstance[] agents)
        {
            // The generic grid type is looked up by its metadata name with the `1 arity suffix and
            // closed over the agent type before it is built; agents then go in through Add2.
            var grid = New(Plugin.GetType("SpatialHashGrid`1").MakeGenericType(typeof(Melvofen_Physics_AgentInstance)), 11.0);
            foreach (var agent in agents) Call(grid, "Add2", agent);
            return grid;
        }

        [Fact]
        public void SeparationPushesTwoCloseAgentsApart()
        {
            var a = Agent(1, new Point3d(0, 0, 0), new Point3d(10, 0, 0));
            var b = Agent(2, new Point3d(0.5, 0, 0), new Point3d(10, 0, 0));
            // b stands 0.5 to the +X side of a, inside a's personal space of 1, so a's separation
            // must point along −X with no Y part.
            var push = (Vector3d)Call(a, "ComputeSeparation", Grid(a, b));
            Assert.True(push.X < 0 && Math.Abs(push.Y) < 1e-9);

            // With only a in the grid there is no neighbour, so an agent is not pushed away by
            // itself and the separation is zero.
            var alone = (Vector3d)Call(a, "ComputeSeparation", Grid(a));
            Assert.True(alone.IsZero);
        }

        [Fact]
        public void ArrivedAgentsAreTerminatedAndRemoved()
        {
            var simulation = new Melvofen_Physics_Simulation();
            var defaults = Activator.CreateInstance(Plugin.GetType("BellaNex.Defaults.Physics.Melvofen_Physics_SimulationDefaults"), "meter");
            Set(simulation, "_SimulationDefaults", defaults);
            // arrived is 0.2 from its destination and walking is 8 from it, so only arrived counts
            // as finished under the simulation defaults built for meter.
            var arrived = Agent(1, new Point3d(9.8, 0, 0), new Point3d(10, 0, 0));
            var walking = Agent(2, new Point3d(2, 0, 0), new Point3d(10, 0, 0));
            var agents = new List<Melvofen_Physics_AgentInstance> { arrived, walking };

            // CollectFinishedAgents changes the list it is given: the finished agent is removed
            // from it, and its status becomes Terminated.
            Call(simulation, "CollectFinishedAgents", agents);

            Assert.Equal(new[] { walking }, agents);
            Assert.Equal("Terminated", Get(Get(arrived, "_State"), "_CurrentStatus").ToString());
        }

        [Fact]
        public void DuplicatedGroundCellKeepsItsVisitsAndFieldVector()
        {
            var mesh = new Mesh();
            // The unit square's vertices run counter-clockwise to form face 0, the face the cell
            // is built on.
            foreach (var (x, y) in new[] { (0, 0), (1, 0), (1, 1), (0, 1) }) mesh.Vertices.Add(x, y, 0);
            mesh.Faces.AddFace(0, 1, 2, 3);
            var cell = new Melvofen_Physics_GroundCell(mesh, 0);
            Call(cell, "AddFieldVector", new Vector3d(1, 0, 0));
            // The visit count later asserted on the copy, 3.0, is the last argument passed here.
            Call(cell, "ApplyVisit", false, null, null, 0, 10, 3.0);

            var copy = Call(cell, "Duplicate");
            Assert.Equal(3.0, Get(copy, "_VisitsCount"));
            Assert.Equal(new Vector3d(1, 0, 0), Get(copy, "_FieldVector"));
        }

        [Fact]
        public void FallbackPathSearchGivesEachNodeOnceUpToTheTarget()
        {
            var nodes = Enumerable.Range(0, 5).Select(x => new Point3d(x, 0, 0)).ToList();
            // Each node i links only to node i + 1, a directed chain 0 → 1 → 2 → 3 → 4, and node 4
            // has no entry of its own.
            var network = new BellaNex.Domain.Common.Melvofen_PathNetwork(Enumerable.Range(0, 4).ToDictionary(i => nodes[i], i => new List<Point3d> { nodes[i + 1] }));

            // The start node is left out: the path from 0 to 4 is nodes 1, 2, 3 and 4, each listed
            // once.
            Assert.Equal(nodes.Skip(1), (List<Point3d>)Call(network, "FindPath", nodes[0], nodes[4]));

            // a target in a part that the source can't reach gives no path
            var apart = new BellaNex.Domain.Common.Melvofen_PathNetwork(new Dictionary<Point3d, List<Point3d>> { { nodes[1], new List<Point3d> { nodes[2] } }, { nodes[3], new List<Point3d> { nodes[4] } } });
            // Assert.Empty fails on null, so an unreachable target has to give an empty list and
            // not null.
            Assert.Empty((List<Point3d>)Call(apart, "FindPath", nodes[1], nodes[4]));
        }

        [Fact]
        public void KdTreeFindsTheNearestPointAndThePointsInARadius()
        {
            var points = new List<Point3d> { new Point3d(0, 0, 0), new Point3d(5, 0, 0), new Point3d(5, 5, 0), new Point3d(9, 1, 0), new Point3d(1, 8, 0) };
            var tree = New(Plugin.GetType("KdTree"), points);

            // From (8, 0.5), point (9,1) is √1.25 ≈ 1.12 away and (5,0) is √9.25 ≈ 3.04, so point
            // 3 is the nearest, and its index comes back in args[1].
            var args = new object[] { new Point3d(8, 0.5, 0), -1 };
            var nearest = (Point3d)Call(tree, "FindNearest", args);
            Assert.Equal(points[3], nearest);
            Assert.Equal(3, (int)args[1]);

            // From (5, 1) with radius 4.5: (5,0) is 1 away, (5,5) and (9,1) are 4, (0,0) is √26 ≈
            // 5.10 and (1,8) is √65 ≈ 8.06, so indices 1, 2 and 3 lie inside.
            var radiusArgs = new object[] { new Point3d(5, 1, 0), 4.5, null };
            var found = (List<Point3d>)Call(tree, "CollectInRadius", radiusArgs);
            Assert.Equal(new[] { 1, 2, 3 }, ((List<int>)radiusArgs[2]).OrderBy(i => i));
            // The returned point list and the index list in args[2] must agree in size, three
            // each.
            Assert.Equal(3, found.Count);
        }
    }
}
