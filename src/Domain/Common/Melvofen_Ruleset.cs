/*
 * Holds one named ruleset: a current value, its allowed range, an optimal value, an influence
 * weight, an easing function name, the targeted simulation part and a response profile. Instances
 * are built either empty and disabled or fully populated and enabled, and Clone goes through the
 * full constructor before restoring the enabled flag.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;


namespace BellaNex.Domain.Common
{
    public class Melvofen_Ruleset
    {
        [FieldKey(PersistMode2.Default2)]
        internal string _Name;

        [FieldKey(PersistMode2.Default2)]
        internal double _Value;

        [FieldKey(PersistMode2.Default2)]
        internal Interval _ValueRange;

        [FieldKey(PersistMode2.Default2)]
        internal double _OptimalValue;

        [FieldKey(PersistMode2.Default2)]
        internal double _Influence;

        [FieldKey(PersistMode2.Default2)]
        internal string _EasingFunction;

        [FieldKey(PersistMode2.Default2)]
        internal string _AffectedSimulationPart;

        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_RulesetResponseProfile _ResponseProfile;

        /// <summary>
        /// Unlike the other fields, this one is not marked with FieldKey, and it is set by the
        /// constructors rather than passed in.
        /// </summary>
        internal bool IsEnabled;

        /// <summary>
        /// Produces a disabled ruleset with empty strings, zeros and a zero-width range at 0.
        /// </summary>
        public Melvofen_Ruleset()
        {
            _Name = "";
            _Value = 0.00;
            _ValueRange = new Interval(0.00, 0.00);
            _OptimalValue = 0.00;
            _Influence = 0.00;
            _EasingFunction = "";
            _AffectedSimulationPart = "";
            _ResponseProfile = default(Melvofen_RulesetResponseProfile);
            IsEnabled = false;
        }

        /// <summary>
        /// Arguments are stored without checks, so a null string or a reversed range is kept as
        /// given, and the result is always enabled.
        /// </summary>
        public Melvofen_Ruleset(string name, double value, Interval valueRange, double optimalValue, double influence, string easingFunction, string affectedSimulationPart, Melvofen_RulesetResponseProfile responseProfile)
        {
            _Name = "";
            _Value = 0.00;
            _ValueRange = new Interval(0.00, 0.00);
            _OptimalValue = 0.00;
            _Influence = 0.00;
            _EasingFunction = "";
            _AffectedSimulationPart = "";
            _ResponseProfile = default(Melvofen_RulesetResponseProfile);
            IsEnabled = false;
            this._Name = name;
            this._Value = value;
            this._ValueRange = valueRange;
            this._OptimalValue = optimalValue;
            this._Influence = influence;
            this._EasingFunction = easingFunction;
            this._AffectedSimulationPart = affectedSimulationPart;
            this._ResponseProfile = responseProfile;
            this.IsEnabled = true;
        }

        internal Melvofen_Ruleset Clone()
        {
            Melvofen_Ruleset copy = new Melvofen_Ruleset(this._Name, this._Value, this._ValueRange, this._OptimalValue, this._Influence, this._EasingFunction, this._AffectedSimulationPart, this._ResponseProfile);
            // Needed because the full constructor forces IsEnabled to true; without this line a
            // clone of a disabled ruleset would come back enabled.
            copy.IsEnabled = this.IsEnabled;
            return copy;
        }

        public override string ToString()
        {
            // The leading newline puts each ruleset on its own line when several are printed one
            // after another.
            string result = "\n-> Ruleset : " + _Name;
            return result;
        }
    }
}
