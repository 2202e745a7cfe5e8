/*
 * Exercises the shared components and helpers by placing them in a GH_Document, setting persistent
 * input data, solving, and asserting on outputs, runtime messages and object fields. Doc, Solve
 * and Set form the usual sequence: objects are added first, inputs are filled by parameter name,
 * and then a solution is run. Fields reads a domain object back through
 * DeconstructorClass.GetProperties, so several construction tests also exercise the deconstructor.
 * The later tests call internal helpers (ground cells, the point KD tree, the Deflate tables,
 * Footpath) through the reflection helpers imported from TestHost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BellaNex.Components.Common;
using BellaNex.Domain.CA;
using BellaNex.Domain.Common;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;
using static BellaNex.Tests.TestHost;

namespace BellaNex.Tests
{
    // The common components through the stand-in document, and the helpers that jobs rest on.
    public class CommonTests
    {
        /// <summary>
        /// Objects are added in the order given; tests that connect a source call AddSource only
        /// after Doc returns, so both ends of each wire are already in the document.
        /// </summary>
        private static GH_Document Doc(params IGH_DocumentObject[] objects)
        {
            var doc = new GH_Document();
            foreach (var o in objects) doc.AddObject(o, false);
            return doc;
        }

        /// <summary>
        /// NewSolution runs one pass, and SolveUntilIdle is called after it so that work scheduled
        /// during that pass is also done before any assertion reads the results.
        /// </summary>
        private static void Solve(GH_Document doc)
        {
            doc.NewSolution(false);
            doc.SolveUntilIdle();
        }

        /// <summary>
        /// Looks the input up by its Name, so a renamed input makes First throw
        /// InvalidOperationException instead of filling some other input; the values become that
        /// parameter's persistent data.
        /// </summary>
        private static void Set(GH_Component c, string input, params object[] values) =>
            GH_Document.SetPersistentData(c.Params.Input.First(p => p.Name == input), values);

        // The fields of a Domain object as the deconstructor reads them (name -> value).
        private static Dictionary<string, object> Fields(object domainObject) =>
            DeconstructorClass.GetProperties(new List<IGH_Goo> { new GH_ObjectWrapper(domainObject) }, out _, out _)
                .Branch(0).ToDictionary(t => t.Item1, t => t.Item2);

        [Fact]
        public void ExternalDataHoldsThePointsAndTheTimesScaledToTheTimeRange()
        {
            var c = new ConstructExternalData();
            var doc = Doc(c);
            Set(c, "Data Location Points", new Point3d(0, 0, 0), new Point3d(5, 0, 0), new Point3d(10, 0, 0));
            Set(c, "Times", 2.0, 6.0, 10.0);
            Set(c, "Time Range", new Interval(2, 10));
            Set(c, "Name", "Sensors");
            Solve(doc);

            // Assert.Single fails unless exactly one item comes out, and IsType fails unless that
            // item is exactly Melvofen_ExternalData, not a subclass.
            var data = Assert.IsType<Melvofen_ExternalData>(Assert.Single(Output(c, 0)));
            var fields = Fields(data);
            Assert.Equal("Sensors", fields["_Name"]);
            Assert.Equal(3, ((List<Point3d>)fields["_Points"]).Count);
            // The times 2, 6 and 10 over the range 2..10 give (t − 2) / (10 − 2) = 0, 0.5 and 1,
            // so _Values holds the scaled values and not the raw times.
            Assert.Equal(new[] { 0.0, 0.5, 1.0 }, (List<double>)fields["_Values"]);
        }

        [Fact]
        public void ExternalDataRefusesATimeMissingForAPointAndAnInvalidPoint()
        {
            var c = new ConstructExternalData();
            var doc = Doc(c);
            Set(c, "Data Location Points", new Point3d(0, 0, 0), new Point3d(5, 0, 0));
            Set(c, "Times", 1.0);
            Set(c, "Time Range", new Interval(0, 10));
            Set(c, "Name", "Sensors");
            Solve(doc);
            // Two points against a single time is the count mismatch case, and the error text is
            // expected to start with Mismatch.
            Assert.Contains(c.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.StartsWith("Mismatch"));

            // The second solve keeps the earlier Time Range and Name data and makes the counts
            // match, so Point3d.Unset is the only thing left for the component to reject.
            Set(c, "Data Location Points", new Point3d(0, 0, 0), Point3d.Unset);
            Set(c, "Times", 1.0, 2.0);
            Solve(doc);
            Assert.Contains(c.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("invalid point"));
            // The error also suppresses the output: nothing reaches output 0.
            Assert.Empty(Output(c, 0));
        }

        [Fact]
        public void CharacterIsBuiltFromANameAndTwoCurves()
        {
            var c = new ConstructCharacter();
            var doc = Doc(c);
            Set(c, "Name Input", "Walker");
            Set(c, "Components Input",
                new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(0.5, 0, 0) }),
                new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(0, 0, 1.8) }));
            Solve(doc);

            var character = Assert.IsType<Melvofen_Character>(Assert.Single(Output(c, 0)));
            // ToString prefixes the name with MelvofenCharacterType:, and _Geometry holds one
            // entry per input curve, two here.
            Assert.Equal("MelvofenCharacterType:Walker", character.ToString());
            Assert.Equal(2, ((List<GeometryBase>)Fields(character)["_Geometry"]).Count);
        }

        [Fact]
        public void ConstructorButtonRebuildsTheInputsToTheTypesConstructorParametersAndBuildsTheObjectFromTheirValues()
        {
            var c = new DynamicConstructor();
            var doc = Doc(c);
            Set(c, "Type", "Melvofen_Character");
            Solve(doc);
            // Setting Type and solving leaves the Type input alone; the inputs are not rebuilt
            // until the button is clicked, and a remark asks for that click.
            Assert.Single(c.Params.Input);
            Assert.Contains(c.RuntimeMessages(GH_RuntimeMessageLevel.Remark), m => m.Contains("Click Construct"));
            c.VariableParameterMaintenance(); // as Grasshopper calls it after reading a document, before any click

            // Click is given the name of the button's bounds member, buttonBounds, to press the
            // Construct button.
            Click(c, "buttonBounds");
            Solve(doc);
            // After the click the constructor parameters of Melvofen_Character follow Type in the
            // order name, geometry, plane, with geometry taking a list and plane a single item.
            Assert.Equal(new[] { "Type", "name", "geometry", "plane" }, c.Params.Input.Select(p => p.Name));
            Assert.Equal(GH_ParamAccess.list, c.Params.Input[2].Access);
            Assert.Equal(GH_ParamAccess.item, c.Params.Input[3].Access);
            // None of the new inputs holds data yet, so the warning names all three,
            // comma-separated in input order.
            Assert.Contains(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning), m => m.Contains("name, geometry, plane"));

            // another type: a click rebuilds the inputs again, and their values build the object
            Set(c, "Type", "Melvofen_Ruleset");
            // Changing Type and solving does not swap the inputs by itself; the second click
            // replaces the Character inputs with the Ruleset ones that are filled below.
            Solve(doc);
            Click(c, "buttonBounds");
            Solve(doc);

            // Each value is set by input name, so these names must match the Ruleset constructor's
            // parameter names exactly as the click created them.
            Set(c, "name", "Noise");
            Set(c, "value", 0.4);
            Set(c, "valueRange", new Interval(0, 1));
            Set(c, "optimalValue", 0.5);
            Set(c, "influence", 0.8);
            Set(c, "easingFunction", "Linear");
            Set(c, "affectedSimulationPart", "Sociability");
            Set(c, "responseProfile", "Quadratic");
            Solve(doc);

            var ruleset = Assert.IsType<Melvofen_Ruleset>(Assert.Single(Output(c, 0)));
            var fields = Fields(ruleset);
            Assert.Equal("Noise", fields["_Name"]);
            // Read back through the deconstructor: influence 0.8 and the range 0..1 arrive
            // unchanged, and the string given to responseProfile comes back as the enum member
            // Quadratic.
            Assert.Equal(0.8, fields["_Influence"]);
            Assert.Equal(new Interval(0, 1), fields["_ValueRange"]);
            Assert.Equal(Melvofen_RulesetResponseProfile.Quadratic, fields["_ResponseProfile"]);
        }

        [Fact]
        public void DeconstructorSplitsExternalDataIntoOneOutputPerField()
        {
            var data = new Melvofen_ExternalData("Sensors", new List<Point3d> { new Point3d(1, 2, 0), new Point3d(3, 4, 0) }, new List<double> { 0, 10 }, new Interval(0, 10), 0.7);
            var source = new Param_GenericObject();
            // The wrapped object enters as persistent data of a generic parameter at path {0}, and
            // AddSource wires that parameter into the deconstructor's first input.
            source.PersistentData.Append(new GH_ObjectWrapper(data), new GH_Path(0));
            var c = new DynamicDeconstructor();
            var doc = Doc(source, c);
            c.Params.Input[0].AddSource(source);
            Solve(doc);

            // There is one output per field, named exactly like the field and in the order
            // GetProperties yields them; output 3, _ValueDomain, is not checked further.
            Assert.Equal(new[] { "_Name", "_Points", "_Values", "_ValueDomain", "_Influence" }, c.Params.Output.Select(p => p.Name));
            // A list field such as _Points is spread into its items on its output, two points
            // here, while a single value like _Name gives one item.
            Assert.Equal(new object[] { "Sensors" }, Output(c, 0));
            Assert.Equal(new object[] { new Point3d(1, 2, 0), new Point3d(3, 4, 0) }, Output(c, 1));
            // The given values 0 and 10 over the domain 0..10 come out as 0 and 1, the same
            // scaling the external data test sees for times.
            Assert.Equal(new object[] { 0.0, 1.0 }, Output(c, 2));
            Assert.Equal(new object[] { 0.7 }, Output(c, 4));
            // the outputs follow the fields: the canvas offers to insert or remove none by hand
            Assert.False(c.CanInsertParameter(GH_ParameterSide.Output, 5) || c.CanRemoveParameter(GH_ParameterSide.Output, 4));
        }

        [Fact]
        public void CleanTextTurnsANegativeZeroIntoZeroAndKeepsASmallNegativeNumber()
        {
            // CleanText is expected to trim the outer spaces, rewrite -0.000 as 0.000 and leave
            // -0.0005 as it is, because that value is not zero.
            Assert.Equal("0.000 -0.0005", Call(typeof(BellaNex.Infrastructure.Serialization.DataHandling), "CleanText", " -0.000 -0.0005 "));
        }

        [Fact]
        public void DeconstructorExposesTheFieldsCarryingTheFieldKeyAndNoOther()
        {
            // Melvofen_Ruleset's IsEnabled carries no FieldKey: it is no output
            var ruleset = new Melvofen_Ruleset("Noise", 0.4, new Interval(0, 1), 0.5, 0.8, "Linear", "Sociability", Melvofen_RulesetResponseProfile.Linear);
            // Assert.Equal compares the sequences in order, so this also fixes the order in which
            // the fields carrying the field key are listed.
            Assert.Equal(new[] { "_Name", "_Value", "_ValueRange", "_OptimalValue", "_Influence", "_EasingFunction", "_AffectedSimulationPart", "_ResponseProfile" },
                Fields(ruleset).Keys);

            // With a Ruleset first and a Character second, the type of the first item comes back
            // through first, and the error text reports the second item's differing type.
            DeconstructorClass.GetProperties(new List<IGH_Goo> { new GH_ObjectWrapper(ruleset), new GH_ObjectWrapper(new Melvofen_Character()) }, out Type first, out string error);
            Assert.Equal(typeof(Melvofen_Ruleset), first);
            Assert.Contains("does not match", error);
        }

        [Fact]
        public void InternalizationOnToggleInternalizesReferencedDataOnlyAndGroupsIt()
        {
            var referenced = new Param_Curve();
            // A non-empty ReferenceID is what marks this curve as referenced geometry; the second
            // curve gets none and must come through as the very same instance.
            referenced.PersistentData.Append(new GH_Curve(new LineCurve(new Point3d(0, 0, 0), new Point3d(4, 0, 0))) { ReferenceID = Guid.NewGuid() }, new GH_Path(0));
            var plain = new Param_Curve();
            var plainGoo = new GH_Curve(new LineCurve(new Point3d(0, 1, 0), new Point3d(4, 1, 0)));
            plain.PersistentData.Append(plainGoo, new GH_Path(0));
            var c = new GlobalInternalization();
            var doc = Doc(referenced, plain, c);

            Solve(doc);
            // Before Toggle is set, solving leaves the referenced curve as it was.
            Assert.True(referenced.PersistentData.AllData(true).OfType<GH_Curve>().Single().IsReferencedGeometry);

            Set(c, "Toggle", true);
            Solve(doc);

            var internalized = referenced.PersistentData.AllData(true).OfType<GH_Curve>().Single();
            Assert.False(internalized.IsReferencedGeometry);
            // The internalized curve still holds the 4-unit line: the geometry is kept and only
            // the reference is dropped.
            Assert.Equal(4.0, internalized.Value.GetLength(), 6);
            // Assert.Same checks identity, so the unreferenced goo must not be replaced even by an
            // equal copy.
            Assert.Same(plainGoo, plain.PersistentData.AllData(true).Single());
            // Exactly one group is created, and it holds only the parameter whose data was
            // internalized, identified by its InstanceGuid.
            var group = Assert.Single(doc.Objects.OfType<GH_Group>());
            Assert.Equal(new[] { referenced.InstanceGuid }, group.ObjectIDs);
        }

        [Fact]
        public void ElementPickerTakesSimulationDataOnly()
        {
            var source = new Param_GenericObject();
            var c = new SelectMelvofenElement();
            var doc = Doc(source, c);
            c.Params.Input[0].AddSource(source);

            // A wrapped Ruleset is not simulation data, so the picker only warns.
            source.PersistentData.Append(new GH_ObjectWrapper(new Melvofen_Ruleset()), new GH_Path(0));
            Solve(doc);
            Assert.Contains(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning), m => m.Contains("not Melvofen simulation data"));

            source.PersistentData.Clear();
            source.PersistentData.Append(new GH_ObjectWrapper(new Melvofen_CA_SimulationData()), new GH_Path(0));
            // ExpireSolution(false) marks the source stale so that its refilled persistent data
            // reaches the picker on the next solve.
            source.ExpireSolution(false);
            Solve(doc);
            // Empty simulation data gives exactly this one warning; the earlier warning about the
            // wrong data type is gone, so warnings do not carry over between solutions.
            Assert.Equal(new[] { "Loading a network, but the network has no elements." }, c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(Output(c, 0));
        }

        [Fact]
        public void ElementPickerSelectsTheElementPickedInTheViewport()
        {
            var ground = new Mesh();
            // Vertices come in pairs per x: 0 and 1 at x = 0, 2 and 3 at x = 1.5, 4 and 5 at x =
            // 3, each pair at y = 0 and then y = 1.5, so face 0 is the square x 0..1.5 and face 1
            // the square x 1.5..3.
            foreach (var x in new[] { 0.0, 1.5, 3.0 }) { ground.Vertices.Add(x, 0, 0); ground.Vertices.Add(x, 1.5, 0); }
            ground.Faces.AddFace(0, 2, 3, 1);
            ground.Faces.AddFace(2, 4, 5, 3);
            var data = new Melvofen_CA_SimulationData();
            // TestHost.Set writes _GroundCells directly, with one GroundCellClass for each face
            // index, 0 and 1, built from the same ground mesh.
            TestHost.Set(data, "_GroundCells", Enumerable.Range(0, 2).Select(i => new GroundCellClass(ground, i, 0, 1, 1, new Melvofen_Character())).ToList());
            var source = new Param_GenericObject();
            var c = new SelectMelvofenElement();
            var doc = Doc(source, c);
            c.Params.Input[0].AddSource(source);
            source.PersistentData.Append(new GH_ObjectWrapper(data), new GH_Path(0));
            Solve(doc);

            // the person clicks the second cell in the viewport, then presses Enter
            Rhino.Input.Custom.GetPoint.HostPoints.Enqueue(new Point3d(2.25, 0.75, 0));
            Rhino.Input.Custom.GetPoint.HostPoints.Enqueue(null);
            Click(c, "PreviewButtonBounds");

            // The picked cell's index, 1, is on output 0 straight after the click, with no Solve
            // call in between.
            Assert.Equal(new object[] { 1 }, Output(c, 0));
        }

        // One ground cell on a 1 x 1 quad.
        private static GroundCellClass OneCell()
        {
            var ground = new Mesh();
            // The vertices run counter-clockwise round the unit square, and the cell is built on
            // face 0.
            ground.Vertices.Add(0, 0, 0); ground.Vertices.Add(1, 0, 0); ground.Vertices.Add(1, 1, 0); ground.Vertices.Add(0, 1, 0);
            ground.Faces.AddFace(0, 1, 2, 3);
            return new GroundCellClass(ground, 0, 0, 1, 1, new Melvofen_Character());
        }

        [Fact]
        public void GroundCellColourRangeTakesEqualBoundsAndAnEmptyColourList()
        {
            var cell = OneCell();

            // With the zero-width range 0..0 the cell is expected to take the list's last colour,
            // Blue.
            Call(cell, "ApplyColorRange", new List<System.Drawing.Color> { System.Drawing.Color.Red, System.Drawing.Color.Blue }, 0, 0);
            Assert.Equal(System.Drawing.Color.Blue, Get(cell, "_MeshColor"));
            // An empty colour list falls back to White even though the range 0..10 has width.
            Call(cell, "ApplyColorRange", new List<System.Drawing.Color>(), 0, 10);
            Assert.Equal(System.Drawing.Color.White, Get(cell, "_MeshColor"));
        }

        [Fact]
        public void DuplicatedGroundCellKeepsItsVisits()
        {
            var cell = OneCell();
            // _VisitsCount is written directly as 4.0 so the copy can be checked against a known
            // count.
            TestHost.Set(cell, "_VisitsCount", 4.0);

            // The count is read from the object Duplicate returns, so it must be carried over into
            // the copy and not reset.
            Assert.Equal(4.0, Get(Call(cell, "Duplicate"), "_VisitsCount"));
        }

        // Helpers: internal classes, reached by reflection.
        private static readonly Type Deflate = Plugin.GetType("DeflateTables");

        [Fact]
        public void KdTreeAnswersNearestRadiusAndKNearestQueriesLikeABruteForceSearch()
        {
            // The fixed seed 7 makes the 100 points and the 20 queries the same on every run, so a
            // failing case can be repeated.
            var random = new Random(7);
            var points = Enumerable.Range(0, 100).Select(_ => new Point3d(random.NextDouble() * 10, random.NextDouble() * 10, random.NextDouble() * 3)).ToList();
            var tree = New(Plugin.GetType("PointKdTree"), points);
            for (int q = 0; q < 20; q++)
            {
                var target = new Point3d(random.NextDouble() * 10, random.NextDouble() * 10, random.NextDouble() * 3);
                // Indices ordered by distance to the target are the brute-force answer that all
                // three tree queries are checked against.
                var byDistance = Enumerable.Range(0, points.Count).OrderBy(i => points[i].DistanceTo(target)).ToList();

                // NearestWithIndex returns the index through a by-reference parameter, which
                // reflection writes back into args[1]; it starts as -1.
                var args = new object[] { target, -1 };
                Call(tree, "NearestWithIndex", args);
                Assert.Equal(byDistance[0], (int)args[1]);

                // The radius query fills a list in args[2]; both sides are sorted because only
                // which points are found is compared, and <= 2.5 counts a point exactly on the
                // radius as inside.
                args = new object[] { target, 2.5, null };
                Call(tree, "CollectWithinRadius", args);
                Assert.Equal(byDistance.Where(i => points[i].DistanceTo(target) <= 2.5).OrderBy(i => i), ((List<int>)args[2]).OrderBy(i => i));

                // With K = 4 the result must be exactly the first four indices of the brute-force
                // order, again compared without regard to order.
                args = new object[] { target, 4, null };
                Call(tree, "KNearestWithIndices", args);
                Assert.Equal(byDistance.Take(4).OrderBy(i => i), ((List<int>)args[2]).OrderBy(i => i));
            }
        }

        [Fact]
        public void DeflateCodeLengthsAreHuffmansAndTheirCodesCanonical()
        {
            // frequencies 5, 9, 12, 13, 16, 45 -> Huffman lengths 4, 4, 3, 3, 3, 1
            Assert.Equal(new[] { 4, 4, 3, 3, 3, 1 }, (int[])Call(Deflate, "BuildLengths", new[] { 5, 9, 12, 13, 16, 45 }));
            // a length limit holds and the code stays complete (Kraft sum 1)
            var limited = (int[])Call(Deflate, "BuildLengthsLimited", new[] { 1, 1, 2, 4, 8, 16, 32, 64, 128, 256 }, 4);
            // The frequencies 1, 1, 2, 4, ..., 256 nearly double at each step, which makes
            // unlimited codes longer than 4, so the limit has to bind here.
            Assert.True(limited.Max() <= 4);
            // Ten lengths of at most 4 must sum to exactly 1 in 2^-l, for example one code of
            // length 2, three of length 3 and six of length 4: 1/4 + 3/8 + 6/16 = 1.
            Assert.Equal(1.0, limited.Sum(l => Math.Pow(2, -l)), 9);
            // RFC 1951 3.2.2: lengths (3,3,3,3,3,2,4,4) -> codes 010 011 100 101 110 00 1110 1111
            var codes = (Array)Call(Deflate, "CreateCodes", new[] { 3, 3, 3, 3, 3, 2, 4, 4 });
            // Each Code is written in binary and left-padded with zeros to its Length, so the code
            // 2 of length 3 becomes 010 and its leading zero is kept.
            var bits = codes.Cast<object>().Select(code => Convert.ToString((int)Get(code, "Code"), 2).PadLeft((int)Get(code, "Length"), '0'));
            Assert.Equal(new[] { "010", "011", "100", "101", "110", "00", "1110", "1111" }, bits);
        }

        [Fact]
        public void FootpathMetricsOfTwoAgentsCrossingOnATrack()
        {
            // Each key is an int pair and each list holds one position per step: agent (0, 0)
            // moves 1, 1, 0.1 along +X, and agent (0, 1) moves 1, 1, 2 along −X.
            var track = new Dictionary<Tuple<int, int>, List<Point3d>>
            {
                { Tuple.Create(0, 0), new List<Point3d> { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(2, 0, 0), new Point3d(2.1, 0, 0) } },
                { Tuple.Create(0, 1), new List<Point3d> { new Point3d(5, 1, 0), new Point3d(4, 1, 0), new Point3d(3, 1, 0), new Point3d(1, 1, 0) } },
            };
            var footpath = (BellaNex.Infrastructure.Algorithms.Footpath)New(typeof(BellaNex.Infrastructure.Algorithms.Footpath), track);

            // The step lengths sum to 1 + 1 + 0.1 + 1 + 1 + 2 = 6.1 over six steps in all, giving
            // 6.1 / 6.
            Assert.Equal(6.1 / 6, footpath._AverageSpeed, 9);
            // One agent moves along +X and the other along −X, which the expected value counts as
            // 0.5.
            Assert.Equal(0.5, footpath._BidirectionalFlowRatio, 9);
            Assert.Equal(1.0 / 6, footpath._StopAndGoFrequency, 9); // one step of 0.1 below 0.25
            Assert.Equal(0.25, footpath._OvertakeRate, 9);          // the agents swap order in X once in four steps
        }
    }
}
