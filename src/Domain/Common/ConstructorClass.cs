/*
 * Maps a parameter-group name and a component name to one BellaNex defaults class, builds an
 * instance of it, and describes that class's fields as name/type tuples using reflection.
 * GetProperties picks the class from the two strings and constructs it, passing the units string
 * where the constructor takes one. It then hands the instance's type to GetFields and returns the
 * list, along with the chosen type and instance, through out parameters. GetConstructorParameters
 * gives the same tuple shape for a type's widest constructor. DeepCopy builds a separate list of
 * such tuples, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BellaNex.Defaults.CA;
using BellaNex.Defaults.Network;
using BellaNex.Defaults.Physics;

namespace BellaNex.Domain.Common
{
    /// <summary>
    /// Holds only stateless static helpers; the class has no fields, and ToString is its only
    /// instance member.
    /// </summary>
    public class ConstructorClass
    {
        /// <summary>
        /// Get all fields from a specific type T (continuum, cellular_automata, network) --> TYPE.GetType
        /// Field names and types are returned as tuples, i.e.: List<Tuple<string, type> fields = getFields<Class>
        /// </summary>
        public static List<Tuple<string, Type>> GetFields<T>(Type type)
        {
            Tuple<string, Type> tuple = null;
            List<Tuple<string, Type>> typeList = new List<Tuple<string, Type>>();
            
            // Public and non-public instance fields are both read, so private defaults appear in
            // the list; static fields are left out because BindingFlags.Static is not given.
            // Reflection does not promise declaration order, so callers should match entries by
            // name rather than by position.
            FieldInfo[] fieldInfoArray = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            // The value__ field holds the underlying value when type is an enum; dropping it
            // leaves only the declared fields. For a class with no such field, the filter removes
            // nothing.
            IEnumerable<FieldInfo>? linqFieldInfo = fieldInfoArray.Where(a => a.Name != "value__");
            IEnumerator<FieldInfo> enumFieldInfo = linqFieldInfo.GetEnumerator();
            
            // Walks the filtered sequence once and adds one tuple per field; a type with no
            // matching fields yields an empty list, never null.
            while (enumFieldInfo.MoveNext())
            {
                FieldInfo fieldInfo = enumFieldInfo.Current;
                
                tuple = new Tuple<string, Type>(fieldInfo.Name, fieldInfo.FieldType);
                typeList.Add(tuple);
            }

            return typeList;
        }

        /// <summary>
        /// Helper method to retrieves corresponding BellaNex component fields and its type
        /// </summary>
        /// <param name="outputName">Name of the parameter group</param>
        /// <param name="componentName">Argument: Whether component is "Attributes", "CA" or "Network"</param>
        /// <param name="classType">Specific BellaNex.Defaults class</param>
        /// <param name="classInstance">Instance of this defaults class</param>
        /// <param name="errorMessage">ErrorMessage if return is null</param>
        /// <param name="units">Units to be used in input params/attributes/behavior</param>
        public static List<Tuple<string, Type>>? GetProperties(string outputName, string componentName, string units, out Type classType, out object classInstance, out string errorMessage)
        {
            List<Tuple<string, Type>> typeList = new List<Tuple<string, Type>>();

            // A null componentName becomes empty so the Contains checks below can run; an empty
            // name then matches no branch and ends in the unknown-class error.
            componentName = componentName ?? "";
            // The out parameters get their empty values up front, so a success returns an empty
            // errorMessage and each error return leaves classType and classInstance null.
            errorMessage = "";
            classType = null;
            classInstance = null;
            // outputName must match exactly, with case-sensitive equality, while componentName
            // only has to contain a keyword, also case-sensitively. Within each group the keywords
            // are tried in the order Attributes, CA, Network, so a name holding several takes the
            // first hit. For example, "Network_CA" does not contain "Attributes" but does contain
            // "CA", so it gets the CA class.
            if (outputName == "Continuum_Input_Parameters")
            {
                if (componentName.Contains("Attributes"))
                {
                    // Each branch builds one instance and passes its runtime type to GetFields;
                    // the same instance goes out through classInstance so callers can read its
                    // default values from the listed fields.
                    var melvofenPhysics = new Melvofen_Physics_AttributesDefaults(units);
                    typeList = GetFields<Melvofen_Physics_AttributesDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("CA"))
                {
                    // This constructor takes no units, so the units argument has no effect for
                    // this combination.
                    var melvofenPhysics = new Melvofen_CA_AttributesDefaults();
                    typeList = GetFields<Melvofen_CA_AttributesDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("Network"))
                {
                    var melvofenPhysics = new Melvofen_Network_AttributesDefaults(units);
                    typeList = GetFields<Melvofen_Network_AttributesDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else
                {
                    // Returns null rather than an empty list so callers can tell a bad component
                    // name from a class without fields.
                    errorMessage = "Unkown input class";
                    return null;
                }
            }
            else if (outputName == "Post_Parameters")
            {
                if (componentName.Contains("Attributes"))
                {
                    var melvofenPhysics = new Melvofen_Physics_BehaviorDefaults(units);
                    typeList = GetFields<Melvofen_Physics_BehaviorDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("CA"))
                {
                    var melvofenPhysics = new Melvofen_CA_BehaviorDefaults(units);
                    typeList = GetFields<Melvofen_CA_BehaviorDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("Network"))
                {
                    var melvofenPhysics = new Melvofen_Network_BehaviorDefaults(units);
                    typeList = GetFields<Melvofen_Network_BehaviorDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else
                {
                    errorMessage = "Unkown input class";
                    return null;
                }
            }
            else if (outputName == "Milieu_Parameters")
            {
                if (componentName.Contains("Attributes"))
                {
                    var melvofenPhysics = new Melvofen_Physics_MilieuDefaults(units);
                    typeList = GetFields<Melvofen_Physics_MilieuDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("CA"))
                {
                    var melvofenPhysics = new Melvofen_CA_MilieuDefaults(units);
                    typeList = GetFields<Melvofen_CA_MilieuDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("Network"))
                {
                    // Like the CA attributes case, this constructor takes no units.
                    var melvofenPhysics = new Melvofen_Network_MilieuDefaults();
                    typeList = GetFields<Melvofen_Network_MilieuDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else
                {
                    errorMessage = "Unkown input class";
                    return null;
                }
            }
            else if (outputName == "Simulation_Parameters")
            {
                if (componentName.Contains("Attributes"))
                {
                    var melvofenPhysics = new Melvofen_Physics_SimulationDefaults(units);
                    typeList = GetFields<Melvofen_Physics_SimulationDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("CA"))
                {
                    var melvofenPhysics = new Melvofen_CA_SimulationDefaults(units);
                    typeList = GetFields<Melvofen_CA_SimulationDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("Network"))
                {
                    var melvofenPhysics = new Melvofen_Network_SimulationDefaults(units);
                    typeList = GetFields<Melvofen_Network_SimulationDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else
                {
                    errorMessage = "Unkown input class";
                    return null;
                }
            }
            else if (outputName == "Weightings_Parameters")
            {
                if (componentName.Contains("Attributes"))
                {
                    var melvofenPhysics = new Melvofen_Physics_SociabilityDefaults(units);
                    typeList = GetFields<Melvofen_Physics_SociabilityDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("CA"))
                {
                    var melvofenPhysics = new Melvofen_CA_SociabilityDefaults(units);
                    typeList = GetFields<Melvofen_CA_SociabilityDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else if (componentName.Contains("Network"))
                {
                    var melvofenPhysics = new Melvofen_Network_SociabilityDefaults(units);
                    typeList = GetFields<Melvofen_Network_SociabilityDefaults>(melvofenPhysics.GetType());
                    classType = melvofenPhysics.GetType();
                    classInstance = melvofenPhysics;
                }
                else
                {
                    errorMessage = "Unkown input class";
                    return null;
                }
            }
            else
            {
                // Any outputName outside the five known groups, including null, ends here with
                // classType and classInstance still null.
                errorMessage = "Unkown output name";
                return null;
            }
            
            // Reached only after one branch above has filled typeList, classType and classInstance
            // together.
            return typeList;
        }
        
        /// <summary>
        /// Get the parameters of a type's constructor (the one with the most parameters among those the flags find)
        /// Parameter names and types are returned as tuples, like GetFields does for fields
        /// </summary>
        public static List<Tuple<string, Type>> GetConstructorParameters(Type type, BindingFlags flags)
        {
            List<Tuple<string, Type>> typeList = new List<Tuple<string, Type>>();

            // Among the constructors the flags find, the one with the most parameters wins.
            // OrderByDescending is stable, so on a tie the first one in GetConstructors order is
            // kept. For example, constructors () and (string) give the (string) one.
            ConstructorInfo constructor = type.GetConstructors(flags).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            // When no constructor matches the flags, for instance BindingFlags.Public alone
            // without Instance, the result is an empty list instead of null.
            if (constructor == null) return typeList;

            // Tuples follow the parameter order of the constructor signature, so the list can line
            // up with an argument array for ConstructorInfo.Invoke.
            foreach (ParameterInfo parameter in constructor.GetParameters())
            {
                typeList.Add(new Tuple<string, Type>(parameter.Name, parameter.ParameterType));
            }

            return typeList;
        }

        /// <summary>
        /// Deep copy a specific List of Type keys/values
        /// </summary>
        /// <param name="initList">Initial list to copy</param>
        public static List<Tuple<string,Type>> DeepCopy(List<Tuple<string,Type>> initList)
        {
            string tempDescription = default;
            Type tempType = default;
            
            var copiedList = new List<Tuple<string, Type>>();
            
            // A null initList throws when enumerated, and a null entry throws when its Item1 is
            // read.
            foreach (Tuple<string, Type> tuple in initList)
            {
                tempDescription = tuple.Item1;
                tempType = tuple.Item2;
                
                // Each entry becomes a new tuple, while the string and Type references are shared.
                // Tuples cannot be changed after creation, so adding, removing or replacing
                // entries in the copy leaves initList as it was.
                copiedList.Add(new Tuple<string, Type>(tempDescription, tempType));
            }
            
            return copiedList;
        }

        /// <summary>
        /// Returns a fixed short label instead of the namespace-qualified type name that the
        /// default ToString would give.
        /// </summary>
        public override string ToString()
        {
            return "ConstructorClass";
        }
    }
}
