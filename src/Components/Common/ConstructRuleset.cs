/*
 * A Grasshopper component that checks five wired inputs and three dropdown choices, then outputs
 * one Melvofen_Ruleset object. The attributes callback stores the dropdown choices in string
 * fields. Write and Read save and restore them, and SolveInstance uses them alongside the wired
 * values. SolveInstance fetches every input first and returns silently if any fetch fails. It then
 * runs an ordered chain of checks that reports only the first failure, and sets the output only
 * when all checks pass.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using GH_IO.Serialization;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Algorithms;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.UI.Attributes;
using Newtonsoft.Json;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BellaNex.Components.Common
{
    public partial class ConstructRuleset : Melvofen_ComponentTemplate
    {
        // Inputs
        private int _inputSlides = -1;
        /// <summary>
        /// Like the other index fields, this holds the position the parameter manager returns and
        /// stays -1 until RegisterInputParams runs.
        /// </summary>
        private int _inputDecayRate = -1;
        private int _inputEase = -1;
        private int _inputSeedSpeed = -1;
        private int _inputEasingName = -1;
        /// <summary>
        /// Set from the third dropdown. When it has text, it overrides the wired Easing Function
        /// input in SolveInstance.
        /// </summary>
        private string _inputEasingFunction = string.Empty;
        /// <summary>
        /// Set from the first dropdown, and must be one of _queueLoadFormulaMethods for
        /// SolveInstance to produce output.
        /// </summary>
        private string _inputInQueue = "Linear";
        /// <summary>
        /// Holds a Melvofen_RulesetResponseProfile enum name picked in the second dropdown, not the
        /// label shown there.
        /// </summary>
        private string _inputOutQueue = "Linear";

        private readonly List<string> _queueLoadFormulaMethods = new() { "Linear", "Exponential" };

        /// <summary>
        /// Only the first _responseProfiles.Count entries (eight) are used, as labels for the
        /// second dropdown, paired by index with _responseProfiles. The list must keep at least
        /// that many entries or GetRange throws.
        /// </summary>
        private readonly List<string> _queueLoadFormulas = new()
        {
            "g(x)=(\\ln(x)^2)/x^5", "g(x)=x^3 - 3x^2 + (x/1+x)", "g(x) = (1/(x+1)^0.13))^0.002 min x=0 max=1 (Guo and Feliciani, 2024)",
            "g(x) = (1/(x+1)^0.13))^0.002 min x=0 max=1 (Guo, 2024)", "g(x)=x - x^2/2 min x=2 max=10 (Hoogendoorn and Bovy, 2005)",
            "g(x)=2/(1+exp)^2 min x=5 max=10 (Hoogendoorn et. al., 2005)", "g(x)=-0.008x^3 + 0.272x^2 - 2.9540x +0.9572 min x=1 max=5 (Kiss et. al., 2012)",
            "g(x)=-0.0153x^2 - 0.4979x - 1.5083 min x=1 max=5 (Kiss et. al., 2012)", "g(x)=x - x^2/2 min=2 max=10 (Kneidl et. al., 2011)",
            "g(x)=2/(1+exp)^2 min x=5 max=10 (Kneidl et. al., 2011)", "g(x)= 1 + 1/(1 + exp(−6x+6)) min x=2 max=10 (Kucka and Piccoli, 2019)",
            "g(x)= 1 + 1/(1 + e^-0.8870x - 4.6298); x = path_width/pedestrian_diameter (Koh et al., 2024)"
        };

        // Outputs
        private int _outputRuleset = -1;
        /// <summary>
        /// Order matters: an item index b chosen in the second dropdown maps to
        /// _responseProfiles[b], and the same index picks its label in _queueLoadFormulas.
        /// </summary>
        private readonly List<Melvofen_RulesetResponseProfile> _responseProfiles = new()
        {
            Melvofen_RulesetResponseProfile.Linear,
            Melvofen_RulesetResponseProfile.Exponential,
            Melvofen_RulesetResponseProfile.Quadratic,
            Melvofen_RulesetResponseProfile.Sinusoidal,
            Melvofen_RulesetResponseProfile.Sinusoidal_v2,
            Melvofen_RulesetResponseProfile.Logistic,
            Melvofen_RulesetResponseProfile.VectorArrows,
            Melvofen_RulesetResponseProfile.ColorRamp
        };

        public ConstructRuleset() : base("Construct Ruleset", "Ruleset", "Construct a ruleset",
            "Melvofen", "Common")
        {
            InitializeComponentState(false, false);
        }
        public override void CreateAttributes()
        {
            var easingNames = EasingMapper.EasingNames;
            // The callback receives the dropdown index i and the chosen item index b. The three
            // option lists and the three initial selections below follow the same dropdown order,
            // so i values 0, 1 and 2 line up with them.
            m_attributes = new DropDown_GUIAttributes(this,
            easingNames,
            new Action<int, int>((i, b) =>
            {
                if (i == 0)
                {
                    _inputInQueue = _queueLoadFormulaMethods[b];
                }
                else if (i == 1)
                {
                    // Stores the enum name rather than the label, so Read and
                    // TryGetResponseProfile work on names; for example b = 5 stores "Logistic".
                    _inputOutQueue = _responseProfiles[b].ToString();
                }
                else if (i == 2)
                {
                    _inputEasingFunction = easingNames[b];
                }
            }),
            new List<List<string>>()
            {
                _queueLoadFormulaMethods,
                _queueLoadFormulas.GetRange(0, _responseProfiles.Count),
                easingNames
            },
            new List<string>()
            {
                _inputInQueue,
                GetResponseProfileDescription(_inputOutQueue),
                _inputEasingFunction
            },
            null,
            null);
        }
        public override bool Write(GH_IWriter writer)
        {
            // The three dropdown strings are saved under named keys next to the base state, and
            // Read looks them up by the same keys, so renaming a key loses the choice in older
            // files.
            writer.SetString("InputInQueue", _inputInQueue);
            var result = base.Write(writer);
            writer.SetString("InputOutQueue", _inputOutQueue);
            writer.SetString("InputEasingFunction", _inputEasingFunction);
            return result;
        }
        public override bool Read(GH_IReader reader)
        {
            var result = base.Read(reader);
            // TryGetString only assigns when the key exists, so files without these keys keep the
            // field defaults.
            reader.TryGetString("InputOutQueue", ref _inputOutQueue);
            reader.TryGetString("InputInQueue", ref _inputInQueue);
            reader.TryGetString("InputEasingFunction", ref _inputEasingFunction);
            return result;
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            _inputSlides = pManager.AddNumberParameter("Slides per Frame", "SlidesPerFrame", "How many times per frame an agent wants to evaluate the next used ruleset.", GH_ParamAccess.item);
            _inputDecayRate = pManager.AddIntervalParameter("Decay Rate", "DecayRate", "The decay rate of the ruleset.", GH_ParamAccess.item);
            _inputEase = pManager.AddNumberParameter("Ease", "Ease", "The ease of the ruleset.", GH_ParamAccess.item);
            _inputSeedSpeed = pManager.AddNumberParameter("Seed Speed", "SeedSpeed", "The seeding speed of the ruleset.", GH_ParamAccess.item, 0.05);
            _inputEasingName = pManager.AddTextParameter("Easing Function", "EasingFunction", "The easing function of the ruleset.", GH_ParamAccess.item, "Linear");

            // Loops over every registered input, so any input added above also gets a faint wire.
            for (var i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            _outputRuleset = pManager.AddGenericParameter("Ruleset", "Ruleset", "Output Ruleset", GH_ParamAccess.item);
        }
        protected override void BeforeSolveInstance()
        {
            MessageLog.Write("Before solve", "Ruleset");
            PrepareBeforeSolveInstance(false);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            MessageLog.Write("Solve started", "Solve");
            MessageLog.Write("Reading inputs", "Solve");
            var inSlides = 0d;
            var inDecayRate = new Interval();
            var inEase = 0d;
            var inSeedSpeed = 0.05;
            var tryEasingFunction = "";

            // Inputs are fetched in this order, and a failed read of any of them ends the solve
            // with no output and no message from this component.
            var fetch = DA.GetData(_inputEasingName, ref tryEasingFunction);
            if (fetch == false) return;
            fetch = DA.GetData(_inputSlides, ref inSlides);
            if (fetch == false) return;
            fetch = DA.GetData(_inputDecayRate, ref inDecayRate);
            if (fetch == false) return;
            fetch = DA.GetData(_inputEase, ref inEase);
            if (fetch == false) return;
            fetch = DA.GetData(_inputSeedSpeed, ref inSeedSpeed);
            if (fetch == false) return;

            MessageLog.Write("Inputs read", "Solve");
            // A non-empty dropdown choice wins over the wired text, so the wire matters only while
            // no easing has been picked in the dropdown.
            if (ValueChecks.HasText(_inputEasingFunction)) tryEasingFunction = _inputEasingFunction;
            // Checks run in order and only the first failure is reported. Later checks rely on
            // earlier ones: Slides and Ease are compared against a Decay Rate already known to be
            // finite with T0 < T1.
            if (ValueChecks.HasText(tryEasingFunction) is false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The easing function is invalid.");
            }
            else if (inDecayRate.IsValid is false || ValueChecks.IsFinite(inDecayRate.T0) is false || ValueChecks.IsFinite(inDecayRate.T1) is false ||
                     inDecayRate.T0 >= inDecayRate.T1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Decay Rate range must be different.");
            }
            else if (ValueChecks.IsFinite(inSlides) is false || ValueChecks.IsInDoubleRange(inSlides, inDecayRate.T0, inDecayRate.T1) is false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Slides per frame must be positive.");
            }
            else if (ValueChecks.IsFinite(inEase) is false || inEase <= inDecayRate.T0 || inEase >= inDecayRate.T1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ease must be strictly between the face values of Decay Rate.");
            }
            else if (ValueChecks.IsFinite(inSeedSpeed) is false || ValueChecks.IsInDoubleRange(inSeedSpeed, 0d, 1d) is false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Seed Speed must be near zero.");
            }
            else if (_queueLoadFormulaMethods.Contains(_inputInQueue) is false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Forced Queue Clearing {_inputInQueue} is not valid.");
            }
            else if (TryGetResponseProfile(_inputOutQueue, out var tryProfile) is false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Click Issue {_inputOutQueue} is not valid (warning).");
            }
            else if (EasingMapper.TryGetEasing(tryEasingFunction, out var mappedEasing) is false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Easing function {tryEasingFunction} is not valid (warning).");
            }
            else
            {
                MessageLog.Write("Inputs validated", "Solve");
                MessageLog.Write("Building ruleset", "Solve");

                // The resolved easing name is passed both as the first argument and again after
                // the seed speed.
                var ruleset = new Melvofen_Ruleset(tryEasingFunction, inSlides, inDecayRate, inEase, inSeedSpeed,
                    // Easing function:
                    tryEasingFunction,
                    // Queue Clearing Calculation:
                    _inputInQueue,
                    // Queue Clearing Viz (in preview):
                    tryProfile);

                // Reached only when every check passes, so the output stays empty on any error.
                DA.SetData(_outputRuleset, ruleset);

                MessageLog.Write("Ruleset set", "Solve");
            }
        }
        protected override void AfterSolveInstance()
        {
            MessageLog.Write("After solve", "Ruleset");
            base.AfterSolveInstance();
        }
        private bool TryGetResponseProfile(string key, out Melvofen_RulesetResponseProfile profile)
        {
            profile = default;
            // Null or empty keys fail before parsing, leaving profile at its default.
            // Enum.TryParse also accepts numeric strings, so "3" would parse, and the Contains
            // check then rejects values not in the list.
            return string.IsNullOrEmpty(key) is false && Enum.TryParse(key, out profile) && _responseProfiles.Contains(profile);
        }
        private string GetResponseProfileDescription(string key)
        {
            if (TryGetResponseProfile(key, out var profile))
            {
                var index = _responseProfiles.IndexOf(profile);
                // Example: "Linear" sits at index 0, so the first formula string is returned. Keys
                // that fail TryGetResponseProfile come back unchanged.
                return index >= 0 ? _queueLoadFormulas[index] : key;
            }
            return key;
        }
        public override IEnumerable<string> Keywords => new[] { "Ruleset", "Easing", "Decay", "Response Profile" };
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override System.Drawing.Bitmap Icon => BellaNex.Properties.Resources.ResourceImage55;
        /// <summary>
        /// The GUID identifies this component in saved Grasshopper documents and must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new("AD882D89-8689-4D95-A13A-8DDC225100C4");
    }
}
