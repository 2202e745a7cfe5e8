namespace BellaNex.Domain.Physics;

/// <summary>
/// Names of the physics ground as it is shown to the user.
/// </summary>
internal static class Melvofen_Physics_GroundMesh_Goo
{
    // the text the older ground cell (CustomObjectClasses/Mirivel_Physics_GroundCell.cs) shows
    internal const string constMelvofen_Physics_Ground_Goo_Name = "P.Ground";
}
