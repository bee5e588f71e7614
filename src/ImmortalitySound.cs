/*
 * Plays a looping clip on an AudioSource while the Player on the same GameObject is invulnerable,
 * and stops it when that ends. Awake caches the Player, and OnEnable/OnDisable pair the
 * subscription so the handler runs only while this component is enabled.
 */
using UnityEngine;

public class ImmortalitySound : MonoBehaviour
{
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _audioClip;

    private Player _player;

    private void Awake()
    {
        _player = GetComponent<Player>();
    }

    private void OnEnable()
    {
        _player.IsInvulnerableChanged += HandleIsInvulnerableChanged;
    }

    private void OnDisable()
    {
        _player.IsInvulnerableChanged -= HandleIsInvulnerableChanged;
    }

    private void HandleIsInvulnerableChanged()
    {
        // Reads the current flag rather than toggling, so a repeated true event restarts the clip.
        if (_player.IsInvulnerable)
        {
            _audioSource.clip = _audioClip;
            _audioSource.loop = true;
            _audioSource.Play();
        }
        else
        {
            _audioSource.Stop();
            _audioSource.clip = null;
            _audioSource.loop = false;
        }
    }
}
