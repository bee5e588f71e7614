/*
 * Scene-wide singleton that exposes the camera, camera rig and player, so other components such as
 * AmmoUI can reach them through Instance. A duplicate destroys its own GameObject.
 */
using UnityEngine;

public class SceneInfoManager : MonoBehaviour
{
    [SerializeField]
    private Camera _camera;
    [SerializeField]
    private Transform _cameraRig;
    [SerializeField]
    private Player _player;

    public static SceneInfoManager Instance { get; private set; }

    public Camera Camera
    {
        get => _camera;
        set => _camera = value;
    }

    public Player Player => _player;

    public Transform CameraRig => _cameraRig;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
}
