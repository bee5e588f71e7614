using System;
using UnityEngine;

/// <summary>
/// A collectible that can replenish the player's health or ammo.
/// Requires a Rigidbody so that trigger callbacks (OnTriggerEnter) fire properly in Unity.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Collectible : MonoBehaviour
{
    [SerializeField]
    private int _amount;

    [SerializeField]
    private CollectibleType _type;

    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private AudioClip _collectSound;

    // The player reference set in the Inspector
    [SerializeField] private Player _player;

    private void Start()
    {
        // The fallback search runs once at Start and picks any Player in the scene.
        if (!_player)
        {
            _player = FindAnyObjectByType<Player>();
        }
    }

    /// <summary>
    /// Picks up this collectible, applying its value to the player.
    /// </summary>
    public void Pickup()
    {
        // A health pickup at full health returns early, so the object stays in the scene and no
        // sound plays.
        if (_type == CollectibleType.Health)
        {
            // Skip adding if the player is already at full health
            if (_player.Health.IsFull())
            {
                return;
            }
            _player.Health.AddHealth(_amount);
        }
        else if (_type == CollectibleType.Ammo)
        {
            _player.Inventory.AddAmmo(_amount);
        }
        else if (_type == CollectibleType.Coin)
        {
            // Negative amounts are clamped to 0 before the cast to uint, which would otherwise
            // wrap around to a huge score.
            ScoreSystem.Instance.AddScore((uint)Math.Max(0, _amount));
        }

        if(_audioSource && _collectSound)
        {
            _audioSource.PlayOneShot(_collectSound);
        }

        // Destroying this object also destroys _audioSource if it is a child of it, which can cut
        // the sound short.
        Destroy(gameObject);
    }
}
