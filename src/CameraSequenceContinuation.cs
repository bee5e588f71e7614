/// <summary>
/// Names three camera-sequence continuation options; default-initialized values read as Auto.
/// </summary>
public enum CameraSequenceContinuation
{
    Auto,
    AutoWithGate,
    Manual
}
