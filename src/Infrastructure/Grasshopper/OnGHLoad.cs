/*
 * Runs as Grasshopper loads the assembly. It registers the icon and symbol for the BellaNex
 * category, then lets loading continue only if the user has accepted the EULA, either earlier or
 * in the dialog shown now.
 */
using System;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.Infrastructure.Legal;
using Rhino;

namespace BellaNex.Infrastructure.Grasshopper
{
    public class OnGHLoad : GH_AssemblyPriority
    {
        public override GH_LoadingInstruction PriorityLoad()
        {
            global::Grasshopper.Instances.ComponentServer.AddCategoryIcon(
                "BellaNex",
                BellaNex.Properties.Resources.ResourceImage21
            );
            global::Grasshopper.Instances.ComponentServer.AddCategorySymbolName(
                "BellaNex",
                'K'
            );

            var accepted = EULAStore.UserAcceptedEULA();
            if (accepted)
            {
                return GH_LoadingInstruction.Proceed;
            }

            // Declining the dialog aborts loading of the assembly.
            var agreed = EULAStore.ShowAcceptanceDialog();
            if (!agreed)
            {
                return GH_LoadingInstruction.Abort;
            }

            // Acceptance is marked before saving, so a failed save only produces a warning and
            // loading still proceeds.
            EULAStore.MarkAccepted();
            try
            {
                EULAStore.SaveAcceptance();
            }
            catch (Exception ex)
            {
                // ex.Message is appended right after the period, with no space between them.
                var msg = "BellaNex EULA acceptance was not saved." + ex.Message;
                RhinoApp.WriteLine(msg);
                // Any failure to show the box is swallowed, because the message has already been
                // written to the Rhino command line.
                try
                {
                    Eto.Forms.MessageBox.Show(
                        msg,
                        "BellaNex",
                        MessageBoxButtons.OK,
                        MessageBoxType.Warning,
                        MessageBoxDefaultButton.Default
                    );
                }
                catch { }
            }
            return GH_LoadingInstruction.Proceed;
        }
    }
}
