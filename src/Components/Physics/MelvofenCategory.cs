namespace BellaNex.Components.Physics;

/// <summary>
/// The ribbon tab of the components.
/// </summary>
internal static class General
{
    // the tab the other physics components use
    internal const string Melvofen = "BellaNex";
}

/// <summary>
/// The ribbon groups of the components.
/// </summary>
internal static class MelvofenCategory
{
    /// <summary>
    /// Same text as the subcategory that the physics components pass to their base constructor.
    /// </summary>
    internal const string Physics = "Physics";
}
