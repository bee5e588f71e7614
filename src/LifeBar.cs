/*
 * Draws the player's hit points as a row of heart images and flickers one heart after damage.
 * HandleHpChanged redraws the whole row and cancels any flicker, while HandleDamaged picks a heart
 * from the current Hp and blinks it before leaving it empty.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public sealed class LifeBar : MonoBehaviour
{
    [SerializeField] private float _flickerDuration = 3.2f;
    [SerializeField] private float _flickerInterval = 0.2f;
    [SerializeField] private Image[] _hearts;
    [SerializeField] private Sprite _fullHeart;
    [SerializeField] private Sprite _emptyHeart;

    private Health _health;
    private Coroutine _flickerCoroutine;

    private void Awake()
    {
        _health = SceneInfoManager.Instance.Player.Health;
    }

    private void OnEnable()
    {
        _health.OnDamaged += HandleDamaged;
        _health.OnHpChanged += HandleHpChanged;
    }

    private void OnDisable()
    {
        _health.OnDamaged -= HandleDamaged;
        _health.OnHpChanged -= HandleHpChanged;
    }

    private void HandleHpChanged()
    {
        if (_flickerCoroutine != null)
        {
            StopCoroutine(_flickerCoroutine);
        }

        // Hearts below Hp get the full sprite and the rest get the empty one; re-enabling every
        // heart undoes a blink left hidden by the stopped flicker.
        for (int i = 0; i < _hearts.Length; i++)
        {
            _hearts[i].sprite = i < _health.Hp ? _fullHeart : _emptyHeart;
            _hearts[i].enabled = true;
        }
    }

    private void HandleDamaged()
    {
        // Index Hp is the first empty slot, e.g. Hp 1 with three hearts blinks heart 1; a larger
        // Hp clamps to the last heart.
        int index = Math.Min(_health.Hp, _hearts.Length - 1);

        if (_flickerCoroutine != null)
        {
            StopCoroutine(_flickerCoroutine);
        }

        _flickerCoroutine = StartCoroutine(FlickerHeart(_hearts[index]));
    }

    private IEnumerator FlickerHeart(Image heart)
    {
        float elapsed = 0f;

        // With 3.2 s and 0.2 s this toggles visibility about 16 times, then the heart is forced
        // visible with the empty sprite.
        while (elapsed < _flickerDuration)
        {
            heart.enabled = !heart.enabled;
            yield return new WaitForSeconds(_flickerInterval);
            elapsed += _flickerInterval;
        }

        heart.enabled = true;
        heart.sprite = _emptyHeart;
        _flickerCoroutine = null;
    }
}
