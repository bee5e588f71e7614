using UnityEngine;

public class DestructibleWoodCrate : Destructible
{
    [SerializeField]
    private GameObject _breakPrefab = null;

    protected override void OnTakeDamage(int amount, in Vector3 direction)
    {
        // Break runs on every hit taken while dead, so a crate hit again before it is destroyed
        // spawns another break prefab.
        if(IsDead)
        {
            Break();
        }
    }

    private void Break()
    {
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
