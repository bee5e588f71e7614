/*
 * Unlocks the grate when the referenced Trigger fires. The padlock object is destroyed if it is
 * still assigned, and the Animator's IsUnlocked flag is set.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class FloorGrateController : MonoBehaviour
{
    private static readonly int s_isUnlockedHash = Animator.StringToHash("IsUnlocked");

    private Animator _animator;

    [SerializeField]
    private Trigger _trigger;

    [SerializeField]
    private GameObject _padlock;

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
        // Unity reports a destroyed object as null, so a later trigger skips the padlock and only
        // sets the flag again.
        if (_padlock != null)
        {
            Destroy(_padlock);
        }
        SetUnlocked(true);
    }

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void SetUnlocked(bool isUnlocked)
    {
        _animator.SetBool(s_isUnlockedHash, isUnlocked);
    }
}
