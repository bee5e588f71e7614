using UnityEngine;

/// <summary>
/// Scene singleton for the paused state; pausing stops scaled time.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public bool IsPaused { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void Pause()
    {
        IsPaused = true;
        Time.timeScale = 0;
    }

    public void Unpause()
    {
        IsPaused = false;
        Time.timeScale = 1;
    }
}
