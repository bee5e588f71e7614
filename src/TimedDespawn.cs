/*
 * Destroys its GameObject once the time summed over its Update calls exceeds _despawnDelay
 * seconds.
 */
using UnityEngine;

public class TimedDespawn : MonoBehaviour
{
    [SerializeField] private float _despawnDelay = 5f;
    private float _delay;

    private void Update()
    {
        _delay += Time.deltaTime;
        if (_delay > _despawnDelay)
        {
            Destroy(gameObject);
        }
    }
}
