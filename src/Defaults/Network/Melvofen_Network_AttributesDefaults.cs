/*
 * Default parameter values for a network-based agent model, grouped into seven plain classes. Each
 * field gets its default from an initializer. Fields whose value depends on the length unit are
 * set in a constructor that compares a units string against "foot", "meter", "inch" and
 * "millimeter". Any other string, including another casing such as "Meter", matches no branch and
 * leaves those fields at their type's default. Several unit tables and constants appear in more
 * than one class, so a change to one copy has to be made in the others to keep them in agreement.
 */
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.Network
{
    public class Melvofen_Network_AttributesDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal Interval _DwellTime = new Interval(0.5, 3);
        [FieldKey(PersistMode2.Default2)]
        internal int _NewAgentsDelayTime = 40;
        [FieldKey(PersistMode2.Default2)]
        internal double _ProgramSociabilityRadius;
        /// <summary>
        /// Field initializers still run here, but the unit table is skipped, so
        /// _ProgramSociabilityRadius stays 0.
        /// </summary>
        public Melvofen_Network_AttributesDefaults() { }
        /// <summary>
        /// The string comparison is ordinal and case-sensitive: for example "meter" sets the radius
        /// to 1.25, while "cm" sets nothing and the radius stays 0.
        /// </summary>
        public Melvofen_Network_AttributesDefaults(string units)
        {
            // The same radius table appears in the network weightings defaults and in the physics
            // weightings defaults.
            if (units == "foot")
            {
                _ProgramSociabilityRadius = 5.0;
            }
            else if (units == "meter")
            {
                _ProgramSociabilityRadius = 1.25;
            }
            else if (units == "inch")
            {
                _ProgramSociabilityRadius = 61.4173228346;
            }
            else if (units == "millimeter")
            {
                _ProgramSociabilityRadius = 1570.3937007874;
            }
        }
        /// <summary>
        /// Returns the same fixed text as every other defaults class here, whatever the field
        /// values.
        /// </summary>
        public override string ToString()
        {
            return $"UnitsDefaults";
        }
    }

    /// <summary>
    /// Declares only a units constructor, so C# generates no parameterless one and every instance
    /// must be built with a units string.
    /// </summary>
    public class Melvofen_Network_BehaviorDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal Interval _Awareness = new Interval(0.3, 0.9);
        [FieldKey(PersistMode2.Default2)]
        internal int _JourneyLength = 5;
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Character _AgentCharacter = new Melvofen_Character();
        [FieldKey(PersistMode2.Default2)]
        internal Interval _BaseVelocityDomain;

        /// <summary>
        /// Only _BaseVelocityDomain depends on units; an unmatched string leaves it as the default
        /// Interval value.
        /// </summary>
        public Melvofen_Network_BehaviorDefaults(string units)
        {
            if (units == "foot")
            {
                _BaseVelocityDomain = new Interval(10, 15);
            }
            else if (units == "meter")
            {
                _BaseVelocityDomain = new Interval(3, 4.57142857143);
            }
            else if (units == "inch")
            {
                // The inch bounds are twelve times the foot bounds, 10 to 120 and 15 to 180.
                _BaseVelocityDomain = new Interval(120, 180);
            }
            else if (units == "millimeter")
            {
                _BaseVelocityDomain = new Interval(3048, 4571.42857143);
            }
        }
        public override string ToString()
        {
            return $"UnitsDefaults";
        }
    }

    /// <summary>
    /// Has no unit-dependent fields, so only a parameterless constructor is declared.
    /// </summary>
    public class Melvofen_Network_MilieuDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal int _Month = 5;
        [FieldKey(PersistMode2.Default2)]
        internal int _TimeOfDay = 43200;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _NoiseDomain = new Interval(0, 0.25);

        public Melvofen_Network_MilieuDefaults() { }
        public override string ToString()
        {
            return $"UnitsDefaults";
        }
    }

    public class Melvofen_Network_SettingsDefaults
    {
        /// <summary>
        /// The tolerance 0.3 is repeated in the simulation defaults and must be changed in both
        /// places.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal double _SociabilityTolerance = 0.3;
        [FieldKey(PersistMode2.Default2)]
        internal int _NewAgentsDelayTime = 40;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _InteractionTime = new Interval(0.5, 3);
        [FieldKey(PersistMode2.Default2)]
        internal Interval _Display_MinMaxRange = new Interval(0, 10);
        [FieldKey(PersistMode2.Default2)]
        internal double _Display_CurveDiscretization;
        /// <summary>
        /// StartupDelay and RetryLimit carry no FieldKey attribute, unlike the fields above them.
        /// </summary>
        internal int StartupDelay = 50;
        internal int RetryLimit = 20;

        public Melvofen_Network_SettingsDefaults() { }
        /// <summary>
        /// Sets only _Display_CurveDiscretization; millimeter is 1000 times meter (0.45 to 450) and
        /// inch is twelve times foot (1.5 to 18).
        /// </summary>
        public Melvofen_Network_SettingsDefaults(string units)
        {
            if (units == "foot")
            {
                _Display_CurveDiscretization = 1.5;
            }
            else if (units == "meter")
            {
                _Display_CurveDiscretization = 0.45;
            }
            else if (units == "inch")
            {
                _Display_CurveDiscretization = 18;
            }
            else if (units == "millimeter")
            {
                _Display_CurveDiscretization = 450;
            }
        }
        public override string ToString()
        {
            return $"UnitsDefaults";
        }

    }

    /// <summary>
    /// Repeats the settings defaults' tolerance, interaction time and curve discretization table
    /// and the weightings defaults' three influence values, and adds fields of its own; like the
    /// behavior defaults, it has only a units constructor.
    /// </summary>
    public class Melvofen_Network_SimulationDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal double _SociabilityTolerance = 0.3;
        /// <summary>
        /// WarmupDelay, DistanceRange, ExtraCount and StepLimit have no FieldKey attribute, unlike
        /// the fields around them.
        /// </summary>
        internal int WarmupDelay = 40;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _InteractionTime = new Interval(0.5, 3);
        [FieldKey(PersistMode2.Default2)]
        internal double _Display_CurveDiscretization;
        internal Interval DistanceRange = new Interval(0, 10);
        [FieldKey(PersistMode2.Default2)]
        internal double _AgeInfluence = 0.5;
        [FieldKey(PersistMode2.Default2)]
        internal double _TimeMonthInfluence = 0.3;
        [FieldKey(PersistMode2.Default2)]
        internal double _ProgramSociabilityInfluence = 0.25;
        [FieldKey(PersistMode2.Default2)]
        internal double _ExternalDataInfluence = 0.5;
        /// <summary>
        /// Gets no initializer, so it is set only by the units constructor; an unmatched units
        /// string leaves it 0.
        /// </summary>
        internal int ExtraCount;
        internal int StepLimit = 20;

        public Melvofen_Network_SimulationDefaults(string units)
        {
            // Each branch sets both _Display_CurveDiscretization and ExtraCount, so adding a unit
            // means adding a value for each.
            if (units == "foot")
            {
                _Display_CurveDiscretization = 1.5;
                ExtraCount = 16;
            }
            else if (units == "meter")
            {
                _Display_CurveDiscretization = 0.45;
                ExtraCount = 5;
            }
            else if (units == "inch")
            {
                _Display_CurveDiscretization = 18;
                ExtraCount = 484;
            }
            else if (units == "millimeter")
            {
                _Display_CurveDiscretization = 450;
                ExtraCount = 12106;
            }
        }
        public override string ToString()
        {
            return $"UnitsDefaults";
        }

    }
    /// <summary>
    /// Has only a units constructor, so an instance always receives a units string.
    /// </summary>
    public class Melvofen_Network_SociabilityDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal Interval _AgeDomain = new Interval(0, 80);
        [FieldKey(PersistMode2.Default2)]
        internal Interval _PersonalSpaceDomain;

        /// <summary>
        /// The lower bound is 0 for every unit and only the upper bound changes; an unmatched
        /// string leaves the whole interval at its default value.
        /// </summary>
        public Melvofen_Network_SociabilityDefaults(string units)
        {
            if (units == "foot")
            {
                _PersonalSpaceDomain = new Interval(0, 1.5);
            }
            else if (units == "meter")
            {
                _PersonalSpaceDomain = new Interval(0, 0.45);
            }
            else if (units == "inch")
            {
                _PersonalSpaceDomain = new Interval(0, 18);
            }
            else if (units == "millimeter")
            {
                _PersonalSpaceDomain = new Interval(0, 450);
            }
        }
        public override string ToString()
        {
            return $"UnitsDefaults";
        }
    }
    public class Melvofen_Network_WeightingsDefaults
    {
        /// <summary>
        /// A const is fixed when this code is compiled, so it takes Rhino's zero tolerance as it
        /// was at build time.
        /// </summary>
        internal const double _ZeroTolerance = Rhino.RhinoMath.ZeroTolerance;
        /// <summary>
        /// These three constants are static members of the type, not per-instance fields.
        /// </summary>
        internal const double _DefaultTimeStamp = 0.0;
        internal const string AGENT = "Agent ";
        [FieldKey(PersistMode2.Default2)]
        internal double _AgeInfluence = 0.5;
        [FieldKey(PersistMode2.Default2)]
        internal double _TimeMonthInfluence = 0.3;
        [FieldKey(PersistMode2.Default2)]
        internal double _ProgramSociabilityInfluence = 0.25;
        [FieldKey(PersistMode2.Default2)]
        internal double _ProgramSociabilityRadius;
        public Melvofen_Network_WeightingsDefaults() { }
        /// <summary>
        /// Uses the same radius table as the network attribute defaults, for example 1.25 for
        /// "meter".
        /// </summary>
        public Melvofen_Network_WeightingsDefaults(string units)
        {
            if (units == "foot")
            {
                _ProgramSociabilityRadius = 5;
            }
            else if (units == "meter")
            {
                _ProgramSociabilityRadius = 1.25;
            }
            else if (units == "inch")
            {
                _ProgramSociabilityRadius = 61.4173228346;
            }
            else if (units == "millimeter")
            {
                _ProgramSociabilityRadius = 1570.3937007874;
            }
        }
        public override string ToString()
        {
            return $"UnitsDefaults";
        }
    }
}
