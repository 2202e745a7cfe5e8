/*
 * Turns simulation and defaults objects, and Grasshopper data, into trees of name/value pairs and
 * output trees. GetProperties unwraps each Grasshopper item and reads its tagged fields by
 * reflection into one branch per item; all items must share the first item's type. DeepCopy and
 * CheckForUpdates let a caller keep a snapshot of such a name/value list and compare it with the
 * next run's list by string form. ConvertOutput turns a single field value into a DataTree<object>
 * for one output. StructureToList flattens an input structure into the flat list that
 * GetProperties expects, dropping nulls.
 */
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using BellaNex.Infrastructure.Diagnostics;
using System.Collections;
using System.Reflection;

namespace BellaNex.Domain.Common;

/// <summary>
/// Holds only static helpers and no state, so calls don't depend on each other's order; the caller
/// carries any snapshot between runs.
/// </summary>
public class DeconstructorClass
{
    #region Just-In-Time Method: Deconstruct Inputs for Instance Update Component

    /// <summary>
    /// Builds a new list with the same names, in the same order, and values copied through
    /// DeepCopyObject, so the copy is only as deep as that method makes it. A null list throws when
    /// the foreach starts.
    /// </summary>
    public static List<Tuple<string, object>> DeepCopy(List<Tuple<string, object>> initList)
    {
        var newList = new List<Tuple<string, object>>();
        foreach (var part in initList)
        {
            string name = part.Item1;
            object value = DeepCopyObject(part.Item2);
            newList.Add(new Tuple<string, object>(name, value));
        }
        return newList;
    }

    /// <summary>
    /// The case order matters: ICloneable is tested first, so any cloneable value, arrays included,
    /// uses its own Clone, and an array's Clone copies only the array, not its items. A null source
    /// gives null.
    /// </summary>
    private static object DeepCopyObject(object source)
    {
        if (source == null) { return null; }

        // Handle ICloneable
        switch (source)
        {
            case ICloneable cloneable:
                return cloneable.Clone();
            // Makes a new list holding the same item references, so items are not copied
            // themselves, unlike dictionary values below.
            case List<object> list:
                return new List<object>(list);
            case Dictionary<string, object> dict:
                var newDict = new Dictionary<string, object>();
                foreach (var kvp in dict)
                {
                    // Each value is copied recursively, so nested Dictionary<string, object>
                    // values become new dictionaries all the way down, while the keys are reused
                    // as they are.
                    newDict[kvp.Key] = DeepCopyObject(kvp.Value);
                }
                return newDict;
            // Any other object comes back as the same reference, so the snapshot and the source
            // share it; a boxed value type is returned as the same box.
            default:
                return source;
        }
    }

    /// <summary>
    /// Returns true when the snapshot is null or empty, when the counts differ, or when the first
    /// differing position has another name or another string form of its unwrapped value. The
    /// comparison goes by position, so the same pairs in another order count as a change. newList
    /// must not be null once oldList has items. Example: old [("A", a goo holding true)] and new
    /// [("A", true)] unwrap to true and true, both print "True", and the method returns false.
    /// </summary>
    public static bool CheckForUpdates(List<Tuple<string, object>> oldList, List<Tuple<string, object>> newList)
    {
        bool needsUpdate = false;

        // if the Lists are null OR the old list is empty, it means it is a first-time run (and object has not been constructed yet)
        // hence, no need to proceed -> reset
        if (oldList == null || oldList.Count == 0) { return needsUpdate = true; }

        // if the counts differ, case issue + prevents index out of bounds exception below
        if (oldList.Count != newList.Count) { return needsUpdate = true; }

        // The counts are equal here, so indexing both lists with i stays in range.
        for (int i = 0; i < newList.Count; i++)
        {
            string oldName = oldList[i].Item1;
            string newName = newList[i].Item1;

            // Check if the property names differ first (should rarely happen if logic remains static)
            if (oldName != newName)
            {
                needsUpdate = true;
                break;
            }

            // Both sides are unwrapped first, so a goo and the plain value it holds compare as
            // equal. Two nulls give null == null and match, while null against a value differs.
            // Objects that don't override ToString print their type name, so two such values of
            // the same type always match here.
            if (UnwrapGhGoo(oldList[i].Item2)?.ToString() != UnwrapGhGoo(newList[i].Item2)?.ToString())
            {
                needsUpdate = true;
                break;
            }
        }
        return needsUpdate;
    }

