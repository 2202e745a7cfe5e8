using System;
using System.Reflection;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
sealed class CategoryTagAttribute : Attribute
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly PersistMode _tag;

    public CategoryTagAttribute(PersistMode tag) => _tag = tag;

    //Returns which tag it is attached to
    public PersistMode Tag => _tag;
    /// <summary>
    /// Looks up the CategoryTag on a field. A field with no tag never matches, whatever tag is
    /// asked for.
    /// </summary>
    internal static bool HasTag(FieldInfo field, PersistMode tag)
    {
        var attr = field.GetCustomAttribute<CategoryTagAttribute>();
        return attr is not null && attr.Tag == tag;

    }

}

// Persistence modes carried by the field attributes (CategoryTag, FieldKey).
internal enum PersistMode
{
}

internal enum PersistMode2
{
    Default2
}
