// Stand-in for Grasshopper (not served here): plug-in start (GH_AssemblyInfo, GH_AssemblyPriority, Instances.ComponentServer).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Grasshopper.Kernel
{
    public enum GH_LoadingInstruction { Proceed, Abort, Delay }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
        public virtual string AssemblyVersion => null;
    }

    public class GH_ComponentServer
    {
        /// <summary>
        /// Both methods ignore their arguments in this stub, whereas Grasshopper records the icon
        /// or symbol shown for that category's tab.
        /// </summary>
        public void AddCategoryIcon(string category, Bitmap icon) { }
        public void AddCategorySymbolName(string category, char symbol) { }
    }
}

namespace Grasshopper
{
    public static partial class Instances
    {
        public static Kernel.GH_ComponentServer ComponentServer { get; } = new Kernel.GH_ComponentServer();
    }
}
