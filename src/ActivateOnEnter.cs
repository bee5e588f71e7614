/*
 * Shows the target object when a collider enters this trigger and hides it again when a collider
 * leaves.
 */
using UnityEngine;

public class ActivateOnEnter : MonoBehaviour
{
    [SerializeField]
    private GameObject _target;

    private void OnTriggerEnter(Collider other)
    {
        _target.SetActive(true);
    }

    private void OnTriggerExit(Collider other)
    {
        _target.SetActive(false);
    }
}
