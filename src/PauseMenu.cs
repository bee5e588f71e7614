/*
 * Singleton overlay that serves as both the pause screen and the game-over screen. ShowPauseMenu
 * is the single entry point: showing pauses the game through GameManager, stores the crosshair
 * mode and switches to a mouse cursor, then fills the panel for the requested state; hiding
 * restores the stored mode and unpauses. The pause input only toggles between Paused and Disabled,
 * so once a Win or Dead screen is up it stays until a button leaves it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    private PauseMenuState _state = PauseMenuState.Paused;
    [SerializeField] private GameObject _pauseGO;

    [SerializeField] private Button _continueButton;
    [SerializeField] private Image _backgroundImage;
    [SerializeField] private TextMeshProUGUI _pausedText;

    [SerializeField] private TextMeshProUGUI _gameOverText;
    [SerializeField] private TextMeshProUGUI _gameOverStateText;
    [SerializeField] private TextMeshProUGUI _scoreText;

    [Header("Controls")]
    [SerializeField] private InputActionReference _pauseAction;
    private CrosshairMode _previousMode;

    public static PauseMenu Instance { get; private set; } = default!;

    /// <summary>
    /// A second instance destroys its whole game object, leaving the first one as Instance.
    /// </summary>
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
    }

    private void Update()
    {
        if (_pauseAction.action.triggered)
        {
            switch (_state)
            {
                case PauseMenuState.Disabled or PauseMenuState.Paused:
                    // Pressing while GameManager reports paused hides the menu; otherwise the
                    // press shows it as Paused.
                    ShowPauseMenu(GameManager.Instance.IsPaused ? PauseMenuState.Disabled : PauseMenuState.Paused);
                    break;
                default:
                    break;
            }
        }
    }

    public void ShowPauseMenu(PauseMenuState state)
    {
        _state = state;
        var visible = state != PauseMenuState.Disabled;
        if (visible)
        {
            GameManager.Instance.Pause();
            // The mode is read before it is overwritten, so the hide branch can put the crosshair
            // back as it was.
            _previousMode = CrosshairController.Instance.Mode;
            CrosshairController.Instance.Mode = CrosshairMode.MouseCursor;
            _pausedText.gameObject.SetActive(state == PauseMenuState.Paused);
            _continueButton.gameObject.SetActive(state == PauseMenuState.Paused);
            UpdateTitleText();
            UpdateBackgroundColor();
            UpdateGameOverTexts();
        }
        else
        {
            CrosshairController.Instance.Mode = _previousMode;
            GameManager.Instance.Unpause();
        }

        _pauseGO.SetActive(visible);
    }

    private void UpdateTitleText()
    {
        string titleText = _state switch
        {
            PauseMenuState.Paused => "Paused",
            PauseMenuState.Win => "Win",
            PauseMenuState.Dead => "Dead",
            _ => throw new System.NotImplementedException(),
        };
    }

    private void UpdateBackgroundColor()
    {
        string backgroundColor;
        // Any state other than Paused, Win or Dead throws; ShowPauseMenu only calls this for
        // visible states, so Disabled never gets here.
        switch (_state)
        {
            case PauseMenuState.Paused:
                backgroundColor = "#655129";
                break;
            case PauseMenuState.Win:
                backgroundColor = "#29654C";
                break;
            case PauseMenuState.Dead:
                backgroundColor = "#652E29";
                break;
            default:
                throw new System.NotImplementedException();
        }

        // The colour is applied only if the hex string parses; otherwise the previous background
        // stays.
        if (ColorUtility.TryParseHtmlString(backgroundColor, out Color color))
        {
            _backgroundImage.color = color;
        }
    }

    private void UpdateGameOverTexts()
    {
        bool visible = _state switch
        {
            PauseMenuState.Win or PauseMenuState.Dead => true,
            _ => false,
        };
        _gameOverText.enabled = visible;
        _gameOverStateText.enabled = visible;
        _scoreText.enabled = visible;
        // The texts are written even when hidden; any state other than Win reads as Dead, and that
        // text is only shown for Dead.
        _gameOverStateText.text = (_state == PauseMenuState.Win ? "Status: Win" : "Status: Dead");
        _scoreText.text = "Score:  " + ScoreSystem.Instance.Score.ToString();
    }

    public void Continue_OnClick()
    {
        ShowPauseMenu(PauseMenuState.Disabled);
    }

    public void RestartLevel_OnClick()
    {
        // Hiding first unpauses and restores the crosshair, then the scene reloads.
        ShowPauseMenu(PauseMenuState.Disabled);
        var activeScene = SceneManager.GetActiveScene();
        SceneManager.LoadScene(activeScene.name);
    }

    public void LoadMainMenu_OnClick()
    {
        ShowPauseMenu(PauseMenuState.Disabled);
        // This overrides the mode restored by hiding, so the main menu starts with a mouse cursor.
        CrosshairController.Instance.Mode = CrosshairMode.MouseCursor;
        SceneManager.LoadScene("MainMenu");
    }
}
