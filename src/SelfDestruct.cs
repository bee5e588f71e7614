/*
 * Destroys its own GameObject as soon as it is awakened.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour
{
    private void Awake()
    {
        Destroy(gameObject);
    }
}
