/*
 * Grid cell holding a location and a list of physics agent instances, with a helper that picks a
 * color by binning an integer between min and max.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using BellaNex;
using Rhino.Geometry;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace BellaNex.CustomObjectClasses
{
    public class GridCellClass
    {
        [FieldOfStudies.Physics]
        internal Point3d _Location = new Point3d();
        [FieldOfStudies.Physics]
        internal List<Melvofen_Physics_AgentInstance> _Agents = new List<Melvofen_Physics_AgentInstance>();

        public GridCellClass()
        {
        }
        public GridCellClass(Point3d gridLocation)
        {
            _Location = gridLocation;
        }

        internal void DrawColorByFCIList(int x, List<Color> colorList, int min, int max)
        {
            Color pointColor = this.GetColorByValue(x, min, max, colorList);
        }

        /// <summary>
        /// Splits min..max into colorList.Count equal bins. For example, min 0, max 10 and five
        /// colors give a bin width of 2, so 7 maps to index 3 and 10 clamps to index 4. Equal
        /// bounds return the last color.
        /// </summary>
        private Color GetColorByValue(int value, int min, int max, List<Color> colorList)
        {
            int numberOfColors = colorList.Count;
            if (max == min) return colorList[numberOfColors - 1];
            double range = (max - min) / (double) numberOfColors;
            int index = (int) Math.Min((value - min) / range, numberOfColors - 1);

            Color pointColor = colorList[index];
            return pointColor;
        }

        public override string ToString()
        {
            return "";
        }
    }
}
