/// <summary>
/// Direction of a drag gesture, with None for no drag.
/// </summary>
public enum DragDirection
{
    None,
    Left,
    Right,
    Up,
    Down,
}
