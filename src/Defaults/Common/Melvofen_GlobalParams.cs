namespace BellaNex.Defaults.Common
{
    // The canvas tab and panel of the common components (Construct External Data, Melvofen Constructor,
    // Global Internalization... all show under "Melvofen" > "Common").
    internal static class Melvofen_GlobalParams
    {
        /// <summary>
        /// Same text as WEIGHTINGS_TAB, so these components share that ribbon tab.
        /// </summary>
        internal const string Melvofen_Category = "Melvofen";

        internal const string Melvofen_SubCategory_3 = "Common";
    }
}
