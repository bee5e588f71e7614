/*
 * Hitscan weapon that gates shots by fire rate, reload state and magazine ammo, casts a ray for
 * each accepted shot and reacts to whatever it hits according to its layer. TryShoot is the
 * checked entry point, while Shoot only raycasts, so a caller that uses Shoot directly skips the
 * gating, sound, ammo and recoil. Reloading runs as a coroutine that fills the magazine after the
 * reload time, reports progress to the crosshair and hands the loaded count back through a
 * callback. OnAmmoChanged fires after each shot and each completed reload.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [SerializeField] private float _fireRate = 1f; // Shots per second
    [SerializeField] private int _damage = 1;
    public int LoadedAmmo { get; private set; }
    [SerializeField] private int _magazineCapacity;
    [SerializeField] private float _reloadTime = 0.51f;
    [SerializeField] public bool InfiniteAmmo = false;
    [SerializeField] public CameraRecoil Recoil;
    [SerializeField] private CrosshairUI _crosshairUI;
    [SerializeField] private MuzzleLight _muzzleLight;
    [SerializeField] private GameObject _environmentHitVfxPrefab;
    [SerializeField] private GameObject _bloodSprayVfxPrefab;
    [SerializeField] private GameObject _sparksVfxPrefab;

    [Header("Audio")]
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _shotSound;
    [SerializeField] private float _shotSoundPitchMin = 0.95f;
    [SerializeField] private float _shotSoundPitchMax = 1.05f;
    [SerializeField] private AudioClip[] _noAmmoSounds;
    [SerializeField] private AudioClip _reloadSound;

    private const float InitialShootDelay = 0.5f;
    /// <summary>
    /// Seconds since the last accepted shot, grown in Update and reset by TryShoot.
    /// </summary>
    private float _shootElapsedTime = 0f;
    private bool _reloading;
    private Coroutine _reloadCoroutine = default!;

    /// <summary>
    /// Union of every layer the ray may hit; OnProjectileHit then tells them apart using the
    /// single-layer masks below.
    /// </summary>
    protected LayerMask _collidableLayers;
    private LayerMask _enemyLayer;
    private LayerMask _projectileLayer;
    private LayerMask _destructibleLayer;
    private LayerMask _environmentLayer;
    private LayerMask _hitTriggerLayer;
    private LayerMask _collectibleLayer;

    public event System.Action OnAmmoChanged = default!;

    private void Awake()
    {
        _enemyLayer = LayerMask.GetMask("EnemyBodyParts");
        _projectileLayer = LayerMask.GetMask("EnemyProjectiles");
        _destructibleLayer = LayerMask.GetMask("Destructible");
        _environmentLayer = LayerMask.GetMask("Default");
        _hitTriggerLayer = LayerMask.GetMask("HitTrigger");
        _collectibleLayer = LayerMask.GetMask("Collectibles");
        _collidableLayers =
            _enemyLayer
            | _projectileLayer
            | _destructibleLayer
            | _environmentLayer
            | _hitTriggerLayer
            | _collectibleLayer;

        LoadedAmmo = _magazineCapacity;
    }

    private void Update()
    {
        _shootElapsedTime += Time.deltaTime;
    }

    private void OnDisable()
    {
        // A reload cut short by disabling loads nothing, and the weapon can reload again.
        if (_reloading)
        {
            StopCoroutine(_reloadCoroutine);
            _reloading = false;
        }
    }

    public virtual void Shoot(Ray ray)
    {
        // The ray has no length limit and ignores layers outside the collidable mask; hitting
        // nothing has no effect.
        if (Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity, _collidableLayers))
        {
            OnProjectileHit(in ray, in hit);
        }
    }

    public bool TryShoot(Ray ray)
    {
        // A shot needs more than half the interval 1/fireRate since the last one: at 1 shot/s that
        // is 0.5 s, at 2 shots/s 0.25 s.
        if (_shootElapsedTime <= 1f / _fireRate * InitialShootDelay || _reloading)
        {
            return false;
        }
        if (LoadedAmmo <= 0)
        {
            PlayNoAmmoSound();
            return false;
        }
        Shoot(ray);
        if (_muzzleLight != null)
        {
            _muzzleLight.Flash();
        }
        PlayShotSound();
        _shootElapsedTime = 0f;
        LoadedAmmo--;
        OnAmmoChanged?.Invoke();
        Recoil?.PerformRecoilKick();
        return true;
    }

    public void StartReload(int availableAmmo, System.Action<int> onFinished)
    {
        if (_reloading)
        {
            return;
        }
        // Loads only what fits and what the caller has: capacity 6 with 2 loaded and 10 available
        // loads 4, with 3 available loads 3; a full magazine or an empty reserve starts nothing.
        var actualLoadAmmoNum = Mathf.Min(_magazineCapacity - LoadedAmmo, availableAmmo);
        if (actualLoadAmmoNum <= 0)
        {
            return;
        }
        _reloading = true;
        _reloadCoroutine = StartCoroutine(ReloadCoroutine(actualLoadAmmoNum, onFinished));
    }

    private IEnumerator ReloadCoroutine(int actualLoadAmmoNum, System.Action<int> onFinished)
    {
        PlayReloadSound();
        float elapsed = 0f;
        while (elapsed < _reloadTime)
        {
            elapsed += Time.deltaTime;
            float progress = Mathf.Clamp01(elapsed / _reloadTime);
            // Progress is clamped to 1, so the crosshair never sees an overshoot on the last
            // frame.
            _crosshairUI?.SetReloadProgress(progress);
            yield return null;
        }
        // Ammo is added only at the end, so the magazine keeps its old count during the whole
        // reload; onFinished gets the loaded count so the caller can take it from its reserve.
        LoadedAmmo += actualLoadAmmoNum;
        OnAmmoChanged?.Invoke();
        _reloading = false;
        onFinished?.Invoke(actualLoadAmmoNum);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    protected void OnProjectileHit(in Ray ray, in RaycastHit hit)
    {
        // The hit object's layer index becomes a one-bit mask that is tested against each layer
        // mask; the branches run in order and each one returns after handling its layer.
        var layer = 1 << hit.collider.gameObject.layer;

        if ((layer & _enemyLayer) != 0)
        {
            Debug.Log("Hit");
            // Damage goes through the EnemyBodyPart on the hit rigidbody; a hit with no rigidbody,
            // or without that component, only logs.
            if (hit.rigidbody?.gameObject)
            {
                if (hit.rigidbody.gameObject.TryGetComponent<EnemyBodyPart>(out var enemy))
                {
                    enemy.TakeDamage(_damage);
                    // Blood sprays back along the ray, toward the shooter.
                    Quaternion hitRotation = Quaternion.LookRotation(-ray.direction);

                    Instantiate(_bloodSprayVfxPrefab, hit.point, hitRotation);
                }
            }
            return;
        }

        if ((layer & _projectileLayer) != 0)
        {
            if (hit.rigidbody?.gameObject)
            {
                if (hit.rigidbody.gameObject.TryGetComponent<Health>(out var health))
                {
                    health.TakeDamage(_damage);
                }
            }
            return;
        }

        if ((layer & _environmentLayer) != 0)
        {
            // Impact effects face the ray's mirrored direction and spawn 0.02 units off the
            // surface along its normal.
            var reflectionDirection = Vector3.Reflect(ray.direction.normalized, hit.normal);

            var surfaceRotation = Quaternion.LookRotation(reflectionDirection.normalized, Vector3.up);

            Vector3 spawnPosition = hit.point + (hit.normal * 0.02f);

            Instantiate(_environmentHitVfxPrefab, spawnPosition, surfaceRotation);
            return;
        }

        if ((layer & _hitTriggerLayer) != 0)
        {
            // Trigger targets fire their trigger and also get the same impact effect as plain
            // geometry.
            if (hit.collider.gameObject.TryGetComponent<HitTrigger>(out var trigger))
            {
                trigger.FireTrigger();
            }  

            var reflectionDirection = Vector3.Reflect(ray.direction.normalized, hit.normal);
            var surfaceRotation = Quaternion.LookRotation(reflectionDirection.normalized, Vector3.up);
            Vector3 spawnPosition = hit.point + (hit.normal * 0.02f);
            Instantiate(_environmentHitVfxPrefab, spawnPosition, surfaceRotation);
            return;
        }

        if ((layer & _destructibleLayer) != 0)
        {
            var obj = hit.collider.gameObject;
            if (obj && obj.TryGetComponent<Destructible>(out var destructible))
            {
                

                var explosiveComp = obj.GetComponent<DestructibleExplosive>();
                // When the explosive's Hp is 1 or less before this hit, sparks spawn 0.1 s later;
                // this rotation uses the surface normal as up, unlike the other impacts, which use
                // world up.
                if(explosiveComp != null && explosiveComp.Hp - 1 <= 0)
                {
                    var reflectionDirection = Vector3.Reflect(ray.direction.normalized, hit.normal);

                    var surfaceRotation = Quaternion.LookRotation(reflectionDirection, hit.normal);

                    Vector3 spawnPosition = hit.point + (hit.normal * 0.02f);

                    StartCoroutine(SpawnWithDelay(_sparksVfxPrefab, spawnPosition, surfaceRotation, 0.1f));
                }

                // Destructibles take a fixed 1 damage, passed along with the ray's direction.
                destructible.TakeDamage(1, ray.direction);
            }
            else
            {
                Debug.Log("No destructible component");
            }
            return;
        }

        if ((layer & _collectibleLayer) != 0)
        {
            // Collectibles are picked up by shooting them.
            var collectible = hit.collider.gameObject.GetComponent<Collectible>();
            if (collectible)
            {
                collectible.Pickup();
            }
        }
    }

    private void PlayShotSound()
    {
        // Each shot gets a pitch between min and max; the other sounds reset pitch to 1 because
        // the setting stays on the shared AudioSource.
        _audioSource.pitch = Random.Range(_shotSoundPitchMin, _shotSoundPitchMax);
        _audioSource.PlayOneShot(_shotSound);
    }

    private void PlayNoAmmoSound()
    {
        // Integer Range excludes the upper bound, so every clip in the array can be picked.
        int randomIndex = Random.Range(0, _noAmmoSounds.Length);

        _audioSource.pitch = 1f;
        _audioSource.PlayOneShot(_noAmmoSounds[randomIndex]);
    }

    private void PlayReloadSound()
    {
        _audioSource.pitch = 1f;
        _audioSource.PlayOneShot(_reloadSound);
    }

    private IEnumerator SpawnWithDelay(GameObject prefab, Vector3 pos, Quaternion rot, float delay)
    {
        yield return new WaitForSeconds(delay);
        Instantiate(prefab, pos, rot);
    }
}
