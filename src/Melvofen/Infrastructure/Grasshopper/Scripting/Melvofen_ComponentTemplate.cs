using Grasshopper;
using Grasshopper.Kernel;

namespace BellaNex.Infrastructure.Grasshopper
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
    }
}