    /// <summary>
    /// ScriptVariable gives the value that the goo holds. Anything that is not a goo, null
    /// included, passes through unchanged.
    /// </summary>
    internal static object UnwrapGhGoo(object value)
    {
        if (value is IGH_Goo goo)
        {
            return goo.ScriptVariable(); // This gets the underlying .NET object (e.g., bool)
        }
        return value;
    }
    #endregion

    #region Just-In-Time Method: Attributes Inputs Structure & Values Conversion Helper Methods:

    /// <summary>
    /// Walks the branches in the order the structure lists them and keeps every non-null item, so
    /// the paths are lost. Example: {0}:[a, null] and {1}:[b] give [a, b]. The result has no nulls,
    /// which GetProperties relies on, since it calls ScriptVariable on each element.
    /// </summary>
    public static List<IGH_Goo> StructureToList(GH_Structure<IGH_Goo> inputStructure)
    {
        List<IGH_Goo> resultList = new();
        foreach (var branch in inputStructure.Branches)
        {
            foreach (var input in branch)
            {
                if (input != null)
                {
                    resultList.Add(input);
                }
            }
        }
        return resultList;
    }

    #endregion
    
    #region Just-In-Time Method: Attributes Inputs Structure & Values Conversion Helper Methods:

    /// <summary>
    /// Converts one field value into the tree of one output: a tree of curves, points, texts, integers, numbers or
    /// intervals keeps its paths, a list gives its items on {0} (an inner list on {0;i}), anything else is one item on {0}.
    /// </summary>
    public static DataTree<object> ConvertOutput(object value, Logger log, out string error)
    {
        // Error starts as null, so null after the call means success; only the unsupported-tree
        // case sets it.
        error = null;
        DataTree<object> conversionMatrix = new();
        // The typed DataTree cases must come before IGH_DataTree, and string must come before
        // IEnumerable, because a string would otherwise be enumerated as characters.
        switch (value)
        {
            // A null value gives an empty tree with no error, and the conversion is still logged.
            case null:
                break;
            case DataTree<Curve> curves:
                ConvertCurveStructure(curves, ref conversionMatrix);
                break;
            case DataTree<Point3d> points:
                ConvertPoint3dStructure(points, ref conversionMatrix);
                break;
            case DataTree<string> texts:
                ConvertStringStructure(texts, ref conversionMatrix);
                break;
            case DataTree<int> integers:
                ConvertIntegerStructure(integers, ref conversionMatrix);
                break;
            case DataTree<double> numbers:
                ConvertDoubleStructure(numbers, ref conversionMatrix);
                break;
            case DataTree<Interval> intervals:
                ConvertIntervalStructure(intervals, ref conversionMatrix);
                break;
            // A tree of any other item type returns early with an empty tree and the error
            // message, and nothing is logged.
            case IGH_DataTree tree:
                error = $"The tree of type {tree.GetType().Name} cannot be deconstructed.";
                return conversionMatrix;
            case string text:
                conversionMatrix.Add(text, new GH_Path(0));
                break;
            // Handles lists and other enumerables, a dictionary included, whose key/value pairs
            // then go to {0}. Plain items go to {0}, and each inner enumerable gets its own path
            // {0;i}, with i counting only inner lists. Example: [1, [2, 3], 4, [5]] gives {0}:[1,
            // 4], {0;0}:[2, 3] and {0;1}:[5]. Only one level is split: anything nested deeper is
            // added as a whole object.
            case IEnumerable items:
                int innerIndex = 0;
                foreach (object item in items)
                {
                    if (item is IEnumerable innerItems && item is not string)
                    {
                        GH_Path innerPath = new GH_Path(0, innerIndex++);
                        // EnsurePath creates the branch before any items are added, so an empty
                        // inner list still appears as an empty path {0;i}.
                        conversionMatrix.EnsurePath(innerPath);
                        foreach (object innerItem in innerItems)
                        {
                            conversionMatrix.Add(innerItem, innerPath);
                        }
                    }
                    else
                    {
                        // Null items are added here as well, unlike in the tree converters below,
                        // which drop nulls for curves and strings.
                        conversionMatrix.Add(item, new GH_Path(0));
                    }
                }
                break;
            default:
                conversionMatrix.Add(value, new GH_Path(0));
                break;
        }
        // The logger is optional. DataCount counts items across all branches, so an empty inner
        // path adds nothing to it.
        log?.Log($"Converted {value?.GetType().Name ?? "null"} into {conversionMatrix.DataCount} item(s)", nameof(ConvertOutput));
        return conversionMatrix;
    }

