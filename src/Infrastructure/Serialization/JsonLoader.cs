/*
 * Reads JSON embedded in this assembly and looks up values by loosely matched keys.
 * TryLoadResource parses the resource "json.env.<name>" into a JsonDocument and hands it to the
 * caller, who must dispose it. TryGetTypedElement maps a type's namespace and name suffix to a
 * group key and an enum key, then walks those two levels of the element down to an object.
 * TryDeserializeProperty deserializes one matched property. All lookups go through TryGetProperty,
 * which compares keys after DataHandling.ToAlphanumericKey, so case, spaces and punctuation do not
 * matter.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Reflection;
using BellaNex.Infrastructure.Serialization;

// Load Data from Json bloc
internal class JsonLoader
{
    /// <summary>
    /// Returns false with a null document both when the resource is missing and when reading or
    /// parsing throws.
    /// </summary>
    public static bool TryLoadResource(string resourceName, out JsonDocument jsonReader)
    {
        try
        {
            string fullResourceName = "json.env." + resourceName;
            Assembly assembly = Assembly.GetExecutingAssembly();

            using (Stream stream = assembly.GetManifestResourceStream(fullResourceName))
            {
                if (stream == null)
                {
                    jsonReader = null;
                    return false;
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    string jsonString = reader.ReadToEnd();
                    jsonReader = JsonDocument.Parse(jsonString);
                    return true;
                }
            }
        }
        catch
        {
            jsonReader = null;
            return false;
        }
    }

    internal static bool TryGetTypedElement(JsonElement element, Type type, out JsonElement cachedEnumSchema, out string schemaLabel)
    {
        cachedEnumSchema = default;
        // The label falls back to the type's full name, or to "executing-enum" for a null type. It
        // becomes "Group.EnumName" once the type resolves, even if the lookup then fails.
        schemaLabel = type?.FullName ?? "executing-enum";
        string enumNamespace;
        string enumName;
        if (TryResolveEnumTarget(type, out enumNamespace, out enumName))
        {
            schemaLabel = string.Concat(enumNamespace, ".", enumName);
            JsonElement schemaCollection;
            // For namespace "Melvofen_Physics_ST" and a name ending "_ArraySpacing_TBDFormat",
            // this reads element["Physics"]["ArraySpacingTypes"]. It succeeds only if that value
            // is a JSON object.
            if (TryGetProperty(element, enumNamespace, out schemaCollection) &&
                TryGetProperty(schemaCollection, enumName, out cachedEnumSchema) &&
                cachedEnumSchema.ValueKind == JsonValueKind.Object)
            {
                return true;
            }
        }

        return false;
    }

    internal static bool TryDeserializeProperty<T>(JsonElement element, string key, out T value)
    {
        JsonElement propertyElement;
        if (TryGetProperty(element, key, out propertyElement))
        {
            try
            {
                // A value that cannot be converted to T makes the call return false with default
                // instead of throwing.
                value = JsonSerializer.Deserialize<T>(propertyElement);
                return true;
            }
            catch
            {
                value = default;
                return false;
            }
        }
        else
        {
            value = default;
            return false;
        }
    }

    private static bool TryResolveEnumTarget(Type type, out string enumNamespace, out string enumName)
    {
        enumNamespace = null;
        enumName = null;
        if (type == null)
        {
            return false;
        }

        string enumNamespacechainId = type.Namespace;
        // Only these three namespaces map to a group key, and any other namespace returns false.
        switch (enumNamespacechainId)
        {
            case "Melvofen_Network_ST":
                enumNamespace = "Network";
                break;
            case "Melvofen_Physics_ST":
                enumNamespace = "Physics";
                break;
            case "Melvofen_Weightings_ST":
                enumNamespace = "Weightings";
                break;
            default:
                return false;
        }

        // Suffixes are compared by ordinal and the first match wins. A type with none of them
        // returns false, even though enumNamespace is already set.
        if (type.Name.EndsWith("_AgentType_PreFormat", StringComparison.Ordinal))
        {
            enumName = "AgentTypeConstructionOptions";
        }
        else if (type.Name.EndsWith("_ArraySpacing_TBDFormat", StringComparison.Ordinal))
        {
            enumName = "ArraySpacingTypes";
        }
        else if (type.Name.EndsWith("_TypeDiff_PreFormat", StringComparison.Ordinal))
        {
            enumName = "TypeDifferentiation";
        }

        return enumName != null;
    }

    // Retrieve the property from Json that matches the provided key
    private static bool TryGetProperty(JsonElement element, string key, out JsonElement propertyElement)
    {
        // input Key is sanitized from format declaration to json result
        string sanitizedKey = DataHandling.ToAlphanumericKey(key);
        // An element that is not an object never matches. If several property names normalize to
        // the same key, such as "Agent-Type" and "agenttype", the first in document order is
        // returned.
        if (element.ValueKind == JsonValueKind.Object)
        {
            foreach (JsonProperty property in element.EnumerateObject())
            {
                if (DataHandling.ToAlphanumericKey(property.Name) == sanitizedKey)
                {
                    propertyElement = property.Value;
                    return true;
                }
            }
        }
        propertyElement = default;
        return false;
    }
}
