/*
 * Lets scene triggers choose which follow-on sequence a camera track sequence plays next. While
 * this component is enabled, each configured trigger that fires writes its entry's index into the
 * sequence's NextSequenceIndex, and that property rejects out-of-range values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraSequenceSwitch : MonoBehaviour
{
    [Tooltip("The sequence whose next sequence index should be switched.")]
    [SerializeField] private CameraTrackSequence _sequence;

    [SerializeField] private SequenceSwitchEntry[] _switches;

    /// <summary>
    /// Keeps each trigger with the exact delegate given to it, because removing the handler needs
    /// that same delegate instance.
    /// </summary>
    private readonly List<(Trigger trigger, Action action)> _triggerFuncs = new();

    private void OnEnable()
    {
        foreach (var @switch in _switches)
        {
            var trigger = @switch.Trigger;
            if (trigger == null)
            {
                continue;
            }
            // Each lambda captures its own entry, so the index is read at the moment the trigger
            // fires.
            Action action = () => _sequence.NextSequenceIndex = @switch.NextSequenceIndex;
            trigger.Triggered += action;
            _triggerFuncs.Add((trigger, action));
        }
    }

    private void OnDisable()
    {
        // Handlers are unsubscribed by the same delegate instances, and the list is cleared so
        // enabling again starts from none.
        foreach (var (trigger, func) in _triggerFuncs)
        {
            trigger.Triggered -= func;
        }
        _triggerFuncs.Clear();
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "icon_switch.png", true);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawIcon(transform.position, "icon_switch.png", true, Color.yellow);
    }

    [Serializable]
    private class SequenceSwitchEntry
    {
        public Trigger Trigger;

        /// <summary>
        /// Min(0) only limits the inspector; the sequence setter still checks the upper bound.
        /// </summary>
        [Min(0)]
        [Tooltip("The index of the sequence to be switched to.")]
        public int NextSequenceIndex = 1;
    }
}
