/// <summary>
/// Three camera-sequence control modes; an unset field defaults to Free, value zero.
/// </summary>
public enum CameraSequenceControlMode
{
    Free,

    HoldFire,

    Cinematic
}
