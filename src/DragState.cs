/// <summary>
/// Drag state: not yet set, or horizontal, or vertical.
/// </summary>
internal enum DragState
{
    UNSET,
    HORIZONTAL,
    VERTICAL
}
