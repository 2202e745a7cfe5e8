/*
 * Holds a named set of Rhino geometry together with a reference plane, and can make a deep copy of
 * it. The parameterised constructor fills the fields and enables the instance. The parameterless
 * one leaves it disabled, with an empty name, an empty list and the world XY plane.
 * DuplicateCharacter checks that flag to choose between copying the geometry and returning a fresh
 * default instance.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using BellaNex.Defaults.Network;

namespace BellaNex.Domain.Common
{
    public class Melvofen_Character
    {
        [FieldKey(PersistMode2.Default2)]
        internal string _Name;
        [FieldKey(PersistMode2.Default2)]
        internal List<GeometryBase> _Geometry;
        [FieldKey(PersistMode2.Default2)]
        internal Plane _Plane;

        /// <summary>
        /// Carries no FieldKey attribute, unlike the three data fields above.
        /// </summary>
        internal bool IsEnabled = false;

        public Melvofen_Character()
        {
            _Name = "";
            _Geometry = new List<GeometryBase>();
            _Plane = Plane.WorldXY;
            IsEnabled = false;
        }

        public Melvofen_Character(string name, List<GeometryBase> geometry, Plane plane)
        {
            _Name = "";
            _Geometry = new List<GeometryBase>();
            _Plane = Plane.WorldXY;
            IsEnabled = false;

            _Name = name;
            // The caller's list is stored by reference, so later changes the caller makes to that
            // list also show up here.
            _Geometry = geometry;
            _Plane = plane;
            IsEnabled = true;
        }

        public Melvofen_Character DuplicateCharacter()
        {
            if (IsEnabled == false) return new Melvofen_Character();

            var newCharacter = new Melvofen_Character
            {
                IsEnabled = true,
                _Name = _Name,
                _Geometry = new List<GeometryBase>(),
                _Plane = _Plane
            };

            foreach (GeometryBase geometry in _Geometry)
            {
                // Null entries are dropped, and so are entries whose Duplicate returns null, so
                // the copy can hold fewer items than the source.
                if (geometry is not null)
                {
                    GeometryBase duplicate = geometry.Duplicate();
                    if (duplicate is not null) newCharacter._Geometry.Add(duplicate);
                }
            }

            return newCharacter;
        }

        public override string ToString()
        {
            string result;
            result = "MelvofenCharacterType:" + _Name;
            return result;
        }
    }
}
