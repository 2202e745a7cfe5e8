/*
 * Turns simulation objects carried as Grasshopper data into lists of field names and values, and
 * provides helpers that work on those lists. StructureToList flattens the input goo. GetProperties
 * then unwraps each item, matches it against the known simulation, defaults and grid types, and
 * reflects its public writable fields through GetClassProperties, one tree branch per item.
 * DeepCopy and CheckForUpdates work on the resulting name–value lists, so one result can be kept
 * as a copy and later compared with a new one by field layout. The class holds no state, and every
 * member except ToString is static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using BellaNex.DefaultParameters;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// Holds static helpers only and has no fields, so an instance carries nothing beyond its
    /// ToString label.
    /// </summary>
    public class DeconstructorClass
    {
        /// <summary>
        /// Builds a new list with the same length and order. Each name is kept and each value goes
        /// through DeepCopyValue, so adding to or removing from the copy does not touch the
        /// original. A null initList throws as soon as the foreach starts.
        /// </summary>
        public static List<Tuple<string, object>> DeepCopy(List<Tuple<string, object>> initList)
        {
            var copyList = new List<Tuple<string, object>>();

            foreach (var tuple in initList)
            {
                string key = tuple.Item1;
                object copiedValue = DeepCopyValue(tuple.Item2);
                copyList.Add(new Tuple<string, object>(key, copiedValue));
            }

            return copyList;
        }
        /// <summary>
        /// Copies one value according to its runtime kind, tested in the order below. The first
        /// kind that matches decides how the value is copied.
        /// </summary>
        private static object DeepCopyValue(object value)
        {
            if (value == null)
                return null;

            // ICloneable is tested first, so a type that is also a list or dictionary is copied by
            // its own Clone. How deep that copy goes depends entirely on that Clone.
            if (value is ICloneable cloneable)
                return cloneable.Clone();

            // Only the list object is new. Its elements are the same references, so changing an
            // element object shows through both lists.
            if (value is List<object> list)
                return new List<object>(list);

            // Nested dictionaries are copied because every entry goes back through DeepCopyValue.
            // For example, {"a": {"b": 1}} yields a new outer dictionary and a new inner
            // dictionary.
            if (value is Dictionary<string, object> dictionary)
            {
                var copiedDict = new Dictionary<string, object>();

                foreach (var kvp in dictionary)
                    copiedDict[kvp.Key] = DeepCopyValue(kvp.Value);

                return copiedDict;
            }

            // Any other object, including strings and boxed structs such as Point3d, comes back as
            // the same reference.
            return value;
        }

        /// <summary>
        /// Reports whether newList differs from oldList in field layout. Only the names (Item1) are
        /// compared, position by position, and the values are ignored. For example,
        /// [("Age",3),("Mass",70)] against [("Age",5),("Mass",80)] gives false, but against
        /// [("Mass",70),("Age",3)] it gives true.
        /// </summary>
        public static bool CheckForUpdates(List<Tuple<string, object>> oldList, List<Tuple<string, object>> newList)
        {
            bool isChanged = false;

            // This test runs before newList is read, so a call with no stored list returns true
            // even when newList is null.
            if (oldList == null || oldList.Count == 0)
                return true;

            // A difference in length stops here. The loop below relies on equal counts to index
            // oldList.
            if (oldList.Count != newList.Count)
            {
                isChanged = true;
                return isChanged;
            }

            for (int i = 0; i < newList.Count; i++)
            {
                string oldFieldName = oldList[i].Item1;
                string newFieldName = newList[i].Item1;
                // The string comparison is ordinal and case-sensitive, so "Age" against "age"
                // counts as a change. The first mismatch ends the loop with true.
                if (oldFieldName != newFieldName) isChanged = true;
                if (!isChanged) continue;
                else return isChanged;
            }

            return isChanged;
        }

        /// <summary>
        /// Returns the plain value inside Grasshopper goo via ScriptVariable and passes any other
        /// object through unchanged.
        /// </summary>
        private static object UnwrapValue(object value)
        {
            if (value is IGH_Goo goo)
                return goo.ScriptVariable();

            return value;
        }

        /// <summary>
        /// Flattens every branch into one list, branch by branch in the order Branches yields them,
        /// keeping item order within each branch. Path information is lost and null items are
        /// dropped, so GetProperties can call ScriptVariable on each item of the result.
        /// </summary>
        public static List<IGH_Goo> StructureToList(GH_Structure<IGH_Goo> inputStructure)
        {
            var resultList = new List<IGH_Goo>();

            foreach (var path in inputStructure.Branches)
            {
                foreach (var v in path)
                {
                    if (v != null)
                    {
                        resultList.Add(v);
                    }
                }
            }

            return resultList;
        }
        /// <summary>
        /// Copies the non-null curves of inTree into outTree under the same paths, widening the
        /// element type to object. outTree is only appended to, never cleared or reassigned, so
        /// calls for several trees accumulate in it. A branch whose curves are all null adds no
        /// branch to outTree.
        /// </summary>
        private static void GetDataTree_Curve(DataTree<Curve> inTree, ref DataTree<object> outTree)
        {
            foreach (GH_Path path in inTree.Paths)
            {
                List<Curve> aPathList = inTree.Branch(path);
                Curve c = null;
                foreach (Curve aValue in aPathList)
                {
                    c = aValue;
                    if (c != null) outTree.Add(c, path);
                }
            }
        }
        /// <summary>
        /// A struct cannot be null, so Point3d.Unset serves as the empty marker here. Unset points
        /// are skipped, while every other point is kept, the origin included.
        /// </summary>
        private static void GetDataTree_Point3d(DataTree<Point3d> inTree, ref DataTree<object> outTree)
        {
            foreach (GH_Path path in inTree.Paths)
            {
                List<Point3d> aPathList = inTree.Branch(path);
                var c = new Point3d();
                foreach (Point3d aValue in aPathList)
                {
                    c = aValue;
                    if (c != Point3d.Unset) outTree.Add(c, path);
                }
            }
        }
        /// <summary>
        /// Only null is tested, so null strings are skipped and empty strings are kept.
        /// </summary>
        private static void GetDataTree_String(DataTree<string> inTree, ref DataTree<object> outTree)
        {
            foreach (GH_Path path in inTree.Paths)
            {
                List<string> aPathList = inTree.Branch(path);
                string c = null;
                foreach (string aValue in aPathList)
                {
                    c = aValue;
                    if (c != null) outTree.Add(c, path);
                }
            }
        }
        /// <summary>
        /// Integers have no empty marker here, so every value is copied and boxed as object, zero
        /// included.
        /// </summary>
        private static void GetDataTree_Int(DataTree<int> inTree, ref DataTree<object> outTree)
        {
            foreach (GH_Path path in inTree.Paths)
            {
                List<int> aPathList = inTree.Branch(path);
                int c = new int();
                foreach (int aValue in aPathList)
                {
                    c = aValue;
                    outTree.Add(c, path);
                }
            }
        }
        /// <summary>
        /// No double is filtered, so zero and NaN are copied like any other value.
        /// </summary>
        private static void GetDataTree_Double(DataTree<double> inTree, ref DataTree<object> outTree)
        {
            foreach (GH_Path path in inTree.Paths)
            {
                List<double> aPathList = inTree.Branch(path);
                double c = new double();
                foreach (var aValue in aPathList)
                {
                    c = aValue;
                    outTree.Add(c, path);
                }
            }
        }
        /// <summary>
        /// Every interval is copied without filtering, including zero-length and unset intervals.
        /// </summary>
        private static void GetDataTree_Interval(DataTree<Interval> inTree, ref DataTree<object> outTree)
        {
            foreach (GH_Path path in inTree.Paths)
            {
                List<Interval> aPathList = inTree.Branch(path);
                var c = new Interval();
                foreach (Interval aValue in aPathList)
                {
                    c = aValue;
                    outTree.Add(c, path);
                }
            }
        }
        /// <summary>
        /// Reflects each input object into name–value pairs and returns a tree in which the pairs
        /// of the nth item sit under path {n}. firstType reports the runtime type that the items
        /// are checked against. If a later item's type differs, error names both types and the
        /// method returns null. An unrecognized first item leaves firstType null, so the next
        /// item's type is taken instead. An unrecognized item after a recognized one triggers the
        /// mismatch error.
        /// </summary>
        public static DataTree<Tuple<string, object>> GetProperties(List<IGH_Goo> classInputList, out Type firstType, out string error)
        {
            DataTree<Tuple<string, object>> resultTree = new DataTree<Tuple<string, object>>();
            // index counts the items processed, so branch numbers match positions in
            // classInputList. For example, the third item lands in {2}.
            int index = 0;

            firstType = null;
            bool hasData = false;
            error = "";

            foreach (var a in classInputList)
            {
                // ScriptVariable exposes the wrapped object, so the type tests below see the
                // simulation class and not its goo wrapper. A null entry in the list would throw
                // here.
                object unwrappedValue = a.ScriptVariable();
                object preValue = unwrappedValue;
                List<Tuple<string, object>> properties = new List<Tuple<string, object>>();

                Type activeType = null;

                // The tests run in order and the first match wins. activeType comes from GetType,
                // so it is the object's runtime type.
                if (unwrappedValue is Melvofen_Physics_AttributesDefaults physicsAttributesD)
                {
                    activeType = physicsAttributesD.GetType();
                    properties = GetClassProperties(activeType, physicsAttributesD);
                }
                else if (unwrappedValue is Melvofen_CA_AttributesDefaults caAttributesD)
                {
                    activeType = caAttributesD.GetType();
                    properties = GetClassProperties(activeType, caAttributesD);
                }
                else if (unwrappedValue is Melvofen_Network_AttributesDefaults networkAttributesD)
                {
                    activeType = networkAttributesD.GetType();
                    properties = GetClassProperties(activeType, networkAttributesD);
                }
                else if (unwrappedValue is Melvofen_Physics_BehaviorDefaults physicsBehaviorD)
                {
                    activeType = physicsBehaviorD.GetType();
                    properties = GetClassProperties(activeType, physicsBehaviorD);
                }
                else if (unwrappedValue is Melvofen_CA_BehaviorDefaults caBehaviorD)
                {
                    activeType = caBehaviorD.GetType();
                    properties = GetClassProperties(activeType, caBehaviorD);
                }
                else if (unwrappedValue is Melvofen_Network_BehaviorDefaults networkBehaviorD)
                {
                    activeType = networkBehaviorD.GetType();
                    properties = GetClassProperties(activeType, networkBehaviorD);
                }
                else if (unwrappedValue is Melvofen_Physics_MilieuDefaults physicsMilieuD)
                {
                    activeType = physicsMilieuD.GetType();
                    properties = GetClassProperties(activeType, physicsMilieuD);
                }
                else if (unwrappedValue is Melvofen_CA_MilieuDefaults caMilieuD)
                {
                    activeType = caMilieuD.GetType();
                    properties = GetClassProperties(activeType, caMilieuD);
                }
                else if (unwrappedValue is Melvofen_Network_MilieuDefaults networkMilieuD)
                {
                    activeType = networkMilieuD.GetType();
                    properties = GetClassProperties(activeType, networkMilieuD);
                }
                else if (unwrappedValue is Melvofen_Physics_SimulationDefaults physicsSimulationD)
                {
                    activeType = physicsSimulationD.GetType();
                    properties = GetClassProperties(activeType, physicsSimulationD);
                }
                else if (unwrappedValue is Melvofen_CA_SimulationDefaults caSimulationD)
                {
                    activeType = caSimulationD.GetType();
                    properties = GetClassProperties(activeType, caSimulationD);
                }
                else if (unwrappedValue is Melvofen_Network_SimulationDefaults networkSimulationD)
                {
                    activeType = networkSimulationD.GetType();
                    properties = GetClassProperties(activeType, networkSimulationD);
                }
                else if (unwrappedValue is Melvofen_Physics_SociabilityDefaults physicsSociabilityD)
                {
                    activeType = physicsSociabilityD.GetType();
                    properties = GetClassProperties(activeType, physicsSociabilityD);
                }
                else if (unwrappedValue is Melvofen_CA_SociabilityDefaults caSociabilityD)
                {
                    activeType = caSociabilityD.GetType();
                    properties = GetClassProperties(activeType, caSociabilityD);
                }
                else if (unwrappedValue is Melvofen_Network_SociabilityDefaults networkSociabilityD)
                {
                    activeType = networkSociabilityD.GetType();
                    properties = GetClassProperties(activeType, networkSociabilityD);
                }
                else if (unwrappedValue is Melvofen_Physics_AgentInstance physicsInstanceD)
                {
                    activeType = physicsInstanceD.GetType();
                    properties = GetClassProperties(activeType, physicsInstanceD);
                }
                else if (unwrappedValue is Melvofen_CA_AgentInstance caInstanceD)
                {
                    activeType = caInstanceD.GetType();
                    properties = GetClassProperties(activeType, caInstanceD);
                }
                else if (unwrappedValue is Melvofen_Network_AgentInstance networkInstanceD)
                {
                    activeType = networkInstanceD.GetType();
                    properties = GetClassProperties(activeType, networkInstanceD);
                }
                else if (unwrappedValue is Melvofen_Physics_AgentCharacteristics physicsCharacteristicsD)
                {
                    activeType = physicsCharacteristicsD.GetType();
                    properties = GetClassProperties(activeType, physicsCharacteristicsD);
                }
                else if (unwrappedValue is Melvofen_CA_AgentCharacteristics caCharacteristicsD)
                {
                    activeType = caCharacteristicsD.GetType();
                    properties = GetClassProperties(activeType, caCharacteristicsD);
                }
                else if (unwrappedValue is Melvofen_Network_AgentCharacteristics networkCharacteristicsD)
                {
                    activeType = networkCharacteristicsD.GetType();
                    properties = GetClassProperties(activeType, networkCharacteristicsD);
                }
                else if (unwrappedValue is Melvofen_Physics_AgentState physicsStateD)
                {
                    activeType = physicsStateD.GetType();
                    properties = GetClassProperties(activeType, physicsStateD);
                }
                else if (unwrappedValue is Melvofen_CA_AgentState caStateD)
                {
                    activeType = caStateD.GetType();
                    properties = GetClassProperties(activeType, caStateD);
                }
                else if (unwrappedValue is Melvofen_Network_AgentState networkStateD)
                {
                    activeType = networkStateD.GetType();
                    properties = GetClassProperties(activeType, networkStateD);
                }
                else if (unwrappedValue is Melvofen_Physics_AgentHistory physicsHistoryD)
                {
                    activeType = physicsHistoryD.GetType();
                    properties = GetClassProperties(activeType, physicsHistoryD);
                }
                else if (unwrappedValue is Melvofen_CA_AgentHistory caHistoryD)
                {
                    activeType = caHistoryD.GetType();
                    properties = GetClassProperties(activeType, caHistoryD);
                }
                else if (unwrappedValue is Melvofen_Network_AgentHistory networkHistoryD)
                {
                    activeType = networkHistoryD.GetType();
                    properties = GetClassProperties(activeType, networkHistoryD);
                }
                else if (unwrappedValue is Melvofen_Physics_AgentType physicsAgentTypeD)
                {
                    activeType = physicsAgentTypeD.GetType();
                    properties = GetClassProperties(activeType, physicsAgentTypeD);
                }
                else if (unwrappedValue is Melvofen_CA_AgentType caAgentTypeD)
                {
                    activeType = caAgentTypeD.GetType();
                    properties = GetClassProperties(activeType, caAgentTypeD);
                }
                else if (unwrappedValue is Melvofen_Network_AgentType networkAgentTypeD)
                {
                    activeType = networkAgentTypeD.GetType();
                    properties = GetClassProperties(activeType, networkAgentTypeD);
                }
                else if (unwrappedValue is Melvofen_Physics_Environment physicsEnvironmentD)
                {
                    activeType = physicsEnvironmentD.GetType();
                    properties = GetClassProperties(activeType, physicsEnvironmentD);
                }
                else if (unwrappedValue is Melvofen_CA_Environment caEnvironmentD)
                {
                    activeType = caEnvironmentD.GetType();
                    properties = GetClassProperties(activeType, caEnvironmentD);
                }
                else if (unwrappedValue is Melvofen_Network_Environment networkEnvironmentD)
                {
                    activeType = networkEnvironmentD.GetType();
                    properties = GetClassProperties(activeType, networkEnvironmentD);
                }
                else if (unwrappedValue is Melvofen_Physics_Program physicsProgramD)
                {
                    activeType = physicsProgramD.GetType();
                    properties = GetClassProperties(activeType, physicsProgramD);
                }
                else if (unwrappedValue is Melvofen_CA_Program caProgramD)
                {
                    activeType = caProgramD.GetType();
                    properties = GetClassProperties(activeType, caProgramD);
                }
                else if (unwrappedValue is Melvofen_Network_Program networkProgramD)
                {
                    activeType = networkProgramD.GetType();
                    properties = GetClassProperties(activeType, networkProgramD);
                }
                else if (unwrappedValue is Melvofen_Physics_Simulation physicsSimulation)
                {
                    activeType = physicsSimulation.GetType();
                    properties = GetClassProperties(activeType, physicsSimulation);
                }
                else if (unwrappedValue is Melvofen_CA_Simulation caSimulation)
                {
                    activeType = caSimulation.GetType();
                    properties = GetClassProperties(activeType, caSimulation);
                }
                else if (unwrappedValue is Melvofen_Network_Simulation networkSimulation)
                {
                    activeType = networkSimulation.GetType();
                    properties = GetClassProperties(activeType, networkSimulation);
                }
                else if (unwrappedValue is Melvofen_Physics_SimulationData physicsSimulationData)
                {
                    activeType = physicsSimulationData.GetType();
                    properties = GetClassProperties(activeType, physicsSimulationData);
                }
                else if (unwrappedValue is Melvofen_CA_SimulationData caSimulationData)
                {
                    activeType = caSimulationData.GetType();
                    properties = GetClassProperties(activeType, caSimulationData);
                }
                else if (unwrappedValue is Melvofen_Network_SimulationData networkSimulationData)
                {
                    activeType = networkSimulationData.GetType();
                    properties = GetClassProperties(activeType, networkSimulationData);
                }
                else if (unwrappedValue is GroundCellClass groundD)
                {
                    activeType = groundD.GetType();
                    properties = GetClassProperties(activeType, groundD);
                }
                else if (unwrappedValue is Mirivel_Physics_GroundCell physicsGroundD)
                {
                    activeType = physicsGroundD.GetType();
                    properties = GetClassProperties(activeType, physicsGroundD);
                }
                else if (unwrappedValue is Melvofen_PathNetwork pathNetworkD)
                {
                    activeType = pathNetworkD.GetType();
                    properties = GetClassProperties(activeType, pathNetworkD);
                }
                else if (unwrappedValue is Melvofen_Character charD)
                {
                    activeType = charD.GetType();
                    properties = GetClassProperties(activeType, charD);
                }
                else
                {
                    // The loop continues after this. A later valid item does not clear error, so a
                    // non-empty error can accompany a returned tree.
                    error = "Object could not be converted to a Melvofen Compatible Simulation Input Type.";
                }

                // The first item's type becomes the expected type for every later item. Types are
                // compared exactly, so two different classes never mix even if they share field
                // names.
                if (firstType == null)
                    firstType = activeType;
                else if (firstType != activeType)
                {
                    error = $"Inconsistent types in list: first type '{firstType}' does not match {activeType}";
                    // Returning null instead of the branches filled so far means the caller gets
                    // either items of one type or no tree at all.
                    resultTree = null;
                    hasData = true;
                    break;
                }

                if (!hasData)
                    resultTree.AddRange(properties, new GH_Path(index));

                index++;
            }

            return resultTree;
        }

        /// <summary>
        /// Collects the public instance fields of type that are not readonly and pairs each field
        /// name with its current value read from instance. Properties, static fields and non-public
        /// fields are left out. Reference-type values stay shared with instance. For example,
        /// fields public double _Age = 3 and public readonly int _Id yield [("_Age", 3.0)].
        /// </summary>
        private static List<Tuple<string, object>> GetClassProperties<T>(Type type, T instance)
        {
            var properties = new List<Tuple<string, object>>();
            object rawP = null;
            // Fields are looked up on the passed type, so it must be instance's type or a base of
            // it, or GetValue throws.
            var publicFields = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                                .Where(f => !f.IsInitOnly);

            foreach (var field in publicFields)
            {
                rawP = field.GetValue(instance);
                Tuple<string, object> aTuple = new Tuple<string, object>(field.Name, rawP);
                properties.Add(aTuple);
            }
            return properties;
        }


        /// <summary>
        /// Fixed label used when this helper is shown as text.
        /// </summary>
        public override string ToString()
        {
            return "Deconstructor";
        }

    }
}
