/*
 * Turns Grasshopper goo items into per-item lists of (field name, value) pairs, and supplies
 * helpers to copy and compare such lists. StructureToList flattens a GH_Structure into one list
 * and drops null items. GetProperties unwraps each item with ScriptVariable and matches it against
 * a fixed chain of known types. It reads the item's tagged public instance fields by reflection
 * through Get_FieldsAndValues and files the pairs for item i under branch {i} of a DataTree. Every
 * matched item must have the same runtime type as the first, or the whole result becomes null with
 * an error message. CheckForUpdates compares two pair lists by count and names only, DeepCopy
 * copies one value by value, and the GetDataTreeType_ helpers copy a typed tree into an object
 * tree while filtering items.
 */
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Linq;
using Rhino.Geometry;
using System;
using BellaNex.Archive.v1._1._0.DefaultParameters;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    /// <summary>
    /// The class holds no fields, and every member except ToString is static. Results therefore
    /// depend only on the arguments passed in, and the methods can be called in any order without
    /// setup. Only an instance's ToString reads anything from the object itself, and it returns a
    /// fixed label.
    /// </summary>
    public class DeconstructorClass
    {
        /// <summary>
        /// Builds a new list with one new tuple per input tuple, in the same order. Each name is
        /// reused as is, and each value goes through DeepCopyValue, so how deep the copy goes
        /// depends on the value's runtime type. For example, [("a", dict), ("b", 3.0)] yields a new
        /// list whose "a" entry holds a new dictionary and whose "b" entry holds the same boxed
        /// 3.0. Adding to or removing from the returned list never changes initList.
        /// </summary>
        public static List<Tuple<string, object>> DeepCopy(List<Tuple<string, object>> initList)
        {
            // The result list is created empty before the loop. An empty initList therefore
            // returns an empty list rather than null.
            List<Tuple<string, object>> deepCopieList = new List<Tuple<string, object>>();
            // A null initList throws here when the foreach asks for an enumerator. There is no
            // guard for that case, so callers must pass a list, even an empty one.
            foreach (Tuple<string, object> tuple in initList)
            {
                string name = tuple.Item1;
                // The copied value comes from DeepCopyValue, so the same rules apply here as to
                // values nested inside dictionaries. A null value stays null in the copy.
                object copiedValue = DeconstructorClass.DeepCopyValue(tuple.Item2);
                // Tuple items are read-only, so a fresh tuple is the only way to pair the original
                // name with the copied value. The original tuple is left untouched.
                deepCopieList.Add(new Tuple<string, object>(name, copiedValue));
            }
            return deepCopieList;
        }
        /// <summary>
        /// Copies one value by type, checked in a fixed order. Null stays null. Anything
        /// implementing ICloneable goes through its own Clone. An exact List&lt;object&gt; becomes
        /// a new list over the same elements. A Dictionary&lt;string, object&gt; is rebuilt with
        /// each value copied recursively. Every other value is returned as the same reference.
        /// </summary>
        private static object DeepCopyValue(object value)
        {
            // This check comes first so that none of the type tests below has to consider null. A
            // null value produces a null copy.
            if (value == null) return null;
            // How deep the copy goes is up to each type's Clone. A string's Clone returns the same
            // instance, and an array's Clone copies only the array, so its elements are shared
            // between original and copy.
            if (value is ICloneable cloneable) return cloneable.Clone();
            // The new list holds the same element references, and its elements are not passed back
            // through DeepCopyValue. Only lists whose runtime type is List<object> or derives from
            // it match here. A List<string> or List<double> falls through to the final return and
            // is shared rather than copied.
            if (value is List<object> list) return new List<object>(list);
            // Dictionaries are the only container copied recursively. For example, { "k":
            // List<object>{p} } becomes a new dictionary whose "k" holds a new List<object> that
            // still contains the same p. The new dictionary uses the default string comparer,
            // whatever comparer the source dictionary had.
            if (value is Dictionary<string, object> dic)
            {
                Dictionary<string, object> newDic = new();
                foreach (KeyValuePair<string, object> entry in dic)
                {
                    // This recursion is what makes nested dictionaries independent at every level.
                    // The recursion runs as deep as the nesting goes, since there is no depth
                    // limit.
                    newDic[entry.Key] = DeconstructorClass.DeepCopyValue(entry.Value);
                }
                return newDic;
            }
            // Here the copy and the original share the same object for any reference type not
            // handled above, so changing that object through one list is visible through the
            // other. Boxed numbers also return the same box, but reading a value type out of a box
            // yields its own copy.
            return value;
        }
        /// <summary>
        /// Returns true when an update is needed, meaning oldList is null or empty, the counts
        /// differ, or some position holds a different name. The values in the tuples are never
        /// compared. For example, old [("a",1),("b",2)] against new [("a",5),("b",9)] returns
        /// false. The same old list against new [("b",2),("a",1)] returns true at index 0.
        /// </summary>
        public static bool CheckForUpdates(List<Tuple<string, object>> oldList, List<Tuple<string, object>> newList)
        {
            bool updateNeeded = false;

            // A missing or empty old list always counts as needing an update, even when newList is
            // also empty. This is checked first because it is the only case in which oldList may
            // be null. newList is not read on this path.
            if (oldList == null || oldList.Count == 0)
            {
                updateNeeded = true;
                return updateNeeded;
            }
            // When oldList has items, newList is read here without a null check, so it must be
            // non-null in that case. A length change alone is enough to report an update, so the
            // loop below only ever sees two lists of equal length.
            if (oldList.Count != newList.Count)
            {
                updateNeeded = true;
                return updateNeeded;
            }
            // The counts are equal at this point, so indexing both lists with i stays in range.
            // Names are compared position by position, which means reordering the same fields
            // counts as a change.
            for (int i = 0; i < newList.Count; i++)
            {
                string oldName;
                string newName;
                bool diff;
                oldName = oldList[i].Item1;
                newName = newList[i].Item1;
                // String inequality is ordinal and case-sensitive, so "Speed" and "speed" count as
                // different names. Two null names compare as equal.
                diff = oldName != newName;
                if (diff)
                {
                    updateNeeded = true;
                    // The first mismatch settles the answer, so the rest of the list is not
                    // examined.
                    break;
                }
            }
            // The result is still false here only when every name matched at its index.
            return updateNeeded;
        }
        /// <summary>
        /// Unwraps a value if it is Grasshopper goo. IGH_Goo values return the result of
        /// ScriptVariable(), and all other values, including null, come back unchanged.
        /// </summary>
        private static object GetObjectVariable(object value)
        {
            IGH_Goo igh_Goo = value as IGH_Goo;
            bool isGoo = (object)igh_Goo != null;
            if (isGoo)
            {
                return igh_Goo.ScriptVariable();
            }
            return value;
        }
        /// <summary>
        /// Flattens every branch of the structure into one list, in branch order and then item
        /// order within each branch. Null items are skipped, so the result can be shorter than the
        /// structure's total item count, and the branch paths are not kept. For example, {0}:[a,
        /// null] and {1}:[b] give [a, b]. A null inputStructure throws on the Branches access.
        /// </summary>
        public static List<IGH_Goo> StructureToList(GH_Structure<IGH_Goo> inputStructure)
        {
            List<IGH_Goo> list = new List<IGH_Goo>();
            foreach (List<IGH_Goo> path in inputStructure.Branches)
            {
                foreach (IGH_Goo item in path)
                {
                    // This reference test is the only filter applied. Goo that is present but
                    // reports itself invalid is still added. Because of this filter, a list built
                    // here contains no null entries, which GetProperties relies on when it calls
                    // ScriptVariable on each item.
                    bool bool_valid = (object)item != null;
                    if (bool_valid)
                    {
                        list.Add(item);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Appends every non-null curve of source to target under the same path it had in source.
        /// Branches keep their order. target must already be a tree, since it is only added to and
        /// never reassigned. A source branch whose curves are all null adds nothing, so that path
        /// is never created in target through this method.
        /// </summary>
        private static void GetDataTreeType_Curve(DataTree<Curve> source, ref DataTree<object> target)
        {
            foreach (GH_Path gH_Path in source.Paths)
            {
                // The branch is fetched by the path being iterated, so it always exists in source.
                List<Curve> structBranch = source.Branch(gH_Path);
                foreach (Curve list_item in structBranch)
                {
                    bool bool_valid = list_item != null;
                    if (bool_valid)
                    {
                        // Passing gH_Path puts each item back under its original path rather than
                        // flattening it. Grouping in target therefore matches grouping in source.
                        target.Add(list_item, gH_Path);
                    }
                }
            }
        }
        /// <summary>
        /// Copies points from source into target under their original paths. Point3d is a struct
        /// and can't be null, so Point3d.Unset serves as the marker for a missing point. Such
        /// points are the only ones left out.
        /// </summary>
        private static void GetDataTreeType_Point(DataTree<Point3d> source, ref DataTree<object> target)
        {
            foreach (GH_Path gH_Path in source.Paths)
            {
                List<Point3d> structBranch = source.Branch(gH_Path);
                foreach (Point3d list_item in structBranch)
                {
                    // The inequality compares coordinates, so a point is skipped only when it
                    // equals Point3d.Unset. A point with just one coordinate unset is still
                    // copied.
                    bool bool_valid = list_item != Point3d.Unset;
                    if (bool_valid)
                    {
                        target.Add(list_item, gH_Path);
                    }
                }
            }
        }
        /// <summary>
        /// Copies strings from source into target under their original paths. Null entries are
        /// skipped, and every other string is added.
        /// </summary>
        private static void GetDataTreeType_string(DataTree<string> source, ref DataTree<object> target)
        {
            foreach (GH_Path gH_Path in source.Paths)
            {
                List<string> structBranch = source.Branch(gH_Path);
                foreach (string list_item in structBranch)
                {
                    bool bool_valid = list_item != null;
                    if (bool_valid)
                    {
                        target.Add(list_item, gH_Path);
                    }
                }
            }
        }
        /// <summary>
        /// Copies every integer from source into target under its original path. An int can't be
        /// null and no value is treated as a marker, so nothing is filtered. The bool_valid test is
        /// always true and only mirrors the shape of the other helpers.
        /// </summary>
        private static void GetDataTreeType_Int32(DataTree<int> source, ref DataTree<object> target)
        {
            foreach (GH_Path gH_Path in source.Paths)
            {
                List<int> structBranch = source.Branch(gH_Path);
                foreach (int list_item in structBranch)
                {
                    bool bool_valid = true;
                    if (bool_valid)
                    {
                        target.Add(list_item, gH_Path);
                    }
                }
            }
        }
        /// <summary>
        /// Copies every double from source into target under its original path without filtering.
        /// NaN and infinities are copied like any other number.
        /// </summary>
        private static void GetDataTreeType_double(DataTree<double> source, ref DataTree<object> target)
        {
            foreach (GH_Path gH_Path in source.Paths)
            {
                List<double> structBranch = source.Branch(gH_Path);
                foreach (double list_item in structBranch)
                {
                    bool bool_valid = true;
                    if (bool_valid)
                    {
                        target.Add(list_item, gH_Path);
                    }
                }
            }
        }
        /// <summary>
        /// Copies every interval from source into target under its original path without filtering.
        /// Unlike the point helper, this method does not skip unset intervals.
        /// </summary>
        private static void GetDataTreeType_Interval(DataTree<Interval> source, ref DataTree<object> target)
        {
            foreach (GH_Path gH_Path in source.Paths)
            {
                List<Interval> structBranch = source.Branch(gH_Path);
                foreach (Interval list_item in structBranch)
                {
                    bool bool_valid = true;
                    if (bool_valid)
                    {
                        target.Add(list_item, gH_Path);
                    }
                }
            }
        }
        /// <summary>
        /// Produces one DataTree branch per input item, path {i} for the i-th item, holding that
        /// item's tagged field name/value pairs. It also reports the runtime type of the first
        /// recognised item through firstType. On success error stays empty. If a later item
        /// resolves to a different type, the method returns null, leaves firstType at the first
        /// type, and describes the clash in error. Items of no recognised type contribute no pairs.
        /// </summary>
        public static DataTree<Tuple<string, object>> GetProperties(List<IGH_Goo> classInputList, out Type firstType, out string error)
        {
            // The tree is created up front and filled as items are processed. It is replaced by
            // null only when a type conflict ends the loop early.
            DataTree<Tuple<string, object>> dataTree = new DataTree<Tuple<string, object>>();
            // index counts every item, whether or not its type was recognised, so an item's branch
            // path always equals its position in classInputList.
            int index = 0;
            // firstType stays null until an item of a recognised type is seen. The conflict check
            // below uses that null to decide which item counts as the first.
            firstType = null;
            bool verbose = true;
            error = "";
            // Each element is dereferenced without a check, so a null entry throws. Lists from
            // StructureToList never contain nulls. An empty list returns an empty tree with
            // firstType null and error empty.
            foreach (IGH_Goo path in classInputList)
            {
                // ScriptVariable unwraps the goo to the object it carries. The type tests below
                // run against that object, not against the goo wrapper.
                object object_deconstructed = path.ScriptVariable();
                // This is the same reference as object_deconstructed, not a copy. Reading field
                // values through it reads the live object's fields.
                object object_copy = object_deconstructed;
                // object_type remains null when no branch of the chain matches. That null then
                // takes part in the firstType comparison below.
                Type object_type = null;
                // The chain tests one type after another with `as`, and the first match wins.
                // Because `as` also accepts subclasses, an object whose class derives from an
                // earlier type in the chain stops at that earlier test.
                BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_AttributesDefaults attributes_physics = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_AttributesDefaults;
                // This list is replaced only when some test matches. An unrecognised object
                // therefore keeps this empty list and contributes no pairs.
                List<Tuple<string, object>> properties = new List<Tuple<string, object>>();
                bool is_attributes_physics = attributes_physics != null;
                if (is_attributes_physics)
                {
                    // GetType returns the exact runtime type, which may be more derived than the
                    // type cast to. Both the reflection in Get_FieldsAndValues and the conflict
                    // check use this runtime type.
                    object_type = attributes_physics.GetType();
                    // The generic argument matches the cast type, but fields are looked up on
                    // object_type. A subclass instance therefore also reports the public fields it
                    // declares itself.
                    properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_AttributesDefaults>(object_type, attributes_physics);
                }
                else
                {
                    // Each remaining test follows the same three steps: try `as`, and on success
                    // record the runtime type and read its tagged fields. Otherwise it moves one
                    // level deeper into the else chain. Adding a type means inserting one more
                    // level in the same form, placed ahead of any type it derives from.
                    BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_AttributesDefaults attributes_CA = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_AttributesDefaults;
                    bool is_attributes_CA = attributes_CA != null;
                    if (is_attributes_CA)
                    {
                        object_type = attributes_CA.GetType();
                        properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_AttributesDefaults>(object_type, attributes_CA);
                    }
                    else
                    {
                        BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_AttributesDefaults attributes_network = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_AttributesDefaults;
                        bool is_attributes_network = attributes_network != null;
                        if (is_attributes_network)
                        {
                            object_type = attributes_network.GetType();
                            properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_AttributesDefaults>(object_type, attributes_network);
                        }
                        else
                        {
                            BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_BehaviorDefaults attributes_physicsBehavior = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_BehaviorDefaults;
                            bool is_attributes_physicsBehavior = attributes_physicsBehavior != null;
                            if (is_attributes_physicsBehavior)
                            {
                                object_type = attributes_physicsBehavior.GetType();
                                properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_BehaviorDefaults>(object_type, attributes_physicsBehavior);
                            }
                            else
                            {
                                // Within each group of three, the Physics variant is tested first,
                                // then CA, then Network. This matters only if one of these classes
                                // derives from another, because the first one tested would then
                                // claim the object.
                                BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_BehaviorDefaults attributes_cABehavior = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_BehaviorDefaults;
                                bool is_attributes_cABehavior = attributes_cABehavior != null;
                                if (is_attributes_cABehavior)
                                {
                                    object_type = attributes_cABehavior.GetType();
                                    properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_BehaviorDefaults>(object_type, attributes_cABehavior);
                                }
                                else
                                {
                                    BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_BehaviorDefaults attributes_networkBehavior = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_BehaviorDefaults;
                                    bool is_attributes_networkBehavior = attributes_networkBehavior != null;
                                    if (is_attributes_networkBehavior)
                                    {
                                        object_type = attributes_networkBehavior.GetType();
                                        properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_BehaviorDefaults>(object_type, attributes_networkBehavior);
                                    }
                                    else
                                    {
                                        BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_MilieuDefaults attributes_physicMilieu = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_MilieuDefaults;
                                        bool is_attributes_physicMilieu = attributes_physicMilieu != null;
                                        if (is_attributes_physicMilieu)
                                        {
                                            object_type = attributes_physicMilieu.GetType();
                                            properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_MilieuDefaults>(object_type, attributes_physicMilieu);
                                        }
                                        else
                                        {
                                            BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_MilieuDefaults attributes_CAMilieu = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_MilieuDefaults;
                                            bool is_attributes_CAMilieu = attributes_CAMilieu != null;
                                            if (is_attributes_CAMilieu)
                                            {
                                                object_type = attributes_CAMilieu.GetType();
                                                properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_MilieuDefaults>(object_type, attributes_CAMilieu);
                                            }
                                            else
                                            {
                                                BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_MilieuDefaults attributes_networkMilieu = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_MilieuDefaults;
                                                bool is_attributes_networkMilieu = attributes_networkMilieu != null;
                                                if (is_attributes_networkMilieu)
                                                {
                                                    object_type = attributes_networkMilieu.GetType();
                                                    properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_MilieuDefaults>(object_type, attributes_networkMilieu);
                                                }
                                                else
                                                {
                                                    // The order of tests does not affect which fields
                                                    // are read, because reflection always uses the
                                                    // object's runtime type. It only decides which
                                                    // branch runs, and every branch does the same work.
                                                    BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_SimulationDefaults attributes_physicsSimulation = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_SimulationDefaults;
                                                    bool is_attributes_physicsSimulation = attributes_physicsSimulation != null;
                                                    if (is_attributes_physicsSimulation)
                                                    {
                                                        object_type = attributes_physicsSimulation.GetType();
                                                        properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_SimulationDefaults>(object_type, attributes_physicsSimulation);
                                                    }
                                                    else
                                                    {
                                                        BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_SimulationDefaults attributes_CASimulation = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_SimulationDefaults;
                                                        bool is_attributes_CASimulation = attributes_CASimulation != null;
                                                        if (is_attributes_CASimulation)
                                                        {
                                                            object_type = attributes_CASimulation.GetType();
                                                            properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_SimulationDefaults>(object_type, attributes_CASimulation);
                                                        }
                                                        else
                                                        {
                                                            BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_SimulationDefaults attributes_networkSimulation = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_SimulationDefaults;
                                                            bool is_attributes_networkSimulation = attributes_networkSimulation != null;
                                                            if (is_attributes_networkSimulation)
                                                            {
                                                                object_type = attributes_networkSimulation.GetType();
                                                                properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_SimulationDefaults>(object_type, attributes_networkSimulation);
                                                            }
                                                            else
                                                            {
                                                                BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_SociabilityDefaults attributes_physicsSociability = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_SociabilityDefaults;
                                                                bool is_attributes_physicsSociability = attributes_physicsSociability != null;
                                                                if (is_attributes_physicsSociability)
                                                                {
                                                                    object_type = attributes_physicsSociability.GetType();
                                                                    properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Physics_SociabilityDefaults>(object_type, attributes_physicsSociability);
                                                                }
                                                                else
                                                                {
                                                                    BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_SociabilityDefaults attributes_CASociability = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_SociabilityDefaults;
                                                                    bool is_attributes_CASociability = attributes_CASociability != null;
                                                                    if (is_attributes_CASociability)
                                                                    {
                                                                        object_type = attributes_CASociability.GetType();
                                                                        properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_CA_SociabilityDefaults>(object_type, attributes_CASociability);
                                                                    }
                                                                    else
                                                                    {
                                                                        BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_SociabilityDefaults attributes_networkSociability = object_copy as BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_SociabilityDefaults;
                                                                        bool is_attributes_networkSociability = attributes_networkSociability != null;
                                                                        if (is_attributes_networkSociability)
                                                                        {
                                                                            object_type = attributes_networkSociability.GetType();
                                                                            properties = DeconstructorClass.Get_FieldsAndValues<BellaNex.Archive.v1._1._0.DefaultParameters.Melvofen_Network_SociabilityDefaults>(object_type, attributes_networkSociability);
                                                                        }
                                                                        else
                                                                        {
                                                                            // From here the chain tests per-agent types in
                                                                            // groups of three: instance, characteristics, state,
                                                                            // history and type. Each group uses the same cast,
                                                                            // GetType and reflection steps as the defaults types
                                                                            // above.
                                                                            Melvofen_Physics_AgentInstance agtInstance_physics = object_copy as Melvofen_Physics_AgentInstance;
                                                                            bool is_agtInstance_physics = agtInstance_physics != null;
                                                                            if (is_agtInstance_physics)
                                                                            {
                                                                                object_type = agtInstance_physics.GetType();
                                                                                properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Physics_AgentInstance>(object_type, agtInstance_physics);
                                                                            }
                                                                            else
                                                                            {
                                                                                Melvofen_CA_AgentInstance instance_CA = object_copy as Melvofen_CA_AgentInstance;
                                                                                bool is_instance_CA = instance_CA != null;
                                                                                if (is_instance_CA)
                                                                                {
                                                                                    object_type = instance_CA.GetType();
                                                                                    properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_CA_AgentInstance>(object_type, instance_CA);
                                                                                }
                                                                                else
                                                                                {
                                                                                    Melvofen_Network_AgentInstance agtInstance_network = object_copy as Melvofen_Network_AgentInstance;
                                                                                    bool is_agtInstance_network = agtInstance_network != null;
                                                                                    if (is_agtInstance_network)
                                                                                    {
                                                                                        object_type = agtInstance_network.GetType();
                                                                                        properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Network_AgentInstance>(object_type, agtInstance_network);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // An object reaching this test has already failed
                                                                                        // every attributes, behavior, milieu,
                                                                                        // simulation-defaults, sociability and
                                                                                        // agent-instance test above. Its first possible
                                                                                        // match is one of these characteristics types.
                                                                                        Melvofen_Physics_AgentCharacteristics characteristics_physics = object_copy as Melvofen_Physics_AgentCharacteristics;
                                                                                        bool is_characteristics_physics = characteristics_physics != null;
                                                                                        if (is_characteristics_physics)
                                                                                        {
                                                                                            object_type = characteristics_physics.GetType();
                                                                                            properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Physics_AgentCharacteristics>(object_type, characteristics_physics);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            Melvofen_CA_AgentCharacteristics characteristics_CA = object_copy as Melvofen_CA_AgentCharacteristics;
                                                                                            bool is_characteristics_CA = characteristics_CA != null;
                                                                                            if (is_characteristics_CA)
                                                                                            {
                                                                                                object_type = characteristics_CA.GetType();
                                                                                                properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_CA_AgentCharacteristics>(object_type, characteristics_CA);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                Melvofen_Network_AgentCharacteristics characteristics_network = object_copy as Melvofen_Network_AgentCharacteristics;
                                                                                                bool is_characteristics_network = characteristics_network != null;
                                                                                                if (is_characteristics_network)
                                                                                                {
                                                                                                    object_type = characteristics_network.GetType();
                                                                                                    properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Network_AgentCharacteristics>(object_type, characteristics_network);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // The same pattern continues with the agent state
                                                                                                    // types. A match sets object_type, which every later
                                                                                                    // item must then equal exactly, so a list mixing two
                                                                                                    // of these variants ends in the conflict error.
                                                                                                    Melvofen_Physics_AgentState state_physics = object_copy as Melvofen_Physics_AgentState;
                                                                                                    bool is_state_physics = state_physics != null;
                                                                                                    if (is_state_physics)
                                                                                                    {
                                                                                                        object_type = state_physics.GetType();
                                                                                                        properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Physics_AgentState>(object_type, state_physics);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        Melvofen_CA_AgentState state_CA = object_copy as Melvofen_CA_AgentState;
                                                                                                        bool is_state_CA = state_CA != null;
                                                                                                        if (is_state_CA)
                                                                                                        {
                                                                                                            object_type = state_CA.GetType();
                                                                                                            properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_CA_AgentState>(object_type, state_CA);
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            Melvofen_Network_AgentState state_network = object_copy as Melvofen_Network_AgentState;
                                                                                                            bool is_state_network = state_network != null;
                                                                                                            if (is_state_network)
                                                                                                            {
                                                                                                                object_type = state_network.GetType();
                                                                                                                properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Network_AgentState>(object_type, state_network);
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // Agent history types are tested next. Their tagged
                                                                                                                // fields are read through reflection like all the
                                                                                                                // others, so any collection fields are returned by
                                                                                                                // reference rather than copied.
                                                                                                                Melvofen_Physics_AgentHistory history_physics = object_copy as Melvofen_Physics_AgentHistory;
                                                                                                                bool is_history_physics = history_physics != null;
                                                                                                                if (is_history_physics)
                                                                                                                {
                                                                                                                    object_type = history_physics.GetType();
                                                                                                                    properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Physics_AgentHistory>(object_type, history_physics);
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    Melvofen_CA_AgentHistory history_CA = object_copy as Melvofen_CA_AgentHistory;
                                                                                                                    bool is_history_CA = history_CA != null;
                                                                                                                    if (is_history_CA)
                                                                                                                    {
                                                                                                                        object_type = history_CA.GetType();
                                                                                                                        properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_CA_AgentHistory>(object_type, history_CA);
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        Melvofen_Network_AgentHistory history_network = object_copy as Melvofen_Network_AgentHistory;
                                                                                                                        bool is_history_network = history_network != null;
                                                                                                                        if (is_history_network)
                                                                                                                        {
                                                                                                                            object_type = history_network.GetType();
                                                                                                                            properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Network_AgentHistory>(object_type, history_network);
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            // Agent type classes come next. An object matching
                                                                                                                            // one of them is not tested against anything further
                                                                                                                            // down the chain.
                                                                                                                            Melvofen_Physics_AgentType type_physics = object_copy as Melvofen_Physics_AgentType;
                                                                                                                            bool is_type_physics = type_physics != null;
                                                                                                                            if (is_type_physics)
                                                                                                                            {
                                                                                                                                object_type = type_physics.GetType();
                                                                                                                                properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Physics_AgentType>(object_type, type_physics);
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                Melvofen_CA_AgentType type_CA = object_copy as Melvofen_CA_AgentType;
                                                                                                                                bool is_type_CA = type_CA != null;
                                                                                                                                if (is_type_CA)
                                                                                                                                {
                                                                                                                                    object_type = type_CA.GetType();
                                                                                                                                    properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_CA_AgentType>(object_type, type_CA);
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    Melvofen_Network_AgentType type_network = object_copy as Melvofen_Network_AgentType;
                                                                                                                                    bool is_type_network = type_network != null;
                                                                                                                                    if (is_type_network)
                                                                                                                                    {
                                                                                                                                        object_type = type_network.GetType();
                                                                                                                                        properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Network_AgentType>(object_type, type_network);
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        // The three environment classes come next, in the
                                                                                                                                        // same Physics, CA, Network order as the groups
                                                                                                                                        // above.
                                                                                                                                        Melvofen_Physics_Environment environment_physics = object_copy as Melvofen_Physics_Environment;
                                                                                                                                        bool is_environment_physics = environment_physics != null;
                                                                                                                                        if (is_environment_physics)
                                                                                                                                        {
                                                                                                                                            object_type = environment_physics.GetType();
                                                                                                                                            properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Physics_Environment>(object_type, environment_physics);
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            Melvofen_CA_Environment environment_CA = object_copy as Melvofen_CA_Environment;
                                                                                                                                            bool is_environment_CA = environment_CA != null;
                                                                                                                                            if (is_environment_CA)
                                                                                                                                            {
                                                                                                                                                object_type = environment_CA.GetType();
                                                                                                                                                properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_CA_Environment>(object_type, environment_CA);
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                Melvofen_Network_Environment environment_network = object_copy as Melvofen_Network_Environment;
                                                                                                                                                bool is_environment_network = environment_network != null;
                                                                                                                                                if (is_environment_network)
                                                                                                                                                {
                                                                                                                                                    object_type = environment_network.GetType();
                                                                                                                                                    properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Network_Environment>(object_type, environment_network);
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                {
                                                                                                                                                    // Program classes, then simulation classes and
                                                                                                                                                    // simulation data classes follow in groups of three.
                                                                                                                                                    // A match in any of them sets object_type for the
                                                                                                                                                    // conflict check the same way.
                                                                                                                                                    Melvofen_Physics_Program program_physics = object_copy as Melvofen_Physics_Program;
                                                                                                                                                    bool is_program_physics = program_physics != null;
                                                                                                                                                    if (is_program_physics)
                                                                                                                                                    {
                                                                                                                                                        object_type = program_physics.GetType();
                                                                                                                                                        properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Physics_Program>(object_type, program_physics);
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        Melvofen_CA_Program program_CA = object_copy as Melvofen_CA_Program;
                                                                                                                                                        bool is_program_CA = program_CA != null;
                                                                                                                                                        if (is_program_CA)
                                                                                                                                                        {
                                                                                                                                                            object_type = program_CA.GetType();
                                                                                                                                                            properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_CA_Program>(object_type, program_CA);
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            Melvofen_Network_Program program_network = object_copy as Melvofen_Network_Program;
                                                                                                                                                            bool is_program_network = program_network != null;
                                                                                                                                                            if (is_program_network)
                                                                                                                                                            {
                                                                                                                                                                object_type = program_network.GetType();
                                                                                                                                                                properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Network_Program>(object_type, program_network);
                                                                                                                                                            }
                                                                                                                                                            else
                                                                                                                                                            {
                                                                                                                                                                // Simulation classes are tested after the defaults
                                                                                                                                                                // types, so Melvofen_Physics_SimulationDefaults and
                                                                                                                                                                // its siblings, tested near the top, never reach
                                                                                                                                                                // this point.
                                                                                                                                                                Melvofen_Physics_Simulation simulation_physics = object_copy as Melvofen_Physics_Simulation;
                                                                                                                                                                bool is_simulation_physics = simulation_physics != null;
                                                                                                                                                                if (is_simulation_physics)
                                                                                                                                                                {
                                                                                                                                                                    object_type = simulation_physics.GetType();
                                                                                                                                                                    properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Physics_Simulation>(object_type, simulation_physics);
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                {
                                                                                                                                                                    Melvofen_CA_Simulation simulation_CA = object_copy as Melvofen_CA_Simulation;
                                                                                                                                                                    bool is_simulation_CA = simulation_CA != null;
                                                                                                                                                                    if (is_simulation_CA)
                                                                                                                                                                    {
                                                                                                                                                                        object_type = simulation_CA.GetType();
                                                                                                                                                                        properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_CA_Simulation>(object_type, simulation_CA);
                                                                                                                                                                    }
                                                                                                                                                                    else
                                                                                                                                                                    {
                                                                                                                                                                        Melvofen_Network_Simulation simulation_network = object_copy as Melvofen_Network_Simulation;
                                                                                                                                                                        bool is_simulation_network = simulation_network != null;
                                                                                                                                                                        if (is_simulation_network)
                                                                                                                                                                        {
                                                                                                                                                                            object_type = simulation_network.GetType();
                                                                                                                                                                            properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Network_Simulation>(object_type, simulation_network);
                                                                                                                                                                        }
                                                                                                                                                                        else
                                                                                                                                                                        {
                                                                                                                                                                            // The simulation data group is the last group of
                                                                                                                                                                            // three. After it come four standalone types that
                                                                                                                                                                            // are tested one at a time.
                                                                                                                                                                            Melvofen_Physics_SimulationData simulationData_physics = object_copy as Melvofen_Physics_SimulationData;
                                                                                                                                                                            bool is_simulationData_physics = simulationData_physics != null;
                                                                                                                                                                            if (is_simulationData_physics)
                                                                                                                                                                            {
                                                                                                                                                                                object_type = simulationData_physics.GetType();
                                                                                                                                                                                properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Physics_SimulationData>(object_type, simulationData_physics);
                                                                                                                                                                            }
                                                                                                                                                                            else
                                                                                                                                                                            {
                                                                                                                                                                                Melvofen_CA_SimulationData simulationData_CA = object_copy as Melvofen_CA_SimulationData;
                                                                                                                                                                                bool is_simulationData_CA = simulationData_CA != null;
                                                                                                                                                                                if (is_simulationData_CA)
                                                                                                                                                                                {
                                                                                                                                                                                    object_type = simulationData_CA.GetType();
                                                                                                                                                                                    properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_CA_SimulationData>(object_type, simulationData_CA);
                                                                                                                                                                                }
                                                                                                                                                                                else
                                                                                                                                                                                {
                                                                                                                                                                                    Melvofen_Network_SimulationData simulationData_network = object_copy as Melvofen_Network_SimulationData;
                                                                                                                                                                                    bool is_simulationData_network = simulationData_network != null;
                                                                                                                                                                                    if (is_simulationData_network)
                                                                                                                                                                                    {
                                                                                                                                                                                        object_type = simulationData_network.GetType();
                                                                                                                                                                                        properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Network_SimulationData>(object_type, simulationData_network);
                                                                                                                                                                                    }
                                                                                                                                                                                    else
                                                                                                                                                                                    {
                                                                                                                                                                                        // GroundCellClass is tested before
                                                                                                                                                                                        // Mirivel_Physics_GroundCell. If the latter derives
                                                                                                                                                                                        // from the former, its objects stop here, with
                                                                                                                                                                                        // object_type still set to the exact runtime type.
                                                                                                                                                                                        GroundCellClass ray_network = object_copy as GroundCellClass;
                                                                                                                                                                                        bool is_ray_network = ray_network != null;
                                                                                                                                                                                        if (is_ray_network)
                                                                                                                                                                                        {
                                                                                                                                                                                            object_type = ray_network.GetType();
                                                                                                                                                                                            properties = DeconstructorClass.Get_FieldsAndValues<GroundCellClass>(object_type, ray_network);
                                                                                                                                                                                        }
                                                                                                                                                                                        else
                                                                                                                                                                                        {
                                                                                                                                                                                            Mirivel_Physics_GroundCell culture_physics = object_copy as Mirivel_Physics_GroundCell;
                                                                                                                                                                                            bool is_culture_physics = culture_physics != null;
                                                                                                                                                                                            if (is_culture_physics)
                                                                                                                                                                                            {
                                                                                                                                                                                                object_type = culture_physics.GetType();
                                                                                                                                                                                                properties = DeconstructorClass.Get_FieldsAndValues<Mirivel_Physics_GroundCell>(object_type, culture_physics);
                                                                                                                                                                                            }
                                                                                                                                                                                            else
                                                                                                                                                                                            {
                                                                                                                                                                                                // Melvofen_PathNetwork objects are decomposed like
                                                                                                                                                                                                // every other matched type: their public instance
                                                                                                                                                                                                // fields that carry the required tag, read by
                                                                                                                                                                                                // reflection.
                                                                                                                                                                                                Melvofen_PathNetwork intention_network = object_copy as Melvofen_PathNetwork;
                                                                                                                                                                                                bool is_intention_network = intention_network != null;
                                                                                                                                                                                                if (is_intention_network)
                                                                                                                                                                                                {
                                                                                                                                                                                                    object_type = intention_network.GetType();
                                                                                                                                                                                                    properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_PathNetwork>(object_type, intention_network);
                                                                                                                                                                                                }
                                                                                                                                                                                                else
                                                                                                                                                                                                {
                                                                                                                                                                                                    // Melvofen_Character is the final type in the chain.
                                                                                                                                                                                                    // Any object that matches none of the tests ends up
                                                                                                                                                                                                    // in the else branch below.
                                                                                                                                                                                                    Melvofen_Character ray_physics = object_copy as Melvofen_Character;
                                                                                                                                                                                                    bool is_ray_physics = ray_physics != null;
                                                                                                                                                                                                    if (is_ray_physics)
                                                                                                                                                                                                    {
                                                                                                                                                                                                        object_type = ray_physics.GetType();
                                                                                                                                                                                                        properties = DeconstructorClass.Get_FieldsAndValues<Melvofen_Character>(object_type, ray_physics);
                                                                                                                                                                                                    }
                                                                                                                                                                                                    else
                                                                                                                                                                                                    {
                                                                                                                                                                                                        // An unrecognised object leaves error empty,
                                                                                                                                                                                                        // object_type null and properties empty. No message
                                                                                                                                                                                                        // is produced for such an item. Its effect shows up
                                                                                                                                                                                                        // only through the type check below.
                                                                                                                                                                                                        error = "";
                                                                                                                                                                                                    }
                                                                                                                                                                                                }
                                                                                                                                                                                            }
                                                                                                                                                                                        }
                                                                                                                                                                                    }
                                                                                                                                                                                }
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // firstType is still null until some item has matched a type. An unrecognised
                // first item therefore leaves the next item to become the first. For example,
                // [unknown, physicsAttrs] gives an empty range at {0}, and physicsAttrs' pairs at
                // {1}, with firstType set to that item's type.
                bool isFirstItem = firstType == null;
                if (isFirstItem)
                {
                    // From here on, every later item is compared against this runtime type.
                    firstType = object_type;
                }
                else
                {
                    // Types are compared exactly, so two different subclasses of a common base
                    // still conflict. An unrecognised item after a recognised one also conflicts,
                    // because its null object_type differs from firstType.
                    bool isConflictingType = firstType != object_type;
                    if (isConflictingType)
                    {
                        verbose = false;
                        // Returning null rather than the partial tree means no branches filled for
                        // earlier items reach the caller, even though they were valid.
                        dataTree = null;
                        // The message names both runtime types by concatenation. When the
                        // conflicting item was unrecognised, object_type is null and its place in
                        // the message is left empty. For example, a Physics attributes item
                        // followed by a CA attributes item names those two classes.
                        error = "Multiple types were given to the component. The first type given was " + firstType + ". The current conflicting type is " + object_type + ".";
                        // The method ends at the first conflict. Items after that point are never
                        // unwrapped or inspected, and firstType keeps the first item's type.
                        return dataTree;
                    }
                }
                // This is always true when reached, because verbose is set false only immediately
                // before the early return above.
                bool addProperties = verbose;
                if (addProperties)
                {
                    // Each item's pairs go into their own single-index branch, so for three items
                    // the paths are {0}, {1} and {2}. An unrecognised item passes an empty list
                    // here, so no pairs land under its index.
                    dataTree.AddRange(properties, new GH_Path(new int[]
                    {
                        index
                    }));
                }
                // index advances for every processed item, so the next item's branch path stays
                // equal to its position in the input list.
                index++;
            }
            // When the loop completes, the tree holds one branch per input position that received
            // pairs, firstType holds the common runtime type or null, and error is empty.
            return dataTree;
        }
        /// <summary>
        /// Returns (field name, field value) pairs for the public instance fields of type that pass
        /// the CategoryTagAttribute.HasTag check with PersistMode.Default. Properties and
        /// non-public or static fields are never included. Values are the live field contents, so
        /// reference-type values are the same objects the source holds. DeepCopy in this class
        /// produces a detached copy of such a list.
        /// </summary>
        private static List<Tuple<string, object>> Get_FieldsAndValues<T>(Type type, T attribute)
        {
            List<Tuple<string, object>> list = new List<Tuple<string, object>>();
            // Fields are taken from the type argument, which callers pass as the object's runtime
            // type, rather than from T. The pairs come out in the order this call returns them,
            // and CheckForUpdates compares names in that same index order.
            System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            // Only fields for which HasTag returns true with PersistMode.Default are kept. A type
            // with no such fields gives an empty list, and for GetProperties that looks the same
            // as an unrecognised object.
            foreach (System.Reflection.FieldInfo fieldInfo in fields.Where((System.Reflection.FieldInfo field) => CategoryTagAttribute.HasTag(field, PersistMode.Default)))
            {
                // For a struct field, GetValue returns a boxed copy of the current value. For a
                // class field, it returns a reference to the object the field holds at this
                // moment.
                object value = fieldInfo.GetValue(attribute);
                // The reflected field name becomes the pair's name, and that name is what
                // CheckForUpdates compares.
                Tuple<string, object> tuple = new Tuple<string, object>(fieldInfo.Name, value);
                list.Add(tuple);
            }
            // The returned list is new on every call and is not cached, so each call reflects the
            // object's field values at that moment.
            return list;
        }
        /// <summary>
        /// Returns a fixed label instead of the default type name, whatever the instance.
        /// </summary>
        public override string ToString()
        {
            return "Deconstructor Class";
        }
    }
}
