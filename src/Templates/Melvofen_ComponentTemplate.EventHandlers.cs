/*
 * Wires a Grasshopper component's UI and document events to its behaviour. A static constructor
 * sets up the logger, benchmark and path type that all instances share. The link handlers start a
 * shell process and then minimise the developer-docs form. The toggle methods show one
 * sub-variable panel by ID and clear every generic button's selection. The document handlers set
 * the computeOnce and previewOnce flags, count finished solutions and expire the component without
 * forcing a new solve.
 */
using static System.Net.Mime.MediaTypeNames;
using System;
using Grasshopper.Kernel;
using Rhino;
using Grasshopper.Kernel.Attributes;
using Eto.Forms;
using BellaNex.Utilities;
using Grasshopper.Kernel.Special;
using BellaNex.UIUX;
using System.Security.Cryptography.X509Certificates;
using Grasshopper.GUI;
using Eto.Drawing;
using System.ComponentModel;
using Rhino.Geometry;
using BellaNex.CustomObjectClasses;
using SixLabors.ImageSharp;
using System.Diagnostics;
using System.IO.Compression;
using Grasshopper.Kernel.Components;
using Rhino.DocObjects;

namespace BellaNex.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Runs once per closed type before first use, so every component instance shares the same
        /// logger, benchmark and starting path type.
        /// </summary>
        static Melvofen_ComponentTemplate()
        {
            #region Initialize Logger;
            log = new BellaNex.Utilities.Logger(false, false);
            bm = new BellaNex.Utilities.Benchmark();
            placeholder = "";
            #endregion
            _melvofenPathType = MelvofenComponentPathTypes.Placeholder;
        }


        #region System Levels
        private void DeveloperDocumentation()
        {
            try
            {
                string filePath = "";
                // UseShellExecute hands the target to the operating system's shell, so documents
                // and URLs open in their associated program and not only executables.
                Process.Start(new ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = true
                });
                // Minimising runs only if starting the process did not throw; any exception skips
                // it and is swallowed, leaving the form as it was.
                if (DevDocsForm != null)
                {
                    DevDocsForm.Minimize();
                };
            }
            catch (Exception ex)
            {
            };
        }

        private void CodeBase()
        {
            try
            {
                string filePath = "";
                Process.Start(new ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = true
                });
                if (DevDocsForm != null)
                {
                    DevDocsForm.Minimize();
                };
            }
            catch (Exception ex)
            {
            };
        }

        private void ArchivedVersions()
        {
            try
            {
                string filePath = "";
                Process.Start(new ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = true
                });
                if (DevDocsForm != null)
                {
                    DevDocsForm.Minimize();
                };
            }
            catch (Exception ex)
            {
            };
        }
        #endregion

        #region GUI
        #region Category SubCategory GenericVariables
        private void ToggleSubVariables1() => ToggleVisibility("");
        private void ToggleSubVariables2() => ToggleVisibility("");
        private void ToggleSubVariables3() => ToggleVisibility("");
        private void ToggleSubVariables4() => ToggleVisibility("");
        private void ToggleSubVariables5() => ToggleVisibility("");
        private void ToggleSubVariables6() => ToggleVisibility("");
        private void ToggleSubVariables7() => ToggleVisibility("");

        /// <summary>
        /// For layouts with IDs A, B and C and idToShow B, only B ends visible. If no ID matches,
        /// all are hidden. If several layouts share the ID, all of them are shown.
        /// </summary>
        private void ToggleVisibility(string idToShow)
        {
            foreach (var tableLayout in PropertyUISubVariables)
            {
                if (tableLayout.ID == idToShow)
                {
                    tableLayout.Visible = true;
                }
                else
                {
                    tableLayout.Visible = false;
                }
            }

            // Every button is deselected and redrawn, including the one that triggered the toggle,
            // so no button stays highlighted after the switch.
            foreach (var button in PropertyUIGenericButtons)
            {
                button._Selected = false;
                button.Invalidate();
            }
        }
        #endregion Category SubordinateVariables

        #region DevDocs Utils
        private void Open_UserDocs(object sender, EventArgs e) => UserDocumentation();
        private void Open_UserDocs_Header(object sender, EventArgs e) => UserDocumentation();
        private void Open_Tutorials(object sender, EventArgs e) => Tutorials();
        private void Open_Support(object sender, EventArgs e) => Support();
        private void Open_DevDocs(object sender, EventArgs e) => DeveloperDocumentation();
        private void Open_DevDocs_CodeBase(object sender, EventArgs e) => CodeBase();
        private void Open_DevDocs_ArchivedVersions(object sender, EventArgs e) => ArchivedVersions();
        #endregion DevDocs
        #endregion  GUI

        #region GH Document
        #region Object Handlers
        /// <summary>
        /// Sets computeOnce before expiring, so the flag is already true when the expired component
        /// next solves.
        /// </summary>
        private void GH_CanvasEventArgs(GH_Document sender)
        {
            computeOnce = true;

            ExpireSolution(false);
        }

        /// <summary>
        /// Expires first and clears computeOnce afterwards; passing false to ExpireSolution marks
        /// the component stale without asking Grasshopper to start another solution.
        /// </summary>
        private void SolutionStartEventArgs(GH_Document sender)
        {
            ExpireSolution(false);

            computeOnce = false;
        }

        /// <summary>
        /// Increments computeIteration once per finished document solution, then sets previewOnce
        /// and expires the component without scheduling a recompute.
        /// </summary>
        private void SolutionEndEventArgs(GH_Document sender)
        {
            computeIteration++;

            previewOnce = true;

            ExpireSolution(false);
        }
        #endregion Object Handlers

        #endregion 
    }
}
