/*
 * Shows a fading red damage flash plus a "frozen" image whenever the player's Health reports
 * damage, and opens the pause menu in its Dead state when Health reports death. Health is fetched
 * in Awake, so the subscriptions made in OnEnable and removed in OnDisable rely on Awake having
 * run first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DamageOverlay : MonoBehaviour
{
    [SerializeField] private Image _damageImage;
    [SerializeField] private Image _frozenImage;
    [SerializeField] private float _flashSpeed;

    private Health _health;
    private Coroutine _damageImageCoroutine;

    private void Awake()
    {
        _health = SceneInfoManager.Instance.Player.Health;
    }

    private void OnEnable()
    {
        _health.OnDamaged += HandleDamaged;
        _health.OnDied += HandleDied;
    }

    private void OnDisable()
    {
        _health.OnDamaged -= HandleDamaged;
        _health.OnDied -= HandleDied;
    }

    private void HandleDamaged()
    {
        // A new hit restarts the fade from full strength instead of running two fades on the same
        // images.
        if (_damageImageCoroutine != null)
        {
            StopCoroutine(_damageImageCoroutine);
        }

        _damageImageCoroutine = StartCoroutine(DamageEffectCoroutine());
    }

    private void HandleDied()
    {
        PauseMenu.Instance.ShowPauseMenu(PauseMenuState.Dead);
    }

    private IEnumerator DamageEffectCoroutine()
    {
        _damageImage.color = new Color(0.617f, 0.065f, 0.065f, 0.8f);
        SetImageTransparency(_frozenImage, 1f);

        // Each frame moves both colours a fraction flashSpeed·Δt toward transparent, so alpha
        // decays exponentially: with flashSpeed 5 at 60 fps, 0.8 drops below 0.1 after about 24
        // frames.
        while (_damageImage.color.a > 0.1f)
        {
            _damageImage.color = Color.Lerp(_damageImage.color, Color.clear, _flashSpeed * Time.deltaTime);
            _frozenImage.color = Color.Lerp(_frozenImage.color, new Color(1f, 1f, 1f, 0f), _flashSpeed * Time.deltaTime);
            yield return null;
        }

        // The loop stops at 0.1 alpha, so both images are snapped to fully transparent here.
        SetImageTransparency(_damageImage, 0f);
        SetImageTransparency(_frozenImage, 0f);
        _damageImageCoroutine = null;
    }

    private static void SetImageTransparency(Image image, float transparency)
    {
        if (image == null)
        {
            return;
        }

        Color color = image.color;
        color.a = transparency;
        image.color = color;
    }
}
