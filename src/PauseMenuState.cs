/// <summary>
/// Four pause-menu states; Disabled is zero, so unset fields start Disabled.
/// </summary>
public enum PauseMenuState { Disabled, Paused, Win, Dead }
