/*
 * Represents a named character made of Rhino geometry placed on a plane, with IsEnabled set only
 * when it is built from supplied data. The data constructor keeps the caller's geometry list
 * itself. DuplicateCharacter builds a separate character and duplicates each geometry item into a
 * new list.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Character
    {
        [CategoryTagAttribute(PersistMode.Always)]
        internal string _Name;

        [CategoryTagAttribute(PersistMode.Always)]
        internal List<GeometryBase> _Geometry;

        [CategoryTagAttribute(PersistMode.Always)]
        internal Plane _Plane;

        /// <summary>
        /// Unlike the three fields above, this flag has no CategoryTagAttribute.
        /// </summary>
        internal bool IsEnabled;

        public Melvofen_Character()
        {
            _Name = string.Empty;
            _Geometry = new();
            _Plane = Plane.WorldXY;
            IsEnabled = false;
        }

        public Melvofen_Character(string name, List<GeometryBase> geometry, Plane plane)
        {
            _Name = string.Empty;
            _Geometry = new();
            _Plane = Plane.WorldXY;
            IsEnabled = false;
            _Name = name;
            _Geometry = geometry;
            _Plane = plane;
            IsEnabled = true;
        }

        public Melvofen_Character DuplicateCharacter()
        {
            // A disabled character is not copied; the caller gets a new empty, disabled character
            // instead.
            if (IsEnabled == false) return new Melvofen_Character();
            
            Melvofen_Character duplicate = new Melvofen_Character();
            duplicate.IsEnabled = true;
            duplicate._Name = _Name;
            duplicate._Geometry = new();
            // Plane is a value type, so this assignment copies it.
            duplicate._Plane = _Plane;
            foreach (var item in _Geometry)
            {
                // Null entries and failed duplicates are skipped, so the copy may hold fewer
                // geometry items than the original.
                if (item == null) continue;
                GeometryBase itemDup = item.Duplicate();
                if (itemDup != null)
                {
                    duplicate._Geometry.Add(itemDup);
                }
            }

            return duplicate;
        }

        public override string ToString() => base.ToString();
    }
}
