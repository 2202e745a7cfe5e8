using System;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Eto.Forms;
using System.Text.Json;
using System.Collections.Generic;

namespace BellaNex.Domain.Common
{
    public class Melvofen_ExternalData
    {
        [FieldKey(PersistMode2.Default2)]
        internal string _Name = "";

        [FieldKey(PersistMode2.Default2)]
        internal List<Point3d> _Points = new List<Point3d>();

        [FieldKey(PersistMode2.Default2)]
        internal List<double> _Values = new List<double>();

        [FieldKey(PersistMode2.Default2)]
        internal Interval _ValueDomain = new Interval(0.0, 1.0);

        [FieldKey(PersistMode2.Default2)]
        internal double _Influence = 1.0;

        public Melvofen_ExternalData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Melvofen_ExternalData"/> class.
        /// This version performs validation checks for `valueDomain` 
        /// before assigning it.
        /// </summary>
        /// <param name="name">The name of the external data.</param>
        /// <param name="points">A list of points.</param>
        /// <param name="values">A list of values.</param>
        /// <param name="valueDomain">The value domain as an <see cref="Interval"/>.</param>
        /// <param name="influence">The influence value.</param>
        public Melvofen_ExternalData(
            string name,
            List<Point3d> points,
            List<double> values,
            Interval valueDomain,
            double influence)
            : this(name, points, values, valueDomain, influence, true)
        {
        }

        /// <summary>
        /// Private constructor with an additional parameter to bypass checks if necessary.
        /// This can be used internally if you already know the values are valid.
        /// </summary>
        private Melvofen_ExternalData(
            string name,
            List<Point3d> points,
            List<double> values,
            Interval valueDomain,
            double influence,
            bool doChecks)
        {
            // Assign name
            _Name = name;

            // Ensure points is not null
            if (points is null)
            {
                points = new List<Point3d>();
            }
            _Points = points;

            // Assign values (optionally normalize)
            if (doChecks)
            {
                _Values = Normalize(values, valueDomain);
            }
            else
            {
                // Skip normalization
                _Values = ClampToZero(values);
            }

            // If checks are enabled, verify valueDomain
            // before assignment.
            if (doChecks)
            {
                if (!valueDomain.IsValid || !ValueChecks.IsFinite(valueDomain.T0) || !ValueChecks.IsFinite(valueDomain.T1) || valueDomain.T0 == valueDomain.T1)
                {
                    throw new ArgumentException("valueDomain cannot be NaN for doChecks.");
                }
                _ValueDomain = valueDomain;
            }
            else
            {
                _ValueDomain = valueDomain; // No need to check, just assign
            }

            // Assign influence
            _Influence = influence;
        }

        internal Melvofen_ExternalData Duplicate()
        {
            return new Melvofen_ExternalData(_Name, new List<Point3d>(_Points), new List<double>(_Values), _ValueDomain, _Influence, false);
        }

        // Helper functions

        private static List<double> Normalize(List<double> list, Interval bounds)
        {
            var normalized = new List<double>();
            if (list == null) return normalized;
            foreach (var item in list)
            {
                normalized.Add(GeometryHelpers.NormalizeClamped(item, bounds.T0, bounds.T1));
            }
            return normalized;
        }

        private static List<double> ClampToZero(List<double> list)
        {
            var clampedList = new List<double>();

            if (list == null)
                return clampedList;

            foreach (var item in list)
            {
                double clampedValue = ClampToZero(item);
                clampedList.Add(clampedValue);
            }

            return clampedList;
        }

        private static double ClampToZero(double value)
        {
            var clampedValue = value < 0.0 ? 0.0 : value > 1.0 ? 1.0 : value;
            return clampedValue;
        }
        
        public override string ToString()
        {
            return $"Name: {_Name}";
        }
    }
}
