/*
 * When its trigger fires, this sets the Animator's Run bool and plays the optional start sound. It
 * then restarts a coroutine that waits a delay and plays the optional bump and grunt sounds
 * together. All sounds go through the serialized AudioSource field.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Animator-driven cart movement and burst impact feedback.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]
public class CartBumpAnimation : MonoBehaviour
{
    /// <summary>
    /// The hash is computed once and shared by all instances, so SetBool avoids a string lookup on
    /// each call.
    /// </summary>
    private static readonly int s_runHash = Animator.StringToHash("Run");

    [SerializeField]
    private Trigger _trigger = null;

    [SerializeField]
    private AudioClip _startSound = null;

    [Header("Bump")]

    [SerializeField]
    private AudioClip _bumpSound = null;

    [SerializeField]
    private AudioClip _gruntSound = null;

    [SerializeField]
    [Min(0.0f)]
    private float _bumpSoundDelay = 1.0f;

    /// <summary>
    /// Playback uses this serialized reference rather than the AudioSource that RequireComponent
    /// adds. If it is left empty, the PlayOneShot calls fail.
    /// </summary>
    [SerializeField]
    private AudioSource _audioSource = null;

    private Animator _animator = null;
    private Coroutine _playDelayedSoundCoroutine = null;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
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
        SetRun(true);
        if(_startSound != null)
        {
            _audioSource.PlayOneShot(_startSound);
        }
        // Stopping the previous coroutine means a second trigger inside the delay restarts the
        // countdown. The bump and grunt then play once, _bumpSoundDelay seconds after the latest
        // trigger.
        if(_playDelayedSoundCoroutine != null)
        {
            StopCoroutine(_playDelayedSoundCoroutine);
        }
        _playDelayedSoundCoroutine = StartCoroutine(PlayDelayedSound());
        Debug.Log("Run");
    }

    private IEnumerator PlayDelayedSound()
    {
        yield return new WaitForSeconds(_bumpSoundDelay);

        if(_bumpSound != null)
        {
            _audioSource.PlayOneShot(_bumpSound);
        }

        if(_gruntSound != null)
        {
            _audioSource.PlayOneShot(_gruntSound);
        }

        _playDelayedSoundCoroutine = null;
    }

    /// <summary>
    /// Enables or disables the `Run` animation parameter.
    /// </summary>
    /// <param name="run">Whether the cart running animation should be active.</param>
    public void SetRun(bool run)
    {
        _animator.SetBool(s_runHash, run);
    }
}
