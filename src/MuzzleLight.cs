/*
 * Lights a Light briefly each time Flash is called. The peak intensity is random, and an animation
 * curve shapes it over the flash duration.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class MuzzleLight : MonoBehaviour
{
    [Header("Flash Settings")]
    [SerializeField]
    private float _flashDuration = 0.04f;
    [SerializeField]
    private float _minIntensity = 3f;
    [SerializeField]
    private float _maxIntensity = 5f;

    [Header("Intensity Curve")]
    [SerializeField]
    private AnimationCurve _intensityCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);

    private Light _light;
    private Coroutine _flashCoroutine;

    private void Awake()
    {
        _light = GetComponent<Light>();
        // The light starts off, so it is only visible while a flash runs.
        _light.enabled = false;
    }

    public void Flash()
    {
        // A flash already running is cancelled, so quick repeated calls restart the curve instead
        // of two coroutines driving the same light.
        if (_flashCoroutine != null)
            StopCoroutine(_flashCoroutine);

        _flashCoroutine = StartCoroutine(FlashCoroutine());
    }

    private IEnumerator FlashCoroutine()
    {
        float peakIntensity = Random.Range(_minIntensity, _maxIntensity);

        _light.enabled = true;
        float elapsed = 0f;

        while (elapsed < _flashDuration)
        {
            elapsed += Time.deltaTime;
            // t runs from 0 to just past 1. With the default 0.04 s duration at about 0.0167 s per
            // frame, t goes roughly 0.42, 0.83, 1.25, and the default curve falls from 1 toward 0.
            float t = elapsed / _flashDuration;
            float multiplier = _intensityCurve.Evaluate(t);
            _light.intensity = multiplier * peakIntensity;
            yield return null;
        }

        _light.enabled = false;
        _flashCoroutine = null;
    }
}
