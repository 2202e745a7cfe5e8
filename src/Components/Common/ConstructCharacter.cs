/*
 * Grasshopper component that reads a name, a plane and a list of geometry. It ends the solve with
 * an error message when the name fails the text check, the list has no items, the plane is invalid
 * or any geometry item is null. Otherwise it wraps all three in a Melvofen_Character on its single
 * output. The parameter indices captured at registration are reused in SolveInstance, so
 * registration must run before any solve. MessageLog records each phase of the solve.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Domain.Common;
using BellaNex.Properties;

namespace BellaNex.Components.Common
{
    /// <summary>
    /// Component that assembles character components into complete Melvofen_Character objects.
    /// </summary>
    public class ConstructCharacter : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Indices returned by the parameter managers; SolveInstance reads and writes by these, so
        /// they stay correct only while parameter order is unchanged.
        /// </summary>
        private int _nameParam;
        private int _plane2DParam;
        private int _componentsParam;
        private int _characterOut;

        public ConstructCharacter()
            : base("Construct Character", "Construct Character", "Assemble character components into a complete Melvofen_Character object", "Melvofen", "03_Common")
        {
            InitializeComponentState(false, false);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Name and plane get defaults, so GetData can succeed for them without a wire, while
            // the components list has no default.
            _nameParam = pManager.AddTextParameter("Name Input", "Name Input", "Character name or identifier", GH_ParamAccess.item, "");
            _plane2DParam = pManager.AddPlaneParameter("Plane Input", "Plane Input", "2D plane representation in world space", GH_ParamAccess.item, Plane.WorldXY);
            _componentsParam = pManager.AddGeometryParameter("Components Input", "Components Input", "Character component geometry from Add components to character", GH_ParamAccess.list);
            
            // Applies faint wire display to every input registered above, whatever their count.
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            _characterOut = pManager.AddGenericParameter("Character Output", "Character Output", "Assembled Melvofen_Character object", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            PrepareBeforeSolveInstance(false);
            MessageLog.Log("Preparing solve", "BeforeSolveInstance");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            var components = new List<GeometryBase>();
            Plane plane2D = Plane.WorldXY;

            MessageLog.Log("Solving Construct Character", "SolveInstance");
            MessageLog.Log("Reading inputs", "SolveInstance");

            // Each failed read returns at once without any message or output, and the inputs are
            // read in the order name, components, plane.
            if (DA.GetData(_nameParam, ref name) == false) return;
            if (DA.GetDataList(_componentsParam, components) == false) return;
            if (DA.GetData(_plane2DParam, ref plane2D) == false) return;

            MessageLog.Log("Inputs read", "SolveInstance");

            // Checks run in sequence and return on the first failure, so at most one error message
            // is added per solve.
            if (!ValueChecks.HasText(name))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Character name cannot be empty");
                return;
            }

            if (!ValueChecks.HasItems(components))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one component is required");
                return;
            }

            if (!ValueChecks.IsValidPlane(plane2D))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plane is not valid");
                return;
            }

            // A single null item rejects the whole list, so no character is built from the
            // remaining items.
            foreach (var comp in components)
            {
                if (!ValueChecks.IsNotNull(comp))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Component geometry contains null components");
                    return;
                }
            }

            MessageLog.Log("Inputs validated", "SolveInstance");
            MessageLog.Log("Creating character", "SolveInstance");

            // Receives the list that GetDataList filled during this solve, with the name and plane
            // that passed validation.
            var character = new Melvofen_Character(name, components, plane2D);

            MessageLog.Log("Character created", "SolveInstance");

            DA.SetData(_characterOut, character);
        }

        protected override void AfterSolveInstance()
        {
            MessageLog.Log("Solve finished", "AfterSolveInstance");
            // Calls the base implementation after logging, so the template's post-solve handling
            // still runs.
            base.AfterSolveInstance();
        }

        public override IEnumerable<string> Keywords => new[] { "character", "assembly" };

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon => Resources.ResourceImage15;

        /// <summary>
        /// Grasshopper identifies the component by this fixed GUID in saved definitions, so
        /// changing it would break files that already use the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("e5f6a7b8-c9d0-1e2f-3a4b-5c6d7e8f9a0b");
    }
}
