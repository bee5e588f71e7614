/*
 * Turns the object each frame, after other updates, to face the main camera. It then puts back the
 * locked Euler axes from the rotation captured in Awake, so those axes keep their starting angle.
 */
using System;
using UnityEngine;

public class Billboard : MonoBehaviour
{
    [Flags]
    public enum LockAxis
    {
        None = 0,
        X = 1 << 0,
        Y = 1 << 1,
        Z = 1 << 2,
    }

    [SerializeField]
    private LockAxis _lockAxes;

    private Vector3 _originalRotation;

    private void Awake()
    {
        _originalRotation = transform.rotation.eulerAngles;
    }

    void LateUpdate()
    {
        transform.LookAt(Camera.main.transform.position, Vector3.up);

        // Euler angles are read back after LookAt so each locked axis can be replaced on its own
        // before the rotation is rebuilt as a quaternion.
        var euler = transform.rotation.eulerAngles;

        if (_lockAxes != LockAxis.None)
        {
            if (_lockAxes.HasFlag(LockAxis.X))
            {
                euler.x = _originalRotation.x;
            }

            if (_lockAxes.HasFlag(LockAxis.Y))
            {
                euler.y = _originalRotation.y;
            }

            if (_lockAxes.HasFlag(LockAxis.Z))
            {
                euler.z = _originalRotation.z;
            }
        }

        transform.rotation = Quaternion.Euler(euler);
    }
}