    /// <summary>
    /// Copies each branch to the same path and skips null curves. A path appears in the result only
    /// once an item is added, so a branch that is empty or holds only nulls disappears from the
    /// output. The same holds for every tree converter below.
    /// </summary>
    private static void ConvertCurveStructure(DataTree<Curve> attributeInput_Level3, ref DataTree<object> conversionMatrix)
    {
        foreach (var path in attributeInput_Level3.Paths)
        {
            List<Curve> branch = attributeInput_Level3.Branch(path);
            Curve currentValue = null; // initialize
            foreach (var pathValue in branch)
            {
                currentValue = pathValue; // assign to current
                if (currentValue != null)
                {
                    conversionMatrix.Add(currentValue, path);
                }
            }
        }
    }

    /// <summary>
    /// Skips points equal to Point3d.Unset and keeps all other points, the origin included, each on
    /// its source path.
    /// </summary>
    private static void ConvertPoint3dStructure(DataTree<Point3d> attributeInput_Level3, ref DataTree<object> conversionMatrix)
    {
        foreach (var path in attributeInput_Level3.Paths)
        {
            List<Point3d> branch = attributeInput_Level3.Branch(path);
            Point3d currentValue = new Point3d(); // initialize
            foreach (var pathElement in branch)
            {
                currentValue = pathElement;
                if (currentValue != Point3d.Unset)
                {
                    conversionMatrix.Add(currentValue, path);
                }
            }
        }
    }
    /// <summary>
    /// Skips null strings but keeps empty ones, so a branch of only nulls leaves no path in the
    /// result.
    /// </summary>
    private static void ConvertStringStructure(DataTree<string> attributeInput_Level3, ref DataTree<object> conversionMatrix)
    {
        foreach (var path in attributeInput_Level3.Paths)
        {
            List<string> branch = attributeInput_Level3.Branch(path);
            string currentValue = null; // initialize
            foreach (var pathValue in branch)
            {
                if (pathValue != null)
                {
                    currentValue = pathValue; // string can be NULL Value
                    conversionMatrix.Add(currentValue, path);
                }
            }
        }
    }

    /// <summary>
    /// Every integer is kept and boxed into the object tree; an int can't be null, so nothing is
    /// filtered here.
    /// </summary>
    private static void ConvertIntegerStructure(DataTree<int> attributeInput_Level3, ref DataTree<object> conversionMatrix)
    {
        foreach (var path in attributeInput_Level3.Paths)
        {
            List<int> branch = attributeInput_Level3.Branch(path);
            int currentValue = new int(); // initialize
            foreach (var pathElement in branch)
            {
                currentValue = pathElement;
                conversionMatrix.Add(currentValue, path);
            }
        }
    }

    /// <summary>
    /// Every number is kept, whatever its value, with no filtering.
    /// </summary>
    private static void ConvertDoubleStructure(DataTree<double> attributeInput_Level3, ref DataTree<object> conversionMatrix)
    {
        foreach (var path in attributeInput_Level3.Paths)
        {
            List<double> branch = attributeInput_Level3.Branch(path);
            double currentValue = new double(); // initialize
            foreach (var pathValue in branch)
                {
                    currentValue = pathValue;
                    conversionMatrix.Add(currentValue, path);
                }
            }
        }

    /// <summary>
    /// Every interval is kept as it is, on the same path.
    /// </summary>
    private static void ConvertIntervalStructure(DataTree<Interval> attributeInput_Level3, ref DataTree<object> conversionMatrix)
    {
        foreach (var path in attributeInput_Level3.Paths)
        {
            List<Interval> branch = attributeInput_Level3.Branch(path);
            Interval currentValue = new(); // initialize
            foreach (var pathValue in branch)
            {
                currentValue = pathValue;
                conversionMatrix.Add(currentValue, path);
            }
        }
    }
    #endregion

