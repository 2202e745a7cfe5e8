/*
 * Builds default behaviour ranges. Awareness, journey length and randomness are fixed by field
 * initializers, while the mass and height domains depend on the units string passed to the
 * constructor. The constructor tests the four known unit names in turn and returns after the first
 * match, so only one pair of domains is assigned.
 */
using Rhino.Geometry;

namespace BellaNex
{
    namespace Defaults
    {
        namespace CA
        {
            public class Melvofen_CA_BehaviorDefaults
            {
                //----  PROPERTIES  ----
                [FieldKey(PersistMode2.Default2)]
                internal Interval _MassDomain;
                [FieldKey(PersistMode2.Default2)]
                internal Interval _HeightDomain;

                [FieldKey(PersistMode2.Default2)]
                internal Interval _Awareness = new Interval(ConstantSource.d(18), ConstantSource.d(59));
                [FieldKey(PersistMode2.Default2)]
                internal int _JourneyLength = ConstantSource.a(1);

                [FieldKey(PersistMode2.Default2)]
                internal Interval _Randomness = new Interval(ConstantSource.d(8), ConstantSource.d(1));

                /// <summary>
                /// An unmatched or null units string leaves both domains as default Intervals with
                /// both bounds at 0, because Interval is a struct.
                /// </summary>
                public Melvofen_CA_BehaviorDefaults(string units)
                {
                    // Default Domains
                    if (units == "foot")
                    {
                        _MassDomain = new Interval(ConstantSource.d(36), ConstantSource.d(37));
                        _HeightDomain = new Interval(ConstantSource.d(60), ConstantSource.d(61));
                        return;
                    }
                    if (units == "meter")
                    {
                        _MassDomain = new Interval(ConstantSource.d(36), ConstantSource.d(37));
                        _HeightDomain = new Interval(ConstantSource.d(10), ConstantSource.d(19));
                        return;
                    }
                    if (units == "ft mass")
                    {
                        _MassDomain = new Interval(ConstantSource.d(65), ConstantSource.d(66));
                        _HeightDomain = new Interval(ConstantSource.d(67), ConstantSource.d(68));
                        return;
                    }
                    // Any string other than "m mass" exits here, so the final assignments run only
                    // for that exact string.
                    if (units != "m mass") return;
                    _MassDomain = new Interval(ConstantSource.d(65), ConstantSource.d(66));
                    _HeightDomain = new Interval(ConstantSource.d(71), ConstantSource.d(72));
                }


                // Returns full display name in Grasshopper
                public override string ToString()
                {
                    return "CAS Default";
                }
            }
        }
    }
}
