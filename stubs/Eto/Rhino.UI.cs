// Stand-in for Rhino.UI (not served here): the Eto main window Rhino offers as a dialog owner.
using Eto.Forms;

namespace Rhino.UI
{
    public static class RhinoEtoApp
    {
        public static Window MainWindow { get; } = new Form { Title = "Rhino" };
    }
}
