/*
 * A UI marker that follows a world-space Transform on screen, pulses in scale while visible and
 * raises Clicked when the pointer clicks it. Each frame it projects the target through the camera,
 * hides its image when the target is behind the camera or off screen, and otherwise moves to the
 * matching point on the canvas. It does nothing until the target, canvas and camera are all set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class QtePointMarker : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Transform _target;
    public Transform Target
    {
        get { return _target; }
        set { _target = value; }
    }

    [SerializeField] private Camera _camera;
    public Camera Camera
    {
        get { return _camera; }
        set { _camera = value; }
    }

    [SerializeField] private Canvas _canvas;
    public Canvas Canvas
    {
        set
        {
            _canvas = value;
            // The canvas RectTransform is cached here, so other code should change canvases
            // through this setter rather than the field.
            _canvasRect = (_canvas != null) ? _canvas.transform as RectTransform : null;
        }
        get { return _canvas; }
    }

    [Header("Pulse")]
    [SerializeField] private float _pulseAmplitude = 0.25f;
    [SerializeField] private float _pulseFrequency = 1.5f;

    private RectTransform _rectTransform;
    private RectTransform _canvasRect;
    private Image _image;
    public event Action<QtePointMarker> Clicked;

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        Clicked?.Invoke(this);
    }

    private void Awake()
    {
        _rectTransform = (RectTransform) transform;
        // A canvas set in the scene caches its rect through the setter too.
        Canvas = _canvas;
        _image = GetComponent<Image>();
        // The image starts hidden and only appears once UpdatePosition finds the target on screen.
        _image.enabled = false;
    }

    private void Update()
    {
        if (_target == null || _canvas == null || _camera == null)
        {
            return;
        }

        if (!UpdatePosition())
        {
            return;
        }

        UpdatePulse();
    }

    private bool UpdatePosition()
    {
        Vector3 screenPos = _camera.WorldToScreenPoint(_target.position);
        // A non-positive depth means the target is at or behind the camera plane.
        if (screenPos.z <= 0f)
        {
            _image.enabled = false;
            return false;
        }
        if (screenPos.x < 0f || screenPos.x > Screen.width || screenPos.y < 0f || screenPos.y > Screen.height)
        {
            _image.enabled = false;
            return false;
        }
        if (!_image.enabled)
        {
            _image.enabled = true;
        }
        // Passing no camera converts the point as for a Screen Space Overlay canvas.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRect, screenPos, null, out Vector2 localPoint))
        {
            _rectTransform.anchoredPosition = localPoint;
            return true;
        }
        return false;
    }

    private void UpdatePulse()
    {
        float time = Time.time * _pulseFrequency;
        // Scale swings between 1 − amplitude and 1 + amplitude once every 1/frequency seconds:
        // with the defaults, from 0.75 to 1.25 about every 0.67 s.
        float scaleMod = 1.0f + _pulseAmplitude * Mathf.Sin(time * Mathf.PI * 2);
        _rectTransform.localScale = Vector3.one * scaleMod;
    }
}
