/*
 * Shows the pause menu in its win state when any collider enters this trigger.
 */
using UnityEngine;

public class LevelFinishedTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        PauseMenu.Instance.ShowPauseMenu(PauseMenuState.Win);
    }
}
