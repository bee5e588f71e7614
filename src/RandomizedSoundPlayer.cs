/*
 * While enabled, plays random clips from the list one after another, each followed by a fixed
 * pause. When more than one clip exists, the same clip never plays twice in a row.
 */
using System.Collections;
using UnityEngine;

public class RandomizedSoundPlayer : MonoBehaviour
{
    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip[] _sounds;
    [SerializeField]
    private float _delay = 1f;

    private Coroutine _coroutine;
    private int _lastSoundIndex = -1;

    private void OnEnable()
    {
        // A fresh coroutine starts on each enable, and OnDisable stops the stored one.
        _coroutine = StartCoroutine(SoundPlayerCoroutine());
    }

    private void OnDisable()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }
    }

    private IEnumerator SoundPlayerCoroutine()
    {
        while (true)
        {
            // An empty list ends the coroutine, which only starts again on the next OnEnable.
            if (_sounds.Length == 0)
            {
                yield break;
            }

            int soundIndex;
            if (_sounds.Length == 1)
            {
                soundIndex = 0;
            }
            else
            {
                // The roll repeats until the index differs from the last clip played.
                // _lastSoundIndex starts at -1, so the first roll is always accepted.
                do
                {
                    soundIndex = Random.Range(0, _sounds.Length);
                }
                while (soundIndex == _lastSoundIndex);
            }

            AudioClip soundToPlay = _sounds[soundIndex];
            _audioSource.PlayOneShot(soundToPlay);
            _lastSoundIndex = soundIndex;

            // The wait is the clip's length plus the delay, so a 2.5 s clip with the default 1 s
            // delay waits 3.5 s.
            yield return new WaitForSeconds(soundToPlay.length + _delay);
        }
    }
}
