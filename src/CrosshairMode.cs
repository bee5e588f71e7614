/// <summary>
/// Three crosshair display modes; a default-initialized value is MouseCursor, zero.
/// </summary>
public enum CrosshairMode
{
    MouseCursor,
    Crosshair,
    Hidden
}
