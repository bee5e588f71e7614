using UnityEngine;
using System;

/// <summary>
/// Proxies Animator animation events to listeners.
/// </summary>
public class AnimationEvents : MonoBehaviour
{
    /// <summary>
    /// Fired when an animation calls DealDamage.
    /// </summary>
    public Action OnDealDamage;

    /// <summary>
    /// Called directly from the Animator; forwards to OnDealDamage.
    /// </summary>
    public void DealDamage()
    {
        // The method name must match the animation event name, or the Animator cannot find it.
        OnDealDamage?.Invoke();
    }
}
