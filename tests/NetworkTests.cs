/*
 * Places the network components in a GH_Document and checks each stage in turn: the time stamp
 * check of the environment, the spawning range check of the program, compiling the path network
 * with its shortest route, the route report of agent types, and stepping a run. Compile is the
 * shared setup: it wires the environment's output into the compile component's input 3 and fills
 * the other inputs as persistent data. The expected node counts and lengths all follow from the
 * corridor layout in Corridors, whose crossing at (8, 0) and diagonal decide the network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BellaNex.Components.Network;
using BellaNex.Defaults.Network;
using BellaNex.Domain.Common;
using BellaNex.Domain.Network;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static BellaNex.Tests.TestHost;

namespace BellaNex.Tests
{
    // The path-network chain through the stand-in document: Create Network -> programs -> compile -> routes -> run.
    public class NetworkTests
    {
        // corridors: main (0,0)-(20,0), crossing x=8, side x=20 up to the exit, and a diagonal (8,10)-(20,15)
        private static readonly Curve[] Corridors =
        {
            Line(0, 0, 20, 0), Line(8, -10, 8, 10), Line(20, 0, 20, 15), Line(8, 10, 20, 15)
        };

        /// <summary>
        /// Each corridor is a two-point PolylineCurve at Z = 0, so the lengths and crossings are
        /// plain 2D values.
        /// </summary>
        private static Curve Line(double x0, double y0, double x1, double y1) =>
            new PolylineCurve(new[] { new Point3d(x0, y0, 0), new Point3d(x1, y1, 0) });

        /// <summary>
        /// Every program gets the spawning range 0.2..0.6, which lies inside the 0..1 range that
        /// the program construction test requires, and attribute defaults for meter.
        /// </summary>
        private static Melvofen_Network_Program Program(string name, double x, double y) =>
            new Melvofen_Network_Program(name, new Interval(0.2, 0.6), new Point3d(x, y, 0), new Melvofen_Network_AttributesDefaults("meter"));

        /// <summary>
        /// Each agent type has one gate and one target; rulesets stays null unless a test passes
        /// some, and its defaults are built for meter like the programs'.
        /// </summary>
        private static Melvofen_Network_AgentType AgentType(Melvofen_Network_Program gate, Melvofen_Network_Program target, int count, List<Melvofen_Ruleset> rulesets = null) =>
            new Melvofen_Network_AgentType("Walkers", new Interval(0.2, 0.8), count, new List<Melvofen_Network_Program> { gate },
                new List<Melvofen_Network_Program> { target }, new Melvofen_Network_BehaviorDefaults("meter"), new Melvofen_Network_SociabilityDefaults("meter"), rulesets);

        /// <summary>
        /// Returns the component so a test can add it and keep a typed reference in one expression.
        /// </summary>
        private static T Add<T>(GH_Document doc, T component) where T : GH_Component
        {
            doc.AddObject(component, false);
            return component;
        }

        // Create Network over the curves, two programs and one agent type of the given count, compiled with seed 7.
        private static CompileNetworkSimulation Compile(GH_Document doc, IEnumerable<Curve> curves, Point3d spawn, Point3d exit, int count = 1, List<Melvofen_Ruleset> rulesets = null)
        {
            var env = Add(doc, new ConstructNetworkEnvironment());
            // Input 1 takes the corridor curves, while input 0, the time stamp, keeps its default.
            GH_Document.SetPersistentData(env.Params.Input[1], curves.Cast<object>().ToArray());
            var gate = Program("Spawn", spawn.X, spawn.Y);
            var target = Program("Exit", exit.X, exit.Y);
            var compile = Add(doc, new CompileNetworkSimulation());
            GH_Document.SetPersistentData(compile.Params.Input[0], true);
            GH_Document.SetPersistentData(compile.Params.Input[1], AgentType(gate, target, count, rulesets));
            // Input 2 receives both programs, the same instances the agent type uses as its gate
            // and target.
            GH_Document.SetPersistentData(compile.Params.Input[2], gate, target);
            // The environment comes in by wire and not as persistent data, so a test that wants
            // its own environment must first remove this source.
            compile.Params.Input[3].AddSource(env.Params.Output[0]);
            GH_Document.SetPersistentData(compile.Params.Input[4], 7);
            return compile;
        }

        [Fact]
        public void CreateNetworkBuildsAnEnvironmentForATimeStampWithinTheDay()
        {
            var doc = new GH_Document();
            var env = Add(doc, new ConstructNetworkEnvironment());
            GH_Document.SetPersistentData(env.Params.Input[1], Corridors.Cast<object>().ToArray());
            doc.NewSolution(false);
            Assert.IsType<Melvofen_Network_Environment>(Assert.Single(Output(env, 0)));

            // 24 * 3600 + 1 is one second past a whole day of 86,400 seconds.
            GH_Document.SetPersistentData(env.Params.Input[0], 24 * 3600 + 1.0);
            doc.NewSolution(false);
            Assert.Contains("Invalid Time Stamp", env.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // The rejected stamp produces no environment at all on output 0.
            Assert.Empty(Output(env, 0));
        }

        [Fact]
        public void ConstructNetworkProgramBuildsAProgramOnlyForASpawningRateWithinZeroAndOne()
        {
            var doc = new GH_Document();
            var program = Add(doc, new ConstructNetworkProgram());
            GH_Document.SetPersistentData(program.Params.Input[0], "Spawn");
            GH_Document.SetPersistentData(program.Params.Input[1], new Interval(0.2, 0.6));
            GH_Document.SetPersistentData(program.Params.Input[2], new Point3d(0, 0, 0));
            doc.NewSolution(false);
            Assert.Equal("Program: Spawn", Assert.Single(Output(program, 0)).ToString());

            // The interval 75..125 lies entirely outside 0..1, and the error names
            // maximumSpawningRange.
            GH_Document.SetPersistentData(program.Params.Input[1], new Interval(75, 125));
            doc.NewSolution(false);
            Assert.Contains("Not a valid maximumSpawningRange.", program.RuntimeMessages(GH_RuntimeMessageLevel.Error));

            var byDefault = Add(doc, new ConstructNetworkProgram()); // the default spawning rate is within 0 and 1
            GH_Document.SetPersistentData(byDefault.Params.Input[0], "Spawn");
            // Input 1 stays unset on this component, so its default spawning range is what gets
            // checked, and one program comes out.
            GH_Document.SetPersistentData(byDefault.Params.Input[2], new Point3d(0, 0, 0));
            doc.NewSolution(false);
            Assert.Single(Output(byDefault, 0));
        }

        [Fact]
        public void CompileBuildsTheSimulationAndReportsTheNetworkAndTheShortestPath()
        {
            var doc = new GH_Document();
            var compile = Compile(doc, Corridors, new Point3d(0, 0, 0), new Point3d(20, 15, 0), count: 2);
            doc.NewSolution(false);

            Assert.IsType<Melvofen_Network_Simulation>(Assert.Single(Output(compile, 1)));
            // Output 0 holds one agent per count, two here, and output 1 the single simulation.
            Assert.Equal(2, Output(compile, 0).Count);
            // The nodes are (0,0), (8,0), (20,0), (8,-10), (8,10) and (20,15); the diagonal is 13
            // long (12 across, 5 up), so the route 8 + 10 + 13 = 31 beats 20 + 15 = 35 along the
            // side corridor.
            var remarks = compile.RuntimeMessages(GH_RuntimeMessageLevel.Remark);
            // the crossing at (8,0) splits the main and the crossing corridor: six segments over six nodes
            Assert.Contains("Path network: 6 nodes, 6 segments", remarks);
            // the diagonal (length 31) beats the way round by the side corridor (length 35)
            Assert.Contains(remarks, r => r.StartsWith("Path network: shortest path 'Spawn' -> 'Exit'") && r.Contains("8,10,0") && r.EndsWith("(length 31)"));
        }

        [Fact]
        public void ARulesetOfTheAgentTypeAdjustsTheVelocityOfItsAgentsAndNotTheirSociability()
        {
            // 0.9 lies 0.8 of the way from the optimum 0.5 to the range's end, where the profile raises: at influence 0.5, 0.4
            var ruleset = new Melvofen_Ruleset("Noise", 0.9, new Interval(0, 1), 0.5, 0.5, "Linear", "Linear", Melvofen_RulesetResponseProfile.LowDecreaseHighIncrease);
            var doc = new GH_Document();
            var compile = Compile(doc, Corridors, new Point3d(0, 0, 0), new Point3d(20, 15, 0), rulesets: new List<Melvofen_Ruleset> { ruleset });
            doc.NewSolution(false);

            var characteristics = Get(Assert.Single(Output(compile, 0)), "_Characteristics");
            // Margin is expected to be 0.8 × 0.5 = 0.4, where 0.8 = (0.9 − 0.5) / (1 − 0.5), and
            // Offset is checked to stay exactly 0.
            Assert.Equal(0.4, (double)Get(characteristics, "Margin"), 9);
            Assert.Equal(0.0, (double)Get(characteristics, "Offset"));
        }

        [Fact]
        public void AProgramLowersTheWeightOfACorridorPassingItMoreThanThatOfOneAtTheEdgeOfItsRadius()
        {
            var cafe = Program("Cafe", 0, 0);
            Set(cafe, "_Sociability", 0.5);
            var weights = (List<double>)Call(Plugin.GetType("GeometryHelpers"), "ComputeInfluenceValues",
                new List<Curve> { Line(-5, 0, 5, 0), Line(-5, 1, 5, 1) }, new List<Melvofen_Network_Program> { cafe }, 0.5, 3.0);
            // The first line runs straight through the program's location and the second lies 1
            // unit away from it, so the first weight must be the lower one; the message prints
            // both weights if it is not.
            Assert.True(weights[0] < weights[1], $"passing: {weights[0]}, at the edge: {weights[1]}");
        }

        [Fact]
        public void ACopiedProgramStaysAGateAndATarget()
        {
            var spawn = Program("Spawn", 0, 0);
            Set(spawn, "IsGate", true);
            Set(spawn, "IsTarget", true);
            // The copy constructor must carry both IsGate and IsTarget over from a program where
            // both are set to true.
            var copy = new Melvofen_Network_Program(spawn);
            Assert.True((bool)Get(copy, "IsGate") && (bool)Get(copy, "IsTarget"));
        }

        [Fact]
        public void CompileWithoutCurvesGivesItsOwnMessage()
        {
            var doc = new GH_Document();
            var compile = Compile(doc, Corridors, new Point3d(0, 0, 0), new Point3d(20, 15, 0));
            compile.Params.Input[3].RemoveAllSources();
            // Once the wired source is removed, input 3 uses this persistent environment instead,
            // and its curve list is empty.
            GH_Document.SetPersistentData(compile.Params.Input[3], new Melvofen_Network_Environment(0.0, new List<Curve>(), new Melvofen_Network_MilieuDefaults()));
            doc.NewSolution(false);

            Assert.Contains("Path network: the environment holds no valid network curve (processing stopped)", compile.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
            // Once processing stops, no simulation is output.
            Assert.Empty(Output(compile, 1));
        }

        [Fact]
        public void CompileWarnsWhenTheExitCannotBeReachedFromTheSpawn()
        {
            var doc = new GH_Document();
            var compile = Compile(doc, new[] { Line(0, 0, 10, 0), Line(0, 20, 10, 20) }, new Point3d(0, 0, 0), new Point3d(10, 20, 0));
            doc.NewSolution(false);

            Assert.Contains("No path between 'Spawn' and 'Exit'.", compile.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            // Without a path only the warning is written, and no shortest-path remark.
            Assert.DoesNotContain(compile.RuntimeMessages(GH_RuntimeMessageLevel.Remark), r => r.Contains("shortest path"));
        }

        [Fact]
        public void ConstructNetworkAgentTypeReportsTheRouteOfEachUniqueAgentType()
        {
            var doc = new GH_Document();
            var compile = Compile(doc, Corridors, new Point3d(0, 0, 0), new Point3d(20, 15, 0));
            var routes = Add(doc, new ConstructNetworkAgentType());
            var walkers = AgentType(Program("Spawn", 0, 0), Program("Exit", 20, 15), 1);
            // The same agent type is given twice, and the report counts it once as a single unique
            // type with one route.
            GH_Document.SetPersistentData(routes.Params.Input[3], walkers, walkers);
            // The route report reads the compiled network from the compile component's output 2.
            routes.Params.Input[4].AddSource(compile.Params.Output[2]);
            doc.NewSolution(false);

            // The route passes (0,0), (8,0), (8,10) and (20,15): 4 nodes and a length of 8 + 10 +
            // 13 = 31.
            Assert.Equal("Transition routes: 1 unique agent types, 1 routes\nWalkers: 'Spawn' -> 'Exit' on network 0: 4 nodes, length 31",
                Assert.Single(Output(routes, 0)));
        }

        // Where the run's agents stand, read from the simulation data's fields (as the Dynamic Deconstructor splits them).
        private static List<Point3d> Locations(object data) =>
            ((IEnumerable<Melvofen_Network_AgentInstance>)Get(data, "_SimulationAgents")).Select(a => (Point3d)Get(Get(a, "_State"), "_CurrentLocation")).ToList();

        [Fact]
        public void RunStepsTheAgentAlongThePathFromSpawnTowardsExit()
        {
            var doc = new GH_Document();
            var compile = Compile(doc, Corridors, new Point3d(0, 0, 0), new Point3d(20, 15, 0));
            var run = Add(doc, new RunNetworkSimulation());
            run.Params.Input[0].AddSource(compile.Params.Output[1]);
            doc.NewSolution(false);
            // Before the run button is clicked, the status on output 1 reads Stopped.
            Assert.StartsWith("Stopped", Output(run, 1).Single().ToString());

            Click(run, "Boxs"); // the run button
            var exit = new Point3d(20, 15, 0);
            // The distance check starts from the spawn at the origin, 25 away from the exit, since
            // 20² + 15² = 625.
            double previous = exit.DistanceTo(Point3d.Origin);
            for (int i = 0; i < 4; i++)
            {
                // Each call must find a scheduled solution and run it, and the agent must get
                // strictly nearer the exit on each of the four steps.
                Assert.True(doc.RunScheduledSolution());
                var agent = Assert.Single(Locations(Output(run, 0).Single()));
                Assert.True(exit.DistanceTo(agent) < previous, $"step {i}: {agent} is no nearer to the exit");
                previous = exit.DistanceTo(agent);
            }

            // Solving until idle plays out the remaining steps; the status then reads Finished
            // after and the agent stands exactly at the exit.
            doc.SolveUntilIdle();
            Assert.StartsWith("Finished after", Output(run, 1).Single().ToString());
            Assert.Equal(exit, Assert.Single(Locations(Output(run, 0).Single())));

            Click(run, "more_Record").SolveUntilIdle(); // the stop button
            Assert.StartsWith("Stopped", Output(run, 1).Single().ToString());
        }
    }
}
