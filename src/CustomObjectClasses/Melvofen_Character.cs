using BellaNex.DefaultParameters;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// Custom Character Class
    /// </summary>
    public class Melvofen_Character
    {
        /// <summary>
        /// Character ID
        /// </summary>
        [ObserverBaseProperty]
        internal string _Name = "";

        /// <summary>
        /// Character Geometry
        /// </summary>
        [ObserverBaseProperty]
        internal List<GeometryBase> _Geometry;

        /// <summary>
        /// Character Plane
        /// </summary>
        [ObserverBaseProperty]
        internal Plane _Plane;

        /// <summary>
        /// Is this element disabled?
        /// </summary>
        internal Boolean _IsDisabled;

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public Melvofen_Character()
        {
            _Name = "";
            _Geometry = new List<GeometryBase>();
            _Plane = Plane.WorldXY;
            _IsDisabled = false;
        }

        /// <summary>
        /// Full Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="geometry"></param>
        /// <param name="plane"></param>
        public Melvofen_Character(string name, List<GeometryBase> geometry, Plane plane)
        {
            _Name = DefaultSimulationData.DefaultCharacterName;
            _Geometry = new List<GeometryBase>();
            _Plane = Plane.WorldXY;
            _IsDisabled = false;
            this._Name = name;
            this._Geometry = geometry;
            this._Plane = plane;
        }

        /// <summary>
        /// Generate a duplicate from this Melvofen Character Instance
        /// </summary>
        /// <returns></returns>
        public Melvofen_Character DuplicateCharacter()
        {

            if (_IsDisabled == true) { return new Melvofen_Character(); }
            Melvofen_Character pedestrian = new Melvofen_Character()
            {
                _IsDisabled = this._IsDisabled,
                _Name = this._Name,
                _Geometry = new List<GeometryBase>(),
                _Plane = this._Plane
            };


            foreach (GeometryBase point in this._Geometry)
            {
                if (point == null) { continue; }
                var duplicate = point.Duplicate();

                if (duplicate != null) { pedestrian._Geometry.Add(duplicate); }

            }
            return pedestrian;
        }

        /// <summary>
        /// ToString() Method.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return $"";
        }
    }
}
