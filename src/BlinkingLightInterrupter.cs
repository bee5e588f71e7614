/*
 * Disables the sibling BlinkingLight when the referenced Trigger raises Triggered. This stops the
 * blinking and leaves the light at full intensity. It listens only while enabled.
 */
using UnityEngine;

[RequireComponent(typeof(BlinkingLight))]
public sealed class BlinkingLightInterrupter : MonoBehaviour
{
    [SerializeField]
    private Trigger _trigger;

    private BlinkingLight _blinkingLight;

    private void Awake()
    {
        _blinkingLight = GetComponent<BlinkingLight>();
    }

    private void OnEnable()
    {
        _trigger.Triggered += HandleTriggered;
    }

    private void OnDisable()
    {
        _trigger.Triggered -= HandleTriggered;
    }

    private void HandleTriggered()
    {
        _blinkingLight.enabled = false;
    }
}
