namespace BellaNex.Components.Common
{
    // The element picker's selection session: a new selection, adding to it, or removing from it
    // (SelectMelvofenElement's StartNewSelection, StartAddSelection, StartRemoveSelection).
    internal enum SelectionMode
    {
        New = 0,
        Add = 1,
        Remove = 2
    }
}
