/*
 * Singleton that spawns on-screen markers under its own canvas and hands each one the canvas,
 * camera and world target it should track, so markers need no scene references of their own.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class QteMarkerController : MonoBehaviour
{
    [SerializeField] private GameObject _markerPrefab;

    [SerializeField] private Camera _camera;
    public Camera Camera
    {
        get { return _camera; }
        set { _camera = value; }
    }

    private Canvas _canvas;

    public static QteMarkerController Instance { get; private set; } = default!;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            _canvas = GetComponent<Canvas>();
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public GameObject InstantiateQteMarker(Transform target, out QtePointMarker qteMarker)
    {
        GameObject go = Instantiate(_markerPrefab, transform);
        // If the prefab has no QtePointMarker, the error is logged, the object is still returned
        // and qteMarker comes back null.
        if (!go.TryGetComponent<QtePointMarker>(out qteMarker))
        {
            Debug.LogError("The prefab has no 'QteMarkerController' component assigned.");
            return go;
        }
        qteMarker.Canvas = _canvas;
        qteMarker.Camera = _camera;
        qteMarker.Target = target;
        return go;
    }
}
