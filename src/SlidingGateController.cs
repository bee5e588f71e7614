/*
 * Opens an animated gate when its CameraQteGate is clicked and plays the gate sound at a random
 * pitch. The Animator's "IsOpen" bool drives the animation. An animation event that calls
 * OnGateOpened marks the QTE gate complete.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class SlidingGateController : MonoBehaviour
{
    [SerializeField]
    private CameraQteGate _qteGate;

    [SerializeField]
    private AudioSource _audioSource;

    private Animator _animator;
    /// <summary>
    /// The parameter name is hashed once, so SetBool and GetBool use the int instead of the string.
    /// </summary>
    private static readonly int s_isOpenHash = Animator.StringToHash("IsOpen");

    public Action GateOpened;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        _qteGate.Clicked += HandleQteClicked;
    }

    private void OnDisable()
    {
        _qteGate.Clicked -= HandleQteClicked;
    }

    private void HandleQteClicked()
    {
        // Listener for QTE
        SetOpen(true);
    }

    public void SetOpen(bool open)
    {
        _animator.SetBool(s_isOpenHash, open);
        if (open)
        {
            // Stop and then Play restarts the sound from the start if it was already playing.
            _audioSource.Stop();
            _audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            _audioSource.Play();
        }
    }

    public void Toggle()
    {
        // Toggle flips the animation state but plays no sound.
        var current = _animator.GetBool(s_isOpenHash);
        _animator.SetBool(s_isOpenHash, !current);
    }

    // Sent by an animation event
    public void OnGateOpened()
    {
        _qteGate.MarkComplete();
    }
}
