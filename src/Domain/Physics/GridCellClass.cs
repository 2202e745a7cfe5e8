/*
 * Holds one grid cell's point location and its agent instances, and maps an integer value onto a
 * color gradient by splitting the min-to-max range into equal bands, one per color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace BellaNex.Domain.Physics
    {
    public class GridCellClass
        {
        [FieldKey(PersistMode2.Default2)]
        internal Point3d _Location;
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Physics_AgentInstance> _Agents = new List<Melvofen_Physics_AgentInstance>();

        public GridCellClass()
            {
            }

        public GridCellClass(Point3d gridLocation)
            {
            _Location = gridLocation;
            }


        internal void UpdateColor(int _alpha, List<System.Drawing.Color> _gradient, int _minVal, int _maxVal)
            {
            System.Drawing.Color _barColor = _GetColor(_alpha, _minVal, _maxVal, _gradient);
            }


        private System.Drawing.Color _GetColor(int _alpha, int _minVal, int _maxVal, List<System.Drawing.Color> _colorGradient)
            {
            int _count = _colorGradient.Count;
            double _incrementCount = (double)(_maxVal - _minVal) / (double)_count;
            // Dividing by a double keeps the band index fractional until truncation, and Math.Min
            // puts the maximum value on the last color; for example, 0 to 100 with 5 colors gives
            // bands of 20, so 50 maps to index 2 and 100 is clamped to 4.
            int _position = (int)Math.Min((_alpha - _minVal) / _incrementCount, _count - 1);
            System.Drawing.Color _returnedColor = _colorGradient[_position];
            return _returnedColor;
            }

        public override string ToString()
            {
            // The text is a single bar whatever the cell's location or agents.
            string ff = "|";
            return ff;
            }
        }
    }
