/*
 * Holds default values for several groups of simulation settings, each group a plain class of
 * internal fields that callers read directly. Fixed defaults come from field initializers, which
 * run before any constructor body, so they are set whichever constructor is used. The fields that
 * vary with the string argument are filled in a constructor that compares that argument against
 * four looked-up strings in turn. The first equal one wins, and when none is equal those fields
 * keep their zero or default Interval value. Each class overrides ToString to return a fixed
 * label, and two pairs of classes share the same label.
 */
using System;
using Rhino;
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.UIUX;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    /// <summary>
    /// Default physics settings: _PathOffset, _TargetTolerance and AgentLimit are the only fields
    /// set from the string argument, and the rest come from initializers.
    /// </summary>
    public class Melvofen_Physics_SettingsDefaults
    {
        // DEFAULT PHYSICS SETTINGS

        [CategoryTag(PersistMode.Always)]
        internal int _NewAgentsDelayTime = ConstantSource.a(13);

        [CategoryTag(PersistMode.Always)]
        internal double _PathOffset;

        [CategoryTag(PersistMode.Always)]
        internal double _TargetTolerance;

        /// <summary>
        /// Has no CategoryTag attribute, unlike the tagged fields around it; BaseScale and
        /// RetryCount below are likewise untagged.
        /// </summary>
        internal int AgentLimit;

        [CategoryTag(PersistMode.Always)]
        internal int _IterationWaitTime = ConstantSource.a(86);

        [CategoryTag(PersistMode.Always)]
        internal double _SociabilityTolerance = ConstantSource.d(18);

        /// <summary>
        /// The first argument becomes the interval's start and the second its end, kept in the
        /// order given.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal Interval _InteractionTime = new Interval(ConstantSource.d(34), ConstantSource.d(23));

        internal double BaseScale = ConstantSource.d(3);

        internal int RetryCount = ConstantSource.a(13);

        /// <summary>
        /// Leaves _PathOffset, _TargetTolerance and AgentLimit at 0, the same result as passing a
        /// string that matches none of the branches.
        /// </summary>
        public Melvofen_Physics_SettingsDefaults() { }

        public Melvofen_Physics_SettingsDefaults(string units)
        {
            // C# string == compares by value and case-sensitively, so the argument must equal a
            // looked-up string exactly. A string equal to none of the four falls through every
            // branch and sets nothing.
            if (units == StringLookup.j("", 58195))
            {
                _PathOffset = ConstantSource.d(62);
                _TargetTolerance = ConstantSource.d(60);
                AgentLimit = ConstantSource.a(128);
            }
            else if (units == StringLookup.j("", 60264))
            {
                // Worked case: a string equal only to the second lookup sets _PathOffset from
                // ConstantSource.d(0), _TargetTolerance from ConstantSource.d(10) and AgentLimit
                // from ConstantSource.a(15).
                _PathOffset = ConstantSource.d(0);
                _TargetTolerance = ConstantSource.d(10);
                AgentLimit = ConstantSource.a(15);
            }
            else if (units == StringLookup.j("", 62492))
            {
                _PathOffset = ConstantSource.d(76);
                _TargetTolerance = ConstantSource.d(77);
                AgentLimit = ConstantSource.a(66);
            }
            else if (units == StringLookup.j("", 58594))
            {
                _PathOffset = ConstantSource.d(20);
                _TargetTolerance = ConstantSource.d(34);
                AgentLimit = ConstantSource.a(16);
            }
        }

        /// <summary>
        /// Fixed label, independent of the field values; Melvofen_Physics_SimulationDefaults
        /// returns the same text.
        /// </summary>
        public override string ToString() { return "Physics Simulation Settings"; }

    }

    /// <summary>
    /// A reduced weighting set: it has the radius and three of the influences found in
    /// Melvofen_Physics_WeightingsDefaults, built from the same initializer indexes.
    /// </summary>
    public class Melvofen_Network_WeightingsDefaults
    {
        [CategoryTag(PersistMode.Always)]
        internal double _ProgramSociabilityRadius;

        [CategoryTag(PersistMode.Always)]
        internal double _AgeInfluence = ConstantSource.d(3);
        [CategoryTag(PersistMode.Always)]
        internal double _TimeMonthInfluence = ConstantSource.d(27);
        [CategoryTag(PersistMode.Always)]
        internal double _ProgramSociabilityInfluence = ConstantSource.d(26);

        public Melvofen_Network_WeightingsDefaults() { }

        /// <summary>
        /// Only _ProgramSociabilityRadius depends on the argument. Its four branches use
        /// ConstantSource indexes 55 to 58 in order, as the other weighting constructors do, though
        /// each class compares against its own lookup keys.
        /// </summary>
        public Melvofen_Network_WeightingsDefaults(string units)
        {
            if (units == StringLookup.j("", 61672))
            {
                _ProgramSociabilityRadius = ConstantSource.d(55);
            }
            else if (units == StringLookup.j("", 63274))
            {
                _ProgramSociabilityRadius = ConstantSource.d(56);
            }
            else if (units == StringLookup.j("", 59333))
            {
                _ProgramSociabilityRadius = ConstantSource.d(57);
            }
            else if (units == StringLookup.j("", 62150))
            {
                _ProgramSociabilityRadius = ConstantSource.d(58);
            }
        }

        /// <summary>
        /// Same label as Melvofen_Physics_WeightingsDefaults, so the two cannot be told apart by
        /// ToString alone.
        /// </summary>
        public override string ToString() { return "Artificial General Influence Weightings"; }
    }

    /// <summary>
    /// Default behavior ranges. There is no parameterless constructor, so a string argument is
    /// required. With an unmatched one, _MassDomain, _HeightDomain and _BaseVelocityDomain stay at
    /// the default Interval, whose two ends are zero.
    /// </summary>
    public class Melvofen_Physics_BehaviorDefaults
    {
        // DEFAULT BEHAVIOR SETTINGS

        [CategoryTag(PersistMode.Always)]
        internal Interval _MassDomain;

        [CategoryTag(PersistMode.Always)]
        internal Interval _HeightDomain;

        [CategoryTag(PersistMode.Always)]
        internal Interval _BaseVelocityDomain;

        [CategoryTag(PersistMode.Always)]
        internal Interval _FitnessDomain = new Interval(ConstantSource.d(8), ConstantSource.d(0));

        [CategoryTag(PersistMode.Always)]
        internal Interval _Awareness = new Interval(ConstantSource.d(18), ConstantSource.d(59));

        [CategoryTag(PersistMode.Always)]
        internal Interval _Randomness = new Interval(ConstantSource.d(8), ConstantSource.d(1));

        /// <summary>
        /// Each instance creates its own Melvofen_Character, so separate instances do not share one
        /// object through this field.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Character _AgentCharacter = new Melvofen_Character();

        public Melvofen_Physics_BehaviorDefaults(string units)
        {
            // The branches assign the three domains in different orders, which changes nothing
            // since none reads another. The first two branches use the same mass indexes, 36 and
            // 37, and the last two share 65 and 66.
            if (units == StringLookup.j("", 61939))
            {
                _HeightDomain = new Interval(ConstantSource.d(60), ConstantSource.d(61));
                _BaseVelocityDomain = new Interval(ConstantSource.d(62), ConstantSource.d(63));
                _MassDomain = new Interval(ConstantSource.d(36), ConstantSource.d(37));
            }
            else if (units == StringLookup.j("", 61739))
            {
                _BaseVelocityDomain = new Interval(ConstantSource.d(0), ConstantSource.d(64));
                _HeightDomain = new Interval(ConstantSource.d(10), ConstantSource.d(19));
                _MassDomain = new Interval(ConstantSource.d(36), ConstantSource.d(37));
            }
            else if (units == StringLookup.j("", 59048))
            {
                _MassDomain = new Interval(ConstantSource.d(65), ConstantSource.d(66));
                _HeightDomain = new Interval(ConstantSource.d(67), ConstantSource.d(68));
                _BaseVelocityDomain = new Interval(ConstantSource.d(69), ConstantSource.d(70));
            }
            else if (units == StringLookup.j("", 59476))
            {
                _MassDomain = new Interval(ConstantSource.d(65), ConstantSource.d(66));
                _HeightDomain = new Interval(ConstantSource.d(71), ConstantSource.d(72));
                _BaseVelocityDomain = new Interval(ConstantSource.d(73), ConstantSource.d(74));
            }
        }

        public override string ToString() { return "Physics Behavior Settings"; }
    }

    /// <summary>
    /// Sociability defaults: _AgeDomain is fixed, while _PersonalSpaceDomain depends on the
    /// argument and remains the default zero Interval if no branch matches.
    /// </summary>
    public class Melvofen_Physics_SociabilityDefaults
    {
        [CategoryTag(PersistMode.Always)]
        internal Interval _PersonalSpaceDomain;

        [CategoryTag(PersistMode.Always)]
        internal Interval _AgeDomain = new Interval(ConstantSource.d(78), ConstantSource.d(77));

        public Melvofen_Physics_SociabilityDefaults(string units)
        {
            if (units == StringLookup.j("", 60843))
            {
                _PersonalSpaceDomain = new Interval(ConstantSource.d(79), ConstantSource.d(60));
            }
            else if (units == StringLookup.j("", 58960))
            {
                _PersonalSpaceDomain = new Interval(ConstantSource.d(3), ConstantSource.d(10));
            }
            else if (units == StringLookup.j("", 60984))
            {
                _PersonalSpaceDomain = new Interval(ConstantSource.d(80), ConstantSource.d(81));
            }
            else if (units == StringLookup.j("", 61112))
            {
                _PersonalSpaceDomain = new Interval(ConstantSource.d(82), ConstantSource.d(83));
            }
        }

        public override string ToString() { return "Artificial Sociability Settings"; }
    }

    /// <summary>
    /// Has no fields; an instance only supplies its label through ToString.
    /// </summary>
    public class Melvofen_Physics_AttributesDefaults
    {
        public Melvofen_Physics_AttributesDefaults() { }

        public override string ToString() { return "Sociability Initial Attributes"; }
    }

    /// <summary>
    /// Full weighting set, adding mass, height and random-noise influences to those in
    /// Melvofen_Network_WeightingsDefaults.
    /// </summary>
    public class Melvofen_Physics_WeightingsDefaults
    {
        [CategoryTag(PersistMode.Always)]
        internal double _ProgramSociabilityRadius;

        [CategoryTag(PersistMode.Always)]
        internal double _AgeInfluence = ConstantSource.d(3);
        [CategoryTag(PersistMode.Always)]
        internal double _MassInfluence = ConstantSource.d(43);
        [CategoryTag(PersistMode.Always)]
        internal double _HeightInfluence = ConstantSource.d(26);
        [CategoryTag(PersistMode.Always)]
        internal double _TimeMonthInfluence = ConstantSource.d(27);
        [CategoryTag(PersistMode.Always)]
        internal double _RandomNoiseInfluence = ConstantSource.d(2);
        [CategoryTag(PersistMode.Always)]
        internal double _ProgramSociabilityInfluence = ConstantSource.d(26);

        public Melvofen_Physics_WeightingsDefaults() { }

        /// <summary>
        /// Same structure as the network weighting constructor: only _ProgramSociabilityRadius
        /// changes, taken from indexes 55 to 58 by branch position, and an unmatched string leaves
        /// it at 0.
        /// </summary>
        public Melvofen_Physics_WeightingsDefaults(string units)
        {
            if (units == StringLookup.j("", 62379))
            {
                _ProgramSociabilityRadius = ConstantSource.d(55);
            }
            else if (units == StringLookup.j("", 61774))
            {
                _ProgramSociabilityRadius = ConstantSource.d(56);
            }
            else if (units == StringLookup.j("", 57673))
            {
                _ProgramSociabilityRadius = ConstantSource.d(57);
            }
            else if (units == StringLookup.j("", 61762))
            {
                _ProgramSociabilityRadius = ConstantSource.d(58);
            }
        }

        public override string ToString() { return "Artificial General Influence Weightings"; }
    }

    /// <summary>
    /// Environment defaults in which only _GridSize depends on the argument. No parameterless
    /// constructor exists, so a string must always be passed.
    /// </summary>
    public class Melvofen_Physics_MilieuDefaults
    {
        [CategoryTag(PersistMode.Always)]
        internal double _GridSize;

        [CategoryTag(PersistMode.Always)]
        internal Interval _NoiseDomain = new Interval(ConstantSource.d(51), ConstantSource.d(75));

        [CategoryTag(PersistMode.Always)]
        internal int _Month = ConstantSource.a(16);
        [CategoryTag(PersistMode.Always)]
        internal int _TimeOfDay = ConstantSource.a(88);

        /// <summary>
        /// The four branches use indexes 62, 0, 76 and 20, matching by position the indexes used
        /// for _PathOffset in the settings classes.
        /// </summary>
        public Melvofen_Physics_MilieuDefaults(string units)
        {
            if (units == StringLookup.j("", 59899))
            {
                _GridSize = ConstantSource.d(62);
            }
            else if (units == StringLookup.j("", 59648))
            {
                _GridSize = ConstantSource.d(0);
            }
            else if (units == StringLookup.j("", 59758))
            {
                _GridSize = ConstantSource.d(76);
            }
            else if (units == StringLookup.j("", 58891))
            {
                _GridSize = ConstantSource.d(20);
            }
        }

        public override string ToString() { return "Artificial Environment Settings"; }
    }

    /// <summary>
    /// Combines the settings fields and the weighting fields in one object, without the
    /// random-noise influence that Melvofen_Physics_WeightingsDefaults has.
    /// </summary>
    public class Melvofen_Physics_SimulationDefaults
    {
        [CategoryTag(PersistMode.Always)]
        internal int _NewAgentsDelayTime = ConstantSource.a(13);

        [CategoryTag(PersistMode.Always)]
        internal double _PathOffset;

        [CategoryTag(PersistMode.Always)]
        internal double _ProgramSociabilityRadius;

        [CategoryTag(PersistMode.Always)]
        internal double _TargetTolerance;

        [CategoryTag(PersistMode.Always)]
        internal double _SociabilityTolerance = ConstantSource.d(18);

        /// <summary>
        /// Unlike _InteractionTime in Melvofen_Physics_SettingsDefaults, which is built from
        /// indexes 34 and 23, this one uses indexes 20 and 24.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal Interval _InteractionTime = new Interval(ConstantSource.d(20), ConstantSource.d(24));

        /// <summary>
        /// Untagged, as are StepLimit, PhaseCount and DecayRate. Its initializer uses index 86, the
        /// same index as _IterationWaitTime in the settings class.
        /// </summary>
        internal int QueueCapacity = ConstantSource.a(86);

        internal int StepLimit;

        [CategoryTag(PersistMode.Always)]
        internal double _AgeInfluence = ConstantSource.d(3);
        [CategoryTag(PersistMode.Always)]
        internal double _MassInfluence = ConstantSource.d(43);
        [CategoryTag(PersistMode.Always)]
        internal double _HeightInfluence = ConstantSource.d(26);
        [CategoryTag(PersistMode.Always)]
        internal double _TimeMonthInfluence = ConstantSource.d(27);
        [CategoryTag(PersistMode.Always)]
        internal double _ProgramSociabilityInfluence = ConstantSource.d(26);

        internal int PhaseCount = ConstantSource.a(13);

        internal double DecayRate = ConstantSource.d(3);

        /// <summary>
        /// Each branch sets four fields. By position, it uses the settings indexes for offset,
        /// tolerance and limit, and weighting indexes 55 to 58 for the radius. For example, a
        /// string equal to the fourth lookup gives _PathOffset from d(20), _TargetTolerance from
        /// d(34), StepLimit from a(16) and _ProgramSociabilityRadius from d(58). No match leaves
        /// all four at 0.
        /// </summary>
        public Melvofen_Physics_SimulationDefaults(string units)
        {
            if (units == StringLookup.j("", 62191))
            {
                _PathOffset = ConstantSource.d(62);
                _TargetTolerance = ConstantSource.d(60);
                StepLimit = ConstantSource.a(128);
                _ProgramSociabilityRadius = ConstantSource.d(55);
            }
            else if (units == StringLookup.j("", 60900))
            {
                _PathOffset = ConstantSource.d(0);
                _TargetTolerance = ConstantSource.d(10);
                StepLimit = ConstantSource.a(15);
                _ProgramSociabilityRadius = ConstantSource.d(56);
            }
            else if (units == StringLookup.j("", 62144))
            {
                _PathOffset = ConstantSource.d(76);
                _TargetTolerance = ConstantSource.d(77);
                StepLimit = ConstantSource.a(66);
                _ProgramSociabilityRadius = ConstantSource.d(57);
            }
            else if (units == StringLookup.j("", 61584))
            {
                _PathOffset = ConstantSource.d(20);
                _TargetTolerance = ConstantSource.d(34);
                StepLimit = ConstantSource.a(16);
                _ProgramSociabilityRadius = ConstantSource.d(58);
            }
        }

        /// <summary>
        /// Same label as Melvofen_Physics_SettingsDefaults, so ToString does not distinguish the
        /// two classes.
        /// </summary>
        public override string ToString() { return "Physics Simulation Settings"; }

    }
}
