/// <summary>
/// Two trigger moments, enter or exit; OnEnter is the zero default.
/// </summary>
public enum EnterTriggerType
{
    OnEnter,
    OnExit
}
