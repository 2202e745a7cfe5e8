/*
 * Registers the BellaNex assembly with Grasshopper, supplying the name, description, identifier
 * and version shown for the plugin, plus the ribbon tab and subcategory names used to place its
 * components.
 */
namespace BellaNex
{
    public class BellaNexInfo : global::Grasshopper.Kernel.GH_AssemblyInfo
    {
        public override string Name => "BellaNex";
        /// <summary>
        /// A null icon leaves Grasshopper to show its default assembly image.
        /// </summary>
        public override System.Drawing.Bitmap Icon => null;
        public override string Description => "Melvofen PedSim is a pedestrian simulation plugin for Grasshopper which leverages human interactions for generative architectural design. The socially-driven pedestrian simulation integrates social factors as a driver of design, enabling architects and urban planners to make more informed design decisions at varying scales.";
        /// <summary>
        /// Grasshopper identifies the assembly by this fixed GUID, so it must stay unchanged across
        /// builds.
        /// </summary>
        public override System.Guid Id => new System.Guid("240a3536-7165-449e-ac7f-40f75b1e452e");
        public override string AuthorName => "Alex Carter, Sam Rivera";
        public override string AuthorContact => "";
        /// <summary>
        /// Read from the compiled assembly's metadata at runtime, so it follows the build version.
        /// </summary>
        public override string AssemblyVersion => GetType().Assembly.GetName().Version.ToString();
        // Ribbon tab and CA subcategory of the components
        internal const string TabName = "Melvofen";
        /// <summary>
        /// Subcategory used together with TabName.
        /// </summary>
        internal const string CA_SubcategoryName = "CA";
        public BellaNexInfo()
            : base()
        {
        }
    }
}
