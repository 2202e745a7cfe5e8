using Grasshopper.Kernel;

namespace BellaNex.Templates {
    public abstract partial class Melvofen_ComponentTemplate : GH_Component {
    }
}
