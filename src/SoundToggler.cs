/*
 * Starts or stops an AudioSource with a volume fade each time any listed Trigger fires. A silent
 * source starts playing and fades up to _volume; a playing one fades to zero and stops.
 * Subscriptions are made in Start and removed in OnDestroy, and null list entries are skipped in
 * both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundToggler : MonoBehaviour
{
    [SerializeField]
    private List<Trigger> _triggers = new();

    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private float _fadeTime = 0.75f;

    [SerializeField]
    private float _volume = 1f;

    private Coroutine _fadeRoutine;

    private void Start()
    {
        foreach (var item in _triggers)
        {
            if (item == null)
            {
                continue;
            }
            item.Triggered += OnTriggered;
        }
    }

    private void OnTriggered()
    {
        // The running fade is stopped so two coroutines never write the volume at once. The new
        // fade starts from whatever volume the old one reached.
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
        }

        // isPlaying stays true through a fade-out until Stop runs, so firing during a fade-out
        // starts another fade-out from the current volume instead of fading back in.
        if (!_audioSource.isPlaying)
        {
            _audioSource.Play();
            // After a completed fade-out the volume is 0, so the fade rises from silence.
            _fadeRoutine = StartCoroutine(FadeAudio(_volume));
        }
        else
        {
            _fadeRoutine = StartCoroutine(FadeOutAndStop());
        }
    }

    private IEnumerator FadeAudio(float targetVolume)
    {
        float startVolume = _audioSource.volume;
        float time = 0;

        while (time < _fadeTime)
        {
            time += Time.deltaTime;
            // For a 0.75 s fade from 0 to 1, the volume is 0.4 after 0.3 s.
            _audioSource.volume = Mathf.Lerp(startVolume, targetVolume, time / _fadeTime);
            yield return null;
        }

        _audioSource.volume = targetVolume;
    }

    private void OnDestroy()
    {
        foreach (var item in _triggers)
        {
            if (item == null)
            {
                continue;
            }
            item.Triggered -= OnTriggered;
        }
    }

    private IEnumerator FadeOutAndStop()
    {
        float startVolume = _audioSource.volume;
        float time = 0;

        while (time < _fadeTime)
        {
            time += Time.deltaTime;
            _audioSource.volume = Mathf.Lerp(startVolume, 0, time / _fadeTime);
            yield return null;
        }

        _audioSource.volume = 0;
        _audioSource.Stop();
    }
}
