/*
 * Builds a fresh defaults object for a chosen output kind and component family, and lists that
 * object's instance field names and types. GetProperties compares outputName exactly against five
 * kinds and searches componentName for three family markers. It constructs the matching defaults
 * class and passes its runtime type to GetFields, which reads the fields by reflection. The caller
 * gets the list back together with the type and instance through out parameters, or gets null with
 * an error message. DeepCopy duplicates such a list into new tuples.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BellaNex.DefaultParameters;

#endregion

namespace BellaNex.CustomObjectClasses
{
    public class ConstructorClass
    {
        /// <summary>
        /// Reflects over the given type and returns a name/type pair for each instance field,
        /// public or non-public. Static fields are excluded by the binding flags, and private
        /// fields declared on base classes are not returned by this lookup.
        /// </summary>
        public static List<Tuple<string, Type>> GetFields<T>(Type type)
        {
            var retList = new List<Tuple<string, Type>>();
            var fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // Literal fields are const values, which are removed so that only real per-instance
            // storage is listed.
            var filteredListe = fields.Where(fieldInfo => fieldInfo.IsLiteral == false);

            foreach (var field in filteredListe)
            {
                var tuple = new Tuple<string, Type>(field.Name, field.FieldType);
                retList.Add(tuple);
            }

            return retList;
        }

        /// <summary>
        /// Selects a defaults class in two steps: first by outputName, then by componentName.
        /// Within each kind, the family checks run in the order Physics, CA, Network, so a name
        /// such as "PhysicsNetwork" resolves to Physics. The matches are case-sensitive substring
        /// tests, so any name containing "CA" counts as CA. componentName must not be null when
        /// outputName matches a kind, because Contains is called on it.
        /// </summary>
        public static List<Tuple<string, Type>> GetProperties(string outputName, string componentName, string units,
            out Type classType, out object classInstance, out string errorMessage)
        {
            // The out parameters are set up front so that every return path has them assigned. On
            // failure, classType and classInstance stay null and only errorMessage changes.
            errorMessage = "";
            classInstance = null;
            classType = null;
            var retList = new List<Tuple<string, Type>>();

            if (outputName == "Attributes")
            {
                if (componentName.Contains("Physics"))
                {
                    // Attributes defaults are built without units, so the units argument has no
                    // effect for this kind.
                    var attributesDefaults = new Melvofen_Physics_AttributesDefaults();
                    // The runtime type of the new instance is what GetFields inspects. The same
                    // type is handed back through classType so the caller can set these fields on
                    // classInstance.
                    retList = GetFields<Melvofen_Physics_AttributesDefaults>(attributesDefaults.GetType());
                    classType = attributesDefaults.GetType();
                    classInstance = attributesDefaults;
                }
                else if (componentName.Contains("CA"))
                {
                    var attributesDefaults = new Melvofen_CA_AttributesDefaults();
                    retList = GetFields<Melvofen_CA_AttributesDefaults>(attributesDefaults.GetType());
                    classType = attributesDefaults.GetType();
                    classInstance = attributesDefaults;
                }
                else if (componentName.Contains("Network"))
                {
                    var attributesDefaults = new Melvofen_Network_AttributesDefaults();
                    retList = GetFields<Melvofen_Network_AttributesDefaults>(attributesDefaults.GetType());
                    classType = attributesDefaults.GetType();
                    classInstance = attributesDefaults;
                }
                else
                {
                    // Failure returns null rather than an empty list, so callers must check for
                    // null before using the result. On success, errorMessage stays as the empty
                    // string.
                    errorMessage = "Failed to assign attribues fields.";
                    return null;
                }
            }
            else if (outputName == "Behavior")
            {
                if (componentName.Contains("Physics"))
                {
                    // Behavior, Simulation, Sociability and most Milieu defaults take the units
                    // string in their constructors, so the values in the returned instance can
                    // depend on it.
                    var behaviorDefaults = new Melvofen_Physics_BehaviorDefaults(units);
                    retList = GetFields<Melvofen_Physics_BehaviorDefaults>(behaviorDefaults.GetType());
                    classType = behaviorDefaults.GetType();
                    classInstance = behaviorDefaults;
                }
                else if (componentName.Contains("CA"))
                {
                    var behaviorDefaults = new Melvofen_CA_BehaviorDefaults(units);
                    retList = GetFields<Melvofen_CA_BehaviorDefaults>(behaviorDefaults.GetType());
                    classType = behaviorDefaults.GetType();
                    classInstance = behaviorDefaults;
                }
                else if (componentName.Contains("Network"))
                {
                    var behaviorDefaults = new Melvofen_Network_BehaviorDefaults(units);
                    retList = GetFields<Melvofen_Network_BehaviorDefaults>(behaviorDefaults.GetType());
                    classType = behaviorDefaults.GetType();
                    classInstance = behaviorDefaults;
                }
                else
                {
                    errorMessage = "Failed to assign behavior fields.";
                    return null;
                }
            }
            else if (outputName == "Milieu")
            {
                if (componentName.Contains("Physics"))
                {
                    var milieuDefaults = new Melvofen_Physics_MilieuDefaults(units);
                    retList = GetFields<Melvofen_Physics_MilieuDefaults>(milieuDefaults.GetType());
                    classType = milieuDefaults.GetType();
                    classInstance = milieuDefaults;
                }
                else if (componentName.Contains("CA"))
                {
                    var milieuDefaults = new Melvofen_CA_MilieuDefaults(units);
                    retList = GetFields<Melvofen_CA_MilieuDefaults>(milieuDefaults.GetType());
                    classType = milieuDefaults.GetType();
                    classInstance = milieuDefaults;
                }
                else if (componentName.Contains("Network"))
                {
                    // Unlike the Physics and CA milieu classes, the Network milieu defaults are
                    // constructed without units.
                    var milieuDefaults = new Melvofen_Network_MilieuDefaults();
                    retList = GetFields<Melvofen_Network_MilieuDefaults>(milieuDefaults.GetType());
                    classType = milieuDefaults.GetType();
                    classInstance = milieuDefaults;
                }
                else
                {
                    errorMessage = "Failed to assign milieu fields.";
                    return null;
                }
            }
            else if (outputName == "Simulation")
            {
                if (componentName.Contains("Physics"))
                {
                    var simulationDefaults = new Melvofen_Physics_SimulationDefaults(units);
                    retList = GetFields<Melvofen_Physics_SimulationDefaults>(simulationDefaults.GetType());
                    classType = simulationDefaults.GetType();
                    classInstance = simulationDefaults;
                }
                else if (componentName.Contains("CA"))
                {
                    var simulationDefaults = new Melvofen_CA_SimulationDefaults(units);
                    retList = GetFields<Melvofen_CA_SimulationDefaults>(simulationDefaults.GetType());
                    classType = simulationDefaults.GetType();
                    classInstance = simulationDefaults;
                }
                else if (componentName.Contains("Network"))
                {
                    var simulationDefaults = new Melvofen_Network_SimulationDefaults(units);
                    retList = GetFields<Melvofen_Network_SimulationDefaults>(simulationDefaults.GetType());
                    classType = simulationDefaults.GetType();
                    classInstance = simulationDefaults;
                }
                else
                {
                    errorMessage = "Failed to assign simulation fields.";
                    return null;
                }
            }
            else if (outputName == "Sociability")
            {
                if (componentName.Contains("Physics"))
                {
                    var sociabilityDefaults = new Melvofen_Physics_SociabilityDefaults(units);
                    retList = GetFields<Melvofen_Physics_SociabilityDefaults>(sociabilityDefaults.GetType());
                    classType = sociabilityDefaults.GetType();
                    classInstance = sociabilityDefaults;
                }
                else if (componentName.Contains("CA"))
                {
                    var sociabilityDefaults = new Melvofen_CA_SociabilityDefaults(units);
                    retList = GetFields<Melvofen_CA_SociabilityDefaults>(sociabilityDefaults.GetType());
                    classType = sociabilityDefaults.GetType();
                    classInstance = sociabilityDefaults;
                }
                else if (componentName.Contains("Network"))
                {
                    var sociabilityDefaults = new Melvofen_Network_SociabilityDefaults(units);
                    retList = GetFields<Melvofen_Network_SociabilityDefaults>(sociabilityDefaults.GetType());
                    classType = sociabilityDefaults.GetType();
                    classInstance = sociabilityDefaults;
                }
                else
                {
                    errorMessage = "Failed to assign sociability fields.";
                    return null;
                }
            }
            else
            {
                // Reached when outputName matches none of the five kinds exactly, including case
                // differences such as "attributes".
                errorMessage = "Failed to assign fields.";
                return null;
            }

            // retList now holds the fields of whichever defaults class was built in the branch
            // that matched.
            return retList;
        }

        /// <summary>
        /// Produces a new list holding new Tuple objects with the same name strings and Type
        /// references. Adding to or removing from the copy leaves the original list unchanged. An
        /// empty input gives an empty list, and a null input fails in the foreach.
        /// </summary>
        public static List<Tuple<string, Type>> DeepCopy(List<Tuple<string, Type>> initList)
        {
            var copiedList = new List<Tuple<string, Type>>();
            foreach (var item in initList)
            {
                copiedList.Add(new Tuple<string, Type>(item.Item1, item.Item2));
            }

            return copiedList;
        }

        /// <summary>
        /// Returns an empty string in place of the default type-name text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
