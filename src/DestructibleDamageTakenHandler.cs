/*
 * Callback signature for damage taken: an integer amount and a direction.
 */
using UnityEngine;

/// <summary>
/// The direction is passed by readonly reference, so handlers cannot reassign it.
/// </summary>
public delegate void DestructibleDamageTakenHandler(int amount, in Vector3 direction);
