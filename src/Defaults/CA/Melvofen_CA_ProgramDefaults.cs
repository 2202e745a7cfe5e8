using Rhino.Geometry;

namespace BellaNex.Defaults.CA
{
    // Default input values of Construct CA Program.
    public static class Melvofen_CA_ProgramDefaults
    {
        /// <summary>
        /// Kept as text rather than a number. It holds an iteration count of 100.
        /// </summary>
        internal const string DEFAULT_MAX_ITERATIONS = "100";
        internal static readonly Interval DEFAULT_CLEARANCE_RANGE = new Interval(0, 1);
    }

    // Ribbon tab of the weightings and program components.
    public static class Melvofen_WeightingsDefaults
    {
        internal const string WEIGHTINGS_TAB = "Melvofen";
    }

    // Ribbon subcategory of the CA components.
    public static class Melvofen_AttributesDefaults
    {
        internal const string SUBCATEGORY_CA = "CA";
    }
}
