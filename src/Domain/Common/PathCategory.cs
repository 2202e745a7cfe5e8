namespace BellaNex.Domain.Common;

/// <summary>
/// Where along a path the sampled segments lie (evenly spread, around the middle, from the start, from the end),
/// and the level a ratio is classified into.
/// </summary>
internal enum PathCategory
{
    ZeroOne,
    Half,
    Zero,
    One,
    /// <summary>
    /// From None onward the members name ratio levels, not sample placement.
    /// </summary>
    None,
    Primary,
    Secondary,
    Tertiary
}
