/*
 * Calls the Triggered action when FireTrigger is called, optionally only the first time. It also
 * draws a scene-view icon that turns yellow when selected.
 */
using System;
using UnityEngine;

public class Trigger : MonoBehaviour
{
    [SerializeField]
    [Tooltip("If true, the trigger signals 'Triggered' only once.")]
    private bool _singleTrigger;

    private bool _hasBeenTriggered;

    /// <summary>
    /// Triggered is a public field, not an event, so outside code can also assign or invoke it
    /// directly.
    /// </summary>
    public Action Triggered;

    public bool HasBeenTriggered => _hasBeenTriggered;
    
    public void FireTrigger()
    {
        // _hasBeenTriggered is set on every allowed call, so HasBeenTriggered reports any past
        // firing whether or not single-trigger is on.
        if (_hasBeenTriggered && _singleTrigger) return;

        _hasBeenTriggered = true;
        Triggered?.Invoke();
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "icon_trigger.png", true);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawIcon(transform.position, "icon_trigger.png", true, Color.yellow);
    }
}
