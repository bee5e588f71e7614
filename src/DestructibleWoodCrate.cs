/*
 * A destructible that spawns its break prefab once when it dies. The prefab goes at the collider's
 * bounds center, or at the pivot if there is no collider, and takes the crate's rotation.
 */
using UnityEngine;

public class DestructibleWoodCrate : Destructible
{
    [SerializeField]
    private GameObject _breakPrefab = null;

    private bool _broken = false;

    protected override void OnTakeDamage(int amount, in Vector3 direction)
    {
        // The flag stops a second break, because TakeDamage keeps calling this after HP reaches 0.
        if(IsDead && !_broken)
        {
            _broken = true;
            Break();
        }
    }

    private void Break()
    {
        // With no prefab assigned, the crate breaks without an effect; the base class still
        // destroys the object.
        if (_breakPrefab == null)
        {
            return;
        }

        Vector3 spawnPosition;
        Collider col = GetComponent<Collider>();
        if (col != null)
        {
            spawnPosition = col.bounds.center;
        }
        else
        {
            spawnPosition = transform.position;
        }

        Instantiate(_breakPrefab, spawnPosition, transform.rotation);
    }
}
