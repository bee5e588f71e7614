/*
 * Fades a Light's intensity down to zero and back up to its starting value in an endless loop
 * while the component is enabled, with each fade lasting one interval. Disabling stops the loop
 * and puts back full intensity.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Light))]
public sealed class BlinkingLight : MonoBehaviour
{
    [SerializeField, Min(0.01f)]
    private float _interval = 0.5f;

    private Light _light;
    private float _maxIntensity;
    private Coroutine _blinkCoroutine;

    private void Awake()
    {
        _light = GetComponent<Light>();
        // The intensity read in Awake is the peak that every fade-in returns to.
        _maxIntensity = _light.intensity;
    }

    private void OnEnable()
    {
        _blinkCoroutine = StartCoroutine(Blink());
    }

    private void OnDisable()
    {
        if (_blinkCoroutine != null)
        {
            StopCoroutine(_blinkCoroutine);
            _blinkCoroutine = null;
        }
        _light.intensity = _maxIntensity;
    }

    private IEnumerator Blink()
    {
        while (true)
        {
            yield return Fade(from: _maxIntensity, to: 0f);
            yield return Fade(from: 0f, to: _maxIntensity);
        }
    }

    private IEnumerator Fade(float from, float to)
    {
        float elapsed = 0f;

        while (elapsed < _interval)
        {
            elapsed += Time.deltaTime;

            float t = Mathf.Clamp01(elapsed / _interval);
            // SmoothStep eases both ends of the fade. Halfway through, t stays 0.5, but at a
            // quarter, t of 0.25 becomes 0.15625.
            t = Mathf.SmoothStep(0f, 1f, t);

            _light.intensity = Mathf.Lerp(from, to, t);
            yield return null;
        }

        _light.intensity = to;
    }
}
