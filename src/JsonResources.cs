/*
 * Reads JSON embedded in this assembly and searches parsed JSON for a property by a normalized
 * name. TryLoadJsonResource builds the manifest resource name, parses the stream and reports
 * failure through its return value instead of throwing. TryFindProperty then walks a JsonElement
 * depth-first through objects and arrays. It compares names after passing both sides through
 * DataHandling.NormalizeKey and deserializes the first match to T.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using BellaNex.Archive.v1._1._0.Utilities;

internal class JsonResources
{
    /// <summary>
    /// Safely attempts to parse an embedded JSON resource with the given name.
    /// </summary>
    public static bool TryLoadJsonResource(string relativeFilePath, out JsonDocument jsonDoc)
    {
        try
        {
            var assembly = Assembly.GetExecutingAssembly();
            // For example, "Config.settings.json" becomes "BellaNex.Config.settings.json".
            string resourceName = $"BellaNex.{relativeFilePath}";
            Stream stream = assembly.GetManifestResourceStream(resourceName);

            if (stream == null)
            {
                jsonDoc = null;
                return false;
            }
            
            // The using blocks dispose both reader and stream; the returned JsonDocument is
            // disposable and belongs to the caller.
            using (stream)
            using (StreamReader reader = new StreamReader(stream))
            {
                string json = reader.ReadToEnd();
                jsonDoc = JsonDocument.Parse(json);
                return true;
            }
        }
        catch
        {
            // Any exception, such as malformed JSON, ends here with false and a null document.
            jsonDoc = null;
            return false;
        }
    }

    internal static bool TryFindProperty<T>(JsonElement root, string propertyName, out T value)
    {
        // Normalize the search name once
        string normalizedSearch = DataHandling.NormalizeKey(propertyName);

        switch (root.ValueKind)
        {
            // Each property's own name is checked before its value is searched, so an earlier
            // subtree wins over later siblings: searching "id" in {"a":{"id":1},"id":2} yields 1.
            case JsonValueKind.Object:
                // Search children first
                foreach (var property in root.EnumerateObject())
                {
                    // Direct match on normalized property name
                    if (DataHandling.NormalizeKey(property.Name) == normalizedSearch)
                    {
                        // A value that cannot convert to T throws from Deserialize, which this
                        // method does not catch.
                        value = JsonSerializer.Deserialize<T>(property.Value);
                        return true;
                    }

                    // Recurse into children
                    if (TryFindProperty(property.Value, propertyName, out value))
                        return true;
                }
                // Scalar values fall through to the not-found result.
                break;
            case JsonValueKind.Array:
                foreach (var element in root.EnumerateArray())
                {
                    if (TryFindProperty(element, propertyName, out value))
                        return true;
                }
                break;
        }

        value = default;
        return false;
    }
}
