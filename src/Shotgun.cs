using UnityEngine;

public class Shotgun : Weapon
{
    [Header("Shotgun specific")]
    [SerializeField]
    private int _pelletCount;

    [SerializeField]
    private float _spreadAngle;

    /// <summary>
    /// Virtual function, each weapon can change the way in which it shoots when the shoot button is pressed
    /// </summary>
    public override void Shoot(Ray ray)
    {
        for (int i = 0; i < _pelletCount; ++i)
        {
            // The offset length grows with the tangent of the angle, e.g. 10° gives at most about
            // 0.18 against a unit ray.
            Vector3 spreadDirection = Random.insideUnitSphere * Mathf.Tan(_spreadAngle * Mathf.Deg2Rad);

            // Assumes ray.direction is near unit length, which ScreenPointToRay gives.
            Vector3 finalDirection = (ray.direction + spreadDirection).normalized;

            // Rays start at the gun but bend around the aim ray's direction, so each pellet hits
            // separately.
            if (Physics.Raycast(new Ray(transform.position, finalDirection), out var hitInfo, float.PositiveInfinity, _collidableLayers))
            {
                OnProjectileHit(ray, hitInfo);
            }

            Debug.DrawRay(transform.position, finalDirection * 1000f, Color.red, 10f);
        }
    }
}
