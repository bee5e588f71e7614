/*
 * Button handlers for the main menu: load the scene named "Level1", show or hide a credits object,
 * and quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject _creditsGO;

    public void LoadGame()
    {
        SceneManager.LoadScene("Level1");
    }

    public void ShowCredits()
    {
        _creditsGO.SetActive(true);
    }

    public void ResetMenu()
    {
        _creditsGO.SetActive(false);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
