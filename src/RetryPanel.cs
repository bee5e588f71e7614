/*
 * Singleton end-of-game panel: ShowResult fills in the outcome and score, freezes time and frees
 * the cursor, and the retry button undoes the freeze and reloads the current scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RetryPanel : MonoBehaviour
{
    [SerializeField] private GameObject _retryPanel;
    [SerializeField] private TextMeshProUGUI _gameOverText;

    [SerializeField] private TextMeshProUGUI _scoreText;


    public static RetryPanel Instance { get; private set; }

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        // The panel starts hidden, and ShowResult is what reveals it.
        _retryPanel.SetActive(false);
    }

    public void ShowResult(bool isWin)
    {
        _retryPanel.SetActive(true);

        if (isWin)
        {
            _gameOverText.text = "WON";
        }
        else
        {
            _gameOverText.text = "DIED";
        }
        _scoreText.text = ScoreSystem.Instance.Score.ToString();

        Time.timeScale = 0;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
    public void OnRetryButtonClick()
    {
        Debug.Log("Retry");
        // Time.timeScale is global and survives a scene load, so it is reset before reloading;
        // otherwise the new scene would start frozen.
        Time.timeScale = 1;
        var scene = SceneManager.GetActiveScene();
        SceneManager.LoadScene(scene.name);
    }
}
