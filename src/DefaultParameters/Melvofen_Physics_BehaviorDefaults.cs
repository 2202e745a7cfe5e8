/*
 * Sets up default physics behaviour ranges for agents. Fitness, awareness and randomness intervals
 * are copied from ParamsBuffer at construction. Mass, height and base velocity intervals are
 * chosen by the units string given to the constructor, and each instance also creates its own
 * Melvofen_Character.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.CustomObjectClasses;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Physics_BehaviorDefaults
    {
        [NickName("B")] internal Interval _FitnessDomain = ParamsBuffer.fitnessDomain;
        [NickName("MD")] internal Interval _MassDomain;
        [NickName("HD")] internal Interval _HeightDomain;
        [NickName("A")] internal Interval _Awareness = ParamsBuffer.awareness;
        [NickName("R")] internal Interval _Randomness = ParamsBuffer.randomness;
        [NickName("BVD")] internal Interval _BaseVelocityDomain;


        /// <summary>
        /// A new object is built per instance, so two defaults objects never share one character.
        /// </summary>
        [NickName("AG")] internal Melvofen_Character _AgentCharacter = new Melvofen_Character();


        /// <summary>
        /// For units other than "m", "ft", "in" or "mi", null included, no branch runs and the
        /// three unit-dependent intervals keep the default Interval of 0 to 0.
        /// </summary>
        public Melvofen_Physics_BehaviorDefaults(string units)
        {
            if (units == "m")
            {
                // Mass is 70 to 80 in all four branches, so it does not vary with units.
                _MassDomain = new Interval(70, 80);
                _HeightDomain = new Interval(1.2, 1.5);
                _BaseVelocityDomain = new Interval(1.4, 2);
                return;
            }
            if (units == "ft")
            {
                _MassDomain = new Interval(70, 80);
                _HeightDomain = new Interval(4, 5);
                _BaseVelocityDomain = new Interval(4.6, 6.6);
                return;
            }
            if (units == "in")
            {
                _MassDomain = new Interval(70, 80);
                _HeightDomain = new Interval(48, 60);
                _BaseVelocityDomain = new Interval(53, 79);
                return;
            }
            if (units == "mi")
            {
                _MassDomain = new Interval(70, 80);
                _HeightDomain = new Interval(42, 43);
                _BaseVelocityDomain = new Interval(53, 68);
                return;
            }
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
