/*
 * Builds a defaults object for a simulation component and lists the fields it persists.
 * GetProperties picks one defaults class from two strings: the output name, which is empty for
 * attributes or "Milieus", "Simulations" or "Sociabilities", and a component name searched for
 * "Physics", "CA" or "Network". It creates an instance of that class and hands it back with its
 * runtime type and the name and type pairs that GetFields reads from it by reflection. A caller
 * gets either that list with an empty error message, or null with a message and both out objects
 * null. DeepCopy copies such a list into a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BellaNex.Archive.v1._1._0.DefaultParameters;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    /// <summary>
    /// Holds no state, and each helper except ToString is static, so callers never need an
    /// instance.
    /// </summary>
    public class ConstructorClass
    {
        /// <summary>
        /// Returns one name and type pair per instance field of the given type that carries a
        /// default persistence tag; the generic argument is not read, and only the Type parameter
        /// decides what is reflected.
        /// </summary>
        public static List<Tuple<string, Type>> GetFields<T>(Type type)
        {
            Tuple<string, Type> dumTuple;
            List<Tuple<string, Type>> myFields = new List<Tuple<string, Type>>();
            // Private fields are included so tagged non-public state is found, while static fields
            // are left out; reflection does not return private fields declared on base classes, so
            // tagged private fields inherited from a base type will not appear.
            FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            // Only fields for which CategoryTagAttribute.HasTag answers true for
            // PersistMode.Default reach the list; a type with no such fields yields an empty list,
            // not null.
            foreach (var field in fieldInfos.Where(f => CategoryTagAttribute.HasTag(f, PersistMode.Default)))
            {
                dumTuple = new Tuple<string, Type>(field.Name, field.FieldType);
                myFields.Add(dumTuple);
            }
            return myFields;
        }

        /// <summary>
        /// Routes on outputName first and componentName second, and reports failure through a null
        /// return plus errorMessage instead of throwing.
        /// </summary>
        public static List<Tuple<string, Type>> GetProperties(
            string outputName,
            string componentName,
            string units,
            out Type classType,
            out object classInstance,
            out string errorMessage
        )
        {
            List<Tuple<string, Type>> attributes;

            string dummy = outputName;
            // All out parameters are assigned before any branch, so each early return of null
            // leaves errorMessage set and classType and classInstance null.
            errorMessage = "";
            classType = null;
            classInstance = null;
            attributes = new List<Tuple<string, Type>>();


            // An empty output name selects the attribute defaults, which are built without the
            // units argument.
            if (dummy == "") {
                // The component checks run in a fixed order with case-sensitive substring tests,
                // so the first match wins: for "NetworkCAModel" the "CA" test succeeds before
                // "Network" is tried, and the CA defaults are used.
                if (componentName != null && componentName.Contains("Physics")) {
                    Melvofen_Physics_AttributesDefaults att = new Melvofen_Physics_AttributesDefaults();
                    attributes = GetFields<Melvofen_Physics_AttributesDefaults>(att.GetType());
                    classType = att.GetType();
                    classInstance = att;
                }
                else if (componentName != null && componentName.Contains("CA")) {
                    Melvofen_CA_AttributesDefaults att = new Melvofen_CA_AttributesDefaults();
                    attributes = GetFields<Melvofen_CA_AttributesDefaults>(att.GetType());
                    classType = att.GetType();
                    classInstance = att;
                }

                else if (componentName != null && componentName.Contains("Network")) {
                    Melvofen_Network_AttributesDefaults att = new Melvofen_Network_AttributesDefaults();
                    attributes = GetFields<Melvofen_Network_AttributesDefaults>(att.GetType());
                    classType = att.GetType();
                    classInstance = att;
                }

                else {
                    // Reached when componentName is null or contains none of the three markers.
                    errorMessage = "Error: No Physics, CA, or Network in the Type for Attributes.";
                    return null;
                }
            }
            else if (dummy == "") {
                if (componentName != null && componentName.Contains("Physics")) {
                    var beh = new Melvofen_Physics_BehaviorDefaults(units);
                    attributes = GetFields<Melvofen_Physics_BehaviorDefaults>(beh.GetType());
                    classType = beh.GetType();
                    classInstance = beh;
                }
                else if (componentName != null && componentName.Contains("CA")) {
                    var beh = new Melvofen_CA_BehaviorDefaults(units);
                    attributes = GetFields<Melvofen_CA_BehaviorDefaults>(beh.GetType());
                    classType = beh.GetType();
                    classInstance = beh;
                }
                else if (componentName != null && componentName.Contains("Network")) {
                    var beh = new Melvofen_Network_BehaviorDefaults(units);
                    attributes = GetFields<Melvofen_Network_BehaviorDefaults>(beh.GetType());
                    classType = beh.GetType();
                    classInstance = beh;
                }
                else {
                    errorMessage = "Error: No Physics, CA, or Network in the Type for Behaviors";
                    return null;
                }
            }
            else if (outputName == "Milieus") {
                if (componentName != null && componentName.Contains("Physics")) {
                    var mil = new Melvofen_Physics_MilieuDefaults(units);
                    attributes = GetFields<Melvofen_Physics_MilieuDefaults>(mil.GetType());
                    classType = mil.GetType();
                    classInstance = mil;
                }
                else if (componentName != null && componentName.Contains("CA")) {
                    var mil = new Melvofen_CA_MilieuDefaults(units);
                    attributes = GetFields<Melvofen_CA_MilieuDefaults>(mil.GetType());
                    classType = mil.GetType();
                    classInstance = mil;
                }
                else if (componentName != null && componentName.Contains("Network")) {
                    // The network milieu defaults take no units, unlike the other milieu classes.
                    var mil = new Melvofen_Network_MilieuDefaults();
                    attributes = GetFields<Melvofen_Network_MilieuDefaults>(mil.GetType());
                    classType = mil.GetType();
                    classInstance = mil;
                }
                else {
                    errorMessage = "Error: No Physics, CA, or Network in the Type for Milieux";
                    return null;
                }
            }
            else if (outputName == "Simulations") {
                if (componentName != null && componentName.Contains("Physics"))
                {
                    var ms = new Melvofen_Physics_SimulationDefaults(units);
                    attributes = GetFields<Melvofen_Physics_SimulationDefaults>(ms.GetType());
                    classType = ms.GetType();
                    classInstance = ms;
                }
                else if (componentName != null && componentName.Contains("CA"))
                {
                    var ms = new Melvofen_CA_SimulationDefaults(units);
                    attributes = GetFields<Melvofen_CA_SimulationDefaults>(ms.GetType());
                    classType = ms.GetType();
                    classInstance = ms;
                }
                else if (componentName != null && componentName.Contains("Network"))
                {
                    var ms = new Melvofen_Network_SimulationDefaults(units);
                    attributes = GetFields<Melvofen_Network_SimulationDefaults>(ms.GetType());
                    classType = ms.GetType();
                    classInstance = ms;
                }
                else {
                    errorMessage = "Error: No Physics, CA, or Network in the Type for Simulation";
                    return null;
                }
            }
            else if (outputName == "Sociabilities") {
                if (componentName != null && componentName.Contains("Physics"))
                {
                    var so = new Melvofen_Physics_SociabilityDefaults(units);
                    attributes = GetFields<Melvofen_Physics_SociabilityDefaults>(so.GetType());
                    classType = so.GetType();
                    classInstance = so;
                }
                else if (componentName != null && componentName.Contains("CA"))
                {
                    var so = new Melvofen_CA_SociabilityDefaults(units);
                    attributes = GetFields<Melvofen_CA_SociabilityDefaults>(so.GetType());
                    classType = so.GetType();
                    classInstance = so;
                }
                else if (componentName != null && componentName.Contains("Network"))
                {
                    var so = new Melvofen_Network_SociabilityDefaults(units);
                    attributes = GetFields<Melvofen_Network_SociabilityDefaults>(so.GetType());
                    classType = so.GetType();
                    classInstance = so;
                }
                else {
                    errorMessage = "Error: No Physics, CA, or Network in the Type for Sociability";
                    return null;
                }
            }
            else {
                errorMessage = "Error: No Attribute, Behavior, Milieu, Simulation, or Sociability in the Component Name";
                return null;
            }

            // On success errorMessage stays empty and the list may still be empty if the chosen
            // class has no tagged fields.
            return attributes;
        }

        /// <summary>
        /// Builds a new list with new tuple objects, so adding to or removing from the copy never
        /// changes initList; the names and Type objects themselves are shared. An empty input gives
        /// an empty list, and a null input throws when the loop starts.
        /// </summary>
        public static List<Tuple<string, Type>> DeepCopy(List<Tuple<string, Type>> initList)
        {
            string iString;
            Type iType;

            var returnList = new List<Tuple<string, Type>>();
            foreach (var i in initList) {
                iString = i.Item1;
                iType = i.Item2;

                // Tuples are immutable, so rebuilding each one only gives the copy its own tuple
                // objects.
                returnList.Add(new Tuple<string, Type>(iString, iType));
            }

            return returnList;
        }
        #region Overrides of Object

        /// <summary>
        /// Returns a fixed label whatever the instance holds, since the class has no fields to
        /// show.
        /// </summary>
        public override string ToString()
        {
            return "Melvofen40 ConstructorClass";
        }

        #endregion
    }

}
