/*
 * Builds one Melvofen_Character from a name, a list of collision geometry and a plane inside
 * Grasshopper. The constructor turns off the static logger's timing and message output and binds
 * it to this instance. Before each solve the component shows its version and caches the unit
 * system. SolveInstance then reads the inputs, checks them in order and stops at the first
 * failure, and only a fully valid set reaches the output. The parameter indices stored during
 * registration are the link between registering parameters and reading or writing data.
 */
using BellaNex.Properties;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.CustomObjectClasses;

namespace BellaNex.Templates
{
    public class ConstructCharacter : Melvofen_ComponentTemplate
    {
        #region Fields
        /// <summary>
        /// Each index is the value returned by the matching Add call in registration. SolveInstance
        /// passes it to DA so that reads and writes hit the right parameter.
        /// </summary>
        private int nameParam;
        private int geometryParam;
        private int positionParam;
        private int outputParam;
        #endregion Fields

        #region Constructors
        public ConstructCharacter() : base("Character",
            "Character",
            "Creates character with defined position and collision geometry",
            "BellaNex",
            "Agent")
        {
            // Logger is reached through the type, so these settings are shared by every instance.
            // The last constructed component becomes the logger's component.
            Melvofen_ComponentTemplate.Logger.logTimings = false;
            Melvofen_ComponentTemplate.Logger.logMessages = false;
            Melvofen_ComponentTemplate.Logger._Component = this;
        }
        #endregion Constructors

        #region Methods
        #region Register Params
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            // With an empty default, an unwired name still reads as "" and is then rejected by the
            // length check in SolveInstance rather than by GetData.
            nameParam = pManager.AddTextParameter("Name", "Name", "Define Character Name", GH_ParamAccess.item, "");

            // This parameter has no default, so an empty list makes GetDataList fail and the solve
            // ends without a message.
            geometryParam = pManager.AddGeometryParameter("Collision Geometry", "Collision Geometry", "Set collision Geometry", GH_ParamAccess.list);

            positionParam = pManager.AddPlaneParameter("Position", "Position", "Set position for Character with planes", GH_ParamAccess.item, Plane.WorldXY);

            // This covers every input registered above, so any parameter added later also gets
            // faint wires.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            outputParam = pManager.AddGenericParameter("Character", "Character", "resulting character", GH_ParamAccess.item);
        }
        #endregion Register Params

        protected override void BeforeSolveInstance()
        {
            Melvofen_ComponentTemplate.Logger.Log("Preparing solution", "BeforeSolveInstance");
            Message = GetVersion();
            unitSystem = GetUnits();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string characterName = "";
            List<GeometryBase> collisionGeometry = new List<GeometryBase>();
            Plane characterPosition = Plane.WorldXY;

            Melvofen_ComponentTemplate.Logger.Log("Solving started", "SolveInstance");
            Melvofen_ComponentTemplate.Logger.Log("Reading inputs", "SolveInstance");

            // A failed read returns before any runtime message is added and leaves the output
            // unset.
            if (!DA.GetData(nameParam, ref characterName)) return;
            if (!DA.GetDataList(geometryParam, collisionGeometry)) return;
            if (!DA.GetData(positionParam, ref characterPosition)) return;

            Melvofen_ComponentTemplate.Logger.Log("Checking inputs", "SolveInstance");

            if (characterName.Length <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Character name was not well defined!");
                return;
            }

            if (collisionGeometry.Count <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one valid collision Geometry Parameter is required!");
                return;
            }

            // A plane whose vectors are not usable fails here even though GetData succeeded.
            if (!characterPosition.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Position Parameter is required!");
                return;
            }

            // Every item must pass: a single null or invalid geometry, for example one bad item
            // out of three, rejects the whole list.
            foreach (var geo in collisionGeometry)
            {
                if (geo is null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Geometry is invalid.");
                    return;
                }


                if (!geo.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Geometry is invalid.");
                    return;
                }
            }

            Melvofen_ComponentTemplate.Logger.Log("Constructing character", "SolveInstance");

            //Construct Character outgoing agent!
            var DA_Character = new Melvofen_Character(characterName, collisionGeometry, characterPosition);
            // The new character is written through the index stored at output registration.
            DA.SetData(outputParam, DA_Character);

            Melvofen_ComponentTemplate.Logger.Log("Character constructed", "SolveInstance");
            Melvofen_ComponentTemplate.Logger.Log("Solving finished", "SolveInstance");
        }

        public override IEnumerable<string> Keywords => new string[]
        {
            "Character",
            "Create"
        };

        protected override void AfterSolveInstance()
        {
            Melvofen_ComponentTemplate.Logger.Log("Solution finished", "AfterSolveInstance");
            // Logging runs first, then the base handling finishes the solution.
            base.AfterSolveInstance();
        }

        #endregion Methods

        #region Properties
        protected override System.Drawing.Bitmap Icon => Resources.s;

        /// <summary>
        /// Grasshopper identifies saved components by this value, so it must stay constant.
        /// </summary>
        public override Guid ComponentGuid => new Guid("8E172D57-0322-4391-8361-629469D511D3");

        public override GH_Exposure Exposure => GH_Exposure.primary;

        #endregion Properties
    }
}
