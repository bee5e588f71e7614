using UnityEngine;

/// <summary>
/// A part of an enemy that shots can hit; the damage goes to the enemy's Health.
/// </summary>
public class EnemyBodyPart : MonoBehaviour
{
    public void TakeDamage(int amount)
    {
        GetComponentInParent<Health>().TakeDamage(amount);
    }
}
