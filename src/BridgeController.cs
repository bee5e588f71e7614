/*
 * Lowers the bridge by setting the Animator's IsDown parameter when the referenced Trigger fires.
 * SetDown also lets other code raise or lower it directly.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class BridgeController : MonoBehaviour
{
    /// <summary>
    /// The parameter name is hashed once, so each SetBool call skips the string lookup.
    /// </summary>
    private static readonly int s_isDownHash = Animator.StringToHash("IsDown");

    private Animator _animator;

    [SerializeField]
    private Trigger _trigger;

    void OnEnable()
    {
        _trigger.Triggered += HandleTriggered;
    }

    void OnDisable()
    {
        _trigger.Triggered -= HandleTriggered;
    }

    private void HandleTriggered()
    {
        SetDown(true);
    }

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void SetDown(bool isDown)
    {
        _animator.SetBool(s_isDownHash, isDown);
    }
}
