/*
 * Plays a random wound clip through the assigned audio source whenever the sibling Health
 * component reports damage, without playing the same clip twice in a row.
 */
using UnityEngine;

public class WoundSound : MonoBehaviour
{
    [SerializeField] AudioSource _audioSource;
    [SerializeField] AudioClip[] _woundSounds;

    int _lastWoundSoundIndex = -1;

    Health _player;

    void Awake()
    {
        _player = GetComponent<Health>();
    }

    void OnEnable()
    {
        _player.OnDamaged += HandleDamaged;
    }

    void OnDisable()
    {
        _player.OnDamaged -= HandleDamaged;
    }

    void HandleDamaged()
    {
        if(_woundSounds.Length == 0)
        {
            return;
        }

        int soundIndex;

        if(_woundSounds.Length == 1)
        {
            soundIndex = 0;
        }
        else
        {
            // Rerolls until the pick differs from the last index. With two clips this alternates
            // them, and the initial -1 matches no index.
            do
            {
                soundIndex = Random.Range(0, _woundSounds.Length);
            } while (soundIndex == _lastWoundSoundIndex);
        }


        _lastWoundSoundIndex = soundIndex;

        _audioSource.PlayOneShot(_woundSounds[soundIndex]);
    }
}
