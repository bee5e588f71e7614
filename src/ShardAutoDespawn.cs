/*
 * Waits a fixed lifetime, then fades a shard's material alpha from 1 to 0 over the fade duration
 * and destroys the object. The timer starts each time the component is enabled.
 */
using System.Collections;
using UnityEngine;

public sealed class ShardAutoDespawn : MonoBehaviour
{
    [SerializeField]
    private float _lifeTime = 4f;

    [SerializeField]
    private float _fadeDuration = 1.5f;

    private Renderer _renderer;
    private Material _material;

    private void Awake()
    {
        _renderer = GetComponent<Renderer>();
        // Reading renderer.material gives this renderer its own material instance, so fading one
        // shard leaves others that share the source material unchanged.
        _material = _renderer.material;
    }

    private void OnEnable()
    {
        StartCoroutine(FadeAndDestroy());
    }

    private IEnumerator FadeAndDestroy()
    {
        yield return new WaitForSeconds(_lifeTime);

        Color color = _material.color;
        float elapsedTime = 0f;

        while (elapsedTime < _fadeDuration)
        {
            elapsedTime += Time.deltaTime;

            var progress = elapsedTime / _fadeDuration;
            // Alpha always starts at 1, whatever it was before. With the default 1.5 s fade, alpha
            // is 0.5 after 0.75 s.
            color.a = Mathf.Lerp(1f, 0f, progress);
            _material.color = color;

            yield return null;
        }

        Destroy(gameObject);
    }
}