    #region GetProperties Methods
    /// <summary>
    /// Gives one branch {position} per element, holding that element's (field name, value) pairs.
    /// firstType comes from the first element that matches a case. Once an element of another type
    /// is seen, doNotAdd stays set, so that element and all later ones are left out, even ones of
    /// the first type, and error holds the last mismatch. Example: [A, A, B, A] gives {0} and {1}
    /// for the two A elements, element 2 sets the error, and element 3 is skipped. Elements must
    /// not be null.
    /// </summary>
    public static DataTree<Tuple<string, object>> GetProperties(List<IGH_Goo> classInputList, out Type firstType, out string error)
    {
        object propValue;
        List<Tuple<string, object>> propList;
        Type type;

        DataTree<Tuple<string, object>> conversionMatrix = new();
        int position = 0;
        firstType = null;
        bool doNotAdd = false;
        error = string.Empty;

        foreach (var element in classInputList)
        {
            // Unwraps the goo, so the switch matches the plain object that it wraps.
            propValue = element.ScriptVariable();
            // The first matching case wins, so if one listed type derives from one listed earlier,
            // the earlier case takes it. Each case only supplies the runtime type and the
            // instance; GetPropertyNames does the reading.
            switch (propValue)
            {
                case BellaNex.Defaults.Physics.Melvofen_Physics_AttributesDefaults physicsAttributes:
                    type = physicsAttributes.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Physics.Melvofen_Physics_AttributesDefaults>(type, physicsAttributes);
                    break;
                case BellaNex.Defaults.CA.Melvofen_CA_AttributesDefaults CA_attributes:
                    type = CA_attributes.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.CA.Melvofen_CA_AttributesDefaults>(type, CA_attributes);
                    break;
                case BellaNex.Defaults.Network.Melvofen_Network_AttributesDefaults network_attributes:
                    type = network_attributes.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Network.Melvofen_Network_AttributesDefaults>(type, network_attributes);
                    break;

                case BellaNex.Defaults.Physics.Melvofen_Physics_BehaviorDefaults physicsBehavior:
                    type = physicsBehavior.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Physics.Melvofen_Physics_BehaviorDefaults>(type, physicsBehavior);
                    break;
                case BellaNex.Defaults.CA.Melvofen_CA_BehaviorDefaults CA_behavior:
                    type = CA_behavior.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.CA.Melvofen_CA_BehaviorDefaults>(type, CA_behavior);
                    break;
                case BellaNex.Defaults.Network.Melvofen_Network_BehaviorDefaults network_behavior:
                    type = network_behavior.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Network.Melvofen_Network_BehaviorDefaults>(type, network_behavior);
                    break;

                case BellaNex.Defaults.Physics.Melvofen_Physics_MilieuDefaults physicsMilieu:
                    type = physicsMilieu.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Physics.Melvofen_Physics_MilieuDefaults>(type, physicsMilieu);
                    break;
                case BellaNex.Defaults.CA.Melvofen_CA_MilieuDefaults CA_milieu:
                    type = CA_milieu.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.CA.Melvofen_CA_MilieuDefaults>(type, CA_milieu);
                    break;
                case BellaNex.Defaults.Network.Melvofen_Network_MilieuDefaults network_milieu:
                    type = network_milieu.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Network.Melvofen_Network_MilieuDefaults>(type, network_milieu);
                    break;

                case BellaNex.Defaults.Physics.Melvofen_Physics_SimulationDefaults physicsSimulation:
                    type = physicsSimulation.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Physics.Melvofen_Physics_SimulationDefaults>(type, physicsSimulation);
                    break;
                case BellaNex.Defaults.CA.Melvofen_CA_SimulationDefaults CA_simulation:
                    type = CA_simulation.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.CA.Melvofen_CA_SimulationDefaults>(type, CA_simulation);
                    break;
                case BellaNex.Defaults.Network.Melvofen_Network_SimulationDefaults network_simulation:
                    type = network_simulation.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Network.Melvofen_Network_SimulationDefaults>(type, network_simulation);
                    break;

                case BellaNex.Defaults.Physics.Melvofen_Physics_SociabilityDefaults physicsSociability:
                    type = physicsSociability.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Physics.Melvofen_Physics_SociabilityDefaults>(type, physicsSociability);
                    break;
                case BellaNex.Defaults.CA.Melvofen_CA_SociabilityDefaults CA_sociability:
                    type = CA_sociability.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.CA.Melvofen_CA_SociabilityDefaults>(type, CA_sociability);
                    break;
                case BellaNex.Defaults.Network.Melvofen_Network_SociabilityDefaults network_sociability:
                    type = network_sociability.GetType();
                    propList = GetPropertyNames<BellaNex.Defaults.Network.Melvofen_Network_SociabilityDefaults>(type, network_sociability);
                    break;

                case BellaNex.Domain.Physics.Melvofen_Physics_AgentInstance physicsAgentInstance:
                    type = physicsAgentInstance.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_AgentInstance>(type, physicsAgentInstance);
                    break;
                case BellaNex.Domain.CA.Melvofen_CA_AgentInstance CA_agentInstance:
                    type = CA_agentInstance.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.CA.Melvofen_CA_AgentInstance>(type, CA_agentInstance);
                    break;
                case BellaNex.Domain.Network.Melvofen_Network_AgentInstance network_agentInstance:
                    type = network_agentInstance.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Network.Melvofen_Network_AgentInstance>(type, network_agentInstance);
                    break;

                case BellaNex.Domain.Physics.Melvofen_Physics_AgentCharacteristics physicsAgentCharacteristics:
                    type = physicsAgentCharacteristics.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_AgentCharacteristics>(type, physicsAgentCharacteristics);
                    break;
                case BellaNex.Domain.CA.Melvofen_CA_AgentCharacteristics CA_agentCharacteristics:
                    type = CA_agentCharacteristics.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.CA.Melvofen_CA_AgentCharacteristics>(type, CA_agentCharacteristics);
                    break;
                case BellaNex.Domain.Network.Melvofen_Network_AgentCharacteristics network_agentcharacteristics:
                    type = network_agentcharacteristics.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Network.Melvofen_Network_AgentCharacteristics>(type, network_agentcharacteristics);
                    break;

                case BellaNex.Domain.Physics.Melvofen_Physics_AgentState physicsAgentState:
                    type = physicsAgentState.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_AgentState>(type, physicsAgentState);
                    break;
                case BellaNex.Domain.CA.Melvofen_CA_AgentState CA_agentState:
                    type = CA_agentState.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.CA.Melvofen_CA_AgentState>(type, CA_agentState);
                    break;
                case BellaNex.Domain.Network.Melvofen_Network_AgentState network_agentState:
                    type = network_agentState.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Network.Melvofen_Network_AgentState>(type, network_agentState);
                    break;

                case BellaNex.Domain.Physics.Melvofen_Physics_AgentHistory physicsAgentHistory:
                    type = physicsAgentHistory.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_AgentHistory>(type, physicsAgentHistory);
                    break;
                case BellaNex.Domain.CA.Melvofen_CA_AgentHistory CA_agentHistory:
                    type = CA_agentHistory.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.CA.Melvofen_CA_AgentHistory>(type, CA_agentHistory);
                    break;
                case BellaNex.Domain.Network.Melvofen_Network_AgentHistory network_agentHistory:
                    type = network_agentHistory.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Network.Melvofen_Network_AgentHistory>(type, network_agentHistory);
                    break;

                case BellaNex.Domain.Physics.Melvofen_Physics_AgentType physicsAgentType:
                    type = physicsAgentType.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_AgentType>(type, physicsAgentType);
                    break;
                case BellaNex.Domain.CA.Melvofen_CA_AgentType CA_agentType:
                    type = CA_agentType.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.CA.Melvofen_CA_AgentType>(type, CA_agentType);
                    break;
                case BellaNex.Domain.Network.Melvofen_Network_AgentType network_agentType:
                    type = network_agentType.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Network.Melvofen_Network_AgentType>(type, network_agentType);
                    break;

                case BellaNex.Domain.Physics.Melvofen_Physics_Environment physicsEnvironment:
                    type = physicsEnvironment.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_Environment>(type, physicsEnvironment);
                    break;
                case BellaNex.Domain.CA.Melvofen_CA_Environment CA_environment:
                    type = CA_environment.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.CA.Melvofen_CA_Environment>(type, CA_environment);
                    break;
                case BellaNex.Domain.Network.Melvofen_Network_Environment network_environment:
                    type = network_environment.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Network.Melvofen_Network_Environment>(type, network_environment);
                    break;

                case BellaNex.Domain.Physics.Melvofen_Physics_Program physicsProgram:
                    type = physicsProgram.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_Program>(type, physicsProgram);
                    break;
                case BellaNex.Domain.CA.Melvofen_CA_Program CA_program:
                    type = CA_program.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.CA.Melvofen_CA_Program>(type, CA_program);
                    break;
                case BellaNex.Domain.Network.Melvofen_Network_Program network_program:
                    type = network_program.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Network.Melvofen_Network_Program>(type, network_program);
                    break;

                case BellaNex.Domain.Physics.Melvofen_Physics_Simulation physicsSettings:
                    type = physicsSettings.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_Simulation>(type, physicsSettings);
                    break;
                case BellaNex.Domain.CA.Melvofen_CA_Simulation CA_settings:
                    type = CA_settings.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.CA.Melvofen_CA_Simulation>(type, CA_settings);
                    break;
                case BellaNex.Domain.Network.Melvofen_Network_Simulation network_settings:
                    type = network_settings.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Network.Melvofen_Network_Simulation>(type, network_settings);
                    break;

                case BellaNex.Domain.Physics.Melvofen_Physics_SimulationData physicsSimData:
                    type = physicsSimData.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_SimulationData>(type, physicsSimData);
                    break;
                case BellaNex.Domain.CA.Melvofen_CA_SimulationData CA_settingsData:
                    type = CA_settingsData.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.CA.Melvofen_CA_SimulationData>(type, CA_settingsData);
                    break;
                case BellaNex.Domain.Network.Melvofen_Network_SimulationData network_settingsData:
                    type = network_settingsData.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Network.Melvofen_Network_SimulationData>(type, network_settingsData);
                    break;

                case GroundCellClass CA_cell:
                    type = CA_cell.GetType();
                    propList = GetPropertyNames<GroundCellClass>(type, CA_cell);
                    break;
                case BellaNex.Domain.Physics.Melvofen_Physics_GroundCell physicsCell:
                    type = physicsCell.GetType();
                    propList = GetPropertyNames<BellaNex.Domain.Physics.Melvofen_Physics_GroundCell>(type, physicsCell);
                    break;

                case Melvofen_PathNetwork network_pathNetwork:
                    type = network_pathNetwork.GetType();
                    propList = GetPropertyNames<Melvofen_PathNetwork>(type, network_pathNetwork);
                    break;

                case Melvofen_Character character:
                    type = character.GetType();
                    propList = GetPropertyNames<Melvofen_Character>(type, character);
                    break;

                case Melvofen_Ruleset ruleset:
                    type = ruleset.GetType();
                    propList = GetPropertyNames<Melvofen_Ruleset>(type, ruleset);
                    break;

                case Melvofen_ExternalData externalData:
                    type = externalData.GetType();
                    propList = GetPropertyNames<Melvofen_ExternalData>(type, externalData);
                    break;
                // An unknown type or a null script value stops the whole loop. The tree built from
                // the earlier elements is returned together with the error.
                default:
                    error = "The first item in your inputted Struct list is null, or input type does not fit defined library types.";
                    return conversionMatrix;
            }
            // Only the first element that gets here fixes the expected type; later ones are
            // compared against it by exact type, not by assignability.
            if (firstType == null)
            {
                firstType = type;
            }
            else if (firstType != type)
            {
                error = $"The inputted {firstType} of element 0 in your Struct list does not match the current {type} (element {position + 1} counting from 0) in your Struct list.";
                doNotAdd = true;
            }
            if (!doNotAdd)
            {
                // Adds each pair as one item on the path {position}, where position is the
                // element's index in the input list, so branches follow the input order.
                conversionMatrix.AddRange(propList, new GH_Path(position));
            }
            position++;
        }

        return conversionMatrix;
    }

    /// <summary>
    /// Reads fields, not properties, both public and non-public, keeping only those that
    /// FieldKeyAttribute.HasKey accepts for PersistMode2.Default2. Reflection on the type doesn't
    /// return private fields declared in base classes. The output follows the order GetFields
    /// gives, and CheckForUpdates compares these lists by position.
    /// </summary>
    private static List<Tuple<string, object>> GetPropertyNames<T>(Type typeOne, T classInputList)
    {
        object value;
        List<Tuple<string, object>> propList = new();
        var props = typeOne.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        foreach (var prop in props.Where(x => FieldKeyAttribute.HasKey(x, PersistMode2.Default2)))
        {
            value = prop.GetValue(classInputList);
            // AgentStatus values are replaced with their display text, so the output and later
            // string comparisons see that text instead of the enum value.
            if (value is AgentStatus status)
            {
                value = StateTextExtensions.ToDisplayText(status);
            }
            var item = new Tuple<string, object>(prop.Name, value);
            propList.Add(item);
        }
        return propList;
    }

    #endregion

    /// <summary>
    /// Returns an empty string, so the class prints as nothing wherever its instance is shown as
    /// text.
    /// </summary>
    public override string ToString()
    {
        return "";
    }
}
