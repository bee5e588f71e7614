/// <summary>
/// A Trigger that fires when it is shot or hit.
/// </summary>
public class HitTrigger : Trigger
{
}
