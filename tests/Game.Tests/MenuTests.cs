using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs J1 to J5 and J37: the main menu, the pause, win and death screens, the retry panel and the
/// scene info.
/// </summary>
public class MenuTests : SceneTest
{
    private PauseMenu _pauseMenu;
    private GameObject _pauseObject;
    private Image _background;
    private TextMeshProUGUI _pausedText;
    private TextMeshProUGUI _stateText;
    private TextMeshProUGUI _scoreText;
    private Button _continue;
    private Health _health;
    private Rigidbody _rig;

    private static Button MenuButton(string name, Transform canvas, float y, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Add<Button>(Go(name, canvas));
        Add<Image>(button.gameObject).GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, y);
        button.onClick.AddListener(onClick);
        return button;
    }

    private static void ClickAt(float y)
    {
        EngineHost.MousePosition = new Vector2(640f, 360f + y);
        EngineHost.Click();
        EngineHost.Frame();
    }

    private void RegisterScenes()
    {
        EngineHost.RegisterScene("MainMenu", () =>
        {
            GameObject canvas = Go("Canvas");
            Add<Canvas>(canvas);
            GameObject credits = Go("Credits", canvas.transform);
            credits.SetActive(false);
            MainMenu menu = Add<MainMenu>(canvas, ("_creditsGO", credits));
            MenuButton("Play", canvas.transform, 100f, menu.LoadGame);
            MenuButton("Credits", canvas.transform, -100f, menu.ShowCredits);
            MenuButton("Quit", canvas.transform, -300f, menu.QuitGame);
            MenuButton("Back", credits.transform, 300f, menu.ResetMenu);
        });
        EngineHost.RegisterScene("Level1", () =>
        {
            Add<GameManager>(Go("GameManager"));
            Add<ScoreSystem>(Go("ScoreSystem"));
            GameObject playerObject = Go("Player");
            _health = Add<Health>(playerObject, ("_maxHp", 1));
            Player player = Add<Player>(playerObject, ("Health", _health));
            _rig = Add<Rigidbody>(playerObject);
            playerObject.AddComponent<BoxCollider>();
            Add<SceneInfoManager>(Go("SceneInfo"), ("_player", player));
            GameObject canvas = Go("Canvas");
            Add<Canvas>(canvas);
            Add<CrosshairController>(canvas, ("_mode", CrosshairMode.Crosshair), ("_crosshairRect", Add<Image>(Go("Crosshair", canvas.transform)).GetComponent<RectTransform>()),
                ("_shootAction", Action("Shoot")), ("_reloadAction", Action("Reload")));
            Add<DamageOverlay>(canvas, ("_damageImage", Add<Image>(Go("Damage", canvas.transform))), ("_frozenImage", Add<Image>(Go("Frozen", canvas.transform))));
            _pauseObject = Go("PausePanel", canvas.transform);
            _pauseObject.SetActive(false);
            _background = Add<Image>(_pauseObject);
            _pausedText = Add<TextMeshProUGUI>(Go("Paused", _pauseObject.transform));
            _stateText = Add<TextMeshProUGUI>(Go("State", _pauseObject.transform));
            _scoreText = Add<TextMeshProUGUI>(Go("Score", _pauseObject.transform));
            _continue = Add<Button>(Go("Continue", _pauseObject.transform));
            _pauseMenu = Add<PauseMenu>(canvas, ("_pauseGO", _pauseObject), ("_continueButton", _continue), ("_backgroundImage", _background),
                ("_pausedText", _pausedText), ("_gameOverText", Add<TextMeshProUGUI>(Go("GameOver", _pauseObject.transform))),
                ("_gameOverStateText", _stateText), ("_scoreText", _scoreText), ("_pauseAction", Action("Pause")));
            GameObject finish = Go("Finish");
            finish.transform.position = new Vector3(0f, 0f, 10f);
            finish.AddComponent<BoxCollider>().isTrigger = true;
            Add<LevelFinishedTrigger>(finish);
        });
    }

    private static void AssertColor(string html, Color actual)
    {
        ColorUtility.TryParseHtmlString(html, out Color expected);
        Assert.Equal(expected, actual);
    }

    [Fact]
    public void MainMenuShowsCreditsLoadsTheGameAndQuits()
    {
        RegisterScenes();
        EngineHost.LoadScene("MainMenu");
        GameObject credits = Object.FindAnyObjectByType<MainMenu>().transform.GetChild(0).gameObject;

        ClickAt(-100f);
        Assert.True(credits.activeSelf);
        ClickAt(300f);
        Assert.False(credits.activeSelf);
        ClickAt(-300f);
        Assert.False(EngineHost.IsRunning);

        ClickAt(100f);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.NotNull(PauseMenu.Instance);
    }

    [Fact]
    public void PauseOpensClosesRestartsAndLeavesForTheMainMenu()
    {
        RegisterScenes();
        EngineHost.LoadScene("Level1");
        EngineHost.Frame();

        EngineHost.Press("Pause");
        EngineHost.Frame();
        Assert.True(GameManager.Instance.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CrosshairMode.MouseCursor, CrosshairController.Instance.Mode);
        Assert.True(_pauseObject.activeSelf && _pausedText.gameObject.activeSelf && _continue.gameObject.activeSelf);
        AssertColor("#655129", _background.color);
        EngineHost.Press("Pause");
        EngineHost.Frame();
        Assert.False(_pauseObject.activeSelf);
        Assert.Equal(CrosshairMode.Crosshair, CrosshairController.Instance.Mode);

        EngineHost.Press("Pause");
        EngineHost.Frame();
        _pauseMenu.Continue_OnClick();
        Assert.False(GameManager.Instance.IsPaused);
        Assert.Equal(1f, Time.timeScale);

        PauseMenu before = _pauseMenu;
        EngineHost.Press("Pause");
        EngineHost.Frame();
        _pauseMenu.RestartLevel_OnClick();
        EngineHost.Frame();
        Assert.True(before == null);
        Assert.NotSame(before, PauseMenu.Instance);
        Assert.Equal(1f, Time.timeScale);

        _pauseMenu.LoadMainMenu_OnClick();
        EngineHost.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void EnteringTheFinishShowsTheWinScreenWhichPauseCannotClose()
    {
        RegisterScenes();
        EngineHost.LoadScene("Level1");
        EngineHost.Frame();
        ScoreSystem.Instance.AddScore(42);

        _rig.transform.position = new Vector3(0f, 0f, 9.5f);
        EngineHost.Frame();
        Assert.Equal("Status: Win", _stateText.text);
        Assert.Equal("Score:  42", _scoreText.text);
        AssertColor("#29654C", _background.color);
        Assert.False(_continue.gameObject.activeSelf);

        EngineHost.Press("Pause");
        EngineHost.Frame();
        Assert.True(_pauseObject.activeSelf);
        Assert.True(GameManager.Instance.IsPaused);
    }

    [Fact]
    public void DeathShowsTheDeadScreen()
    {
        RegisterScenes();
        EngineHost.LoadScene("Level1");
        EngineHost.Frame();

        _health.TakeDamage(1);

        Assert.True(_pauseObject.activeSelf);
        Assert.Equal("Status: Dead", _stateText.text);
        AssertColor("#652E29", _background.color);
        Assert.True(_stateText.enabled && _scoreText.enabled);
    }

    [Fact]
    public void RetryPanelShowsTheResultAndReloadsTheScene()
    {
        GameObject panel = null;
        TextMeshProUGUI result = null;
        TextMeshProUGUI score = null;
        EngineHost.RegisterScene("Level1", () =>
        {
            Add<ScoreSystem>(Go("ScoreSystem"));
            panel = Go("Panel");
            result = Add<TextMeshProUGUI>(Go("Result", panel.transform));
            score = Add<TextMeshProUGUI>(Go("Score", panel.transform));
            Add<RetryPanel>(Go("Retry"), ("_retryPanel", panel), ("_gameOverText", result), ("_scoreText", score));
        });
        EngineHost.LoadScene("Level1");
        EngineHost.Frame();
        Assert.False(panel.activeSelf);
        ScoreSystem.Instance.AddScore(7);

        RetryPanel.Instance.ShowResult(false);
        Assert.True(panel.activeSelf);
        Assert.Equal("DIED", result.text);
        Assert.Equal("7", score.text);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.visible);
        RetryPanel.Instance.ShowResult(true);
        Assert.Equal("WON", result.text);

        GameObject before = panel;
        RetryPanel.Instance.OnRetryButtonClick();
        EngineHost.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(before == null);
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void FirstSceneInfoManagerServesAndASecondDestroysItself()
    {
        SceneInfoManager second = null;
        Player player = null;
        Load(() =>
        {
            player = Add<Player>(Go("Player"));
            Add<SceneInfoManager>(Go("SceneInfo"), ("_player", player), ("_cameraRig", Go("Rig").transform));
            second = Add<SceneInfoManager>(Go("Duplicate"));
        });
        EngineHost.Frame();

        Assert.Same(player, SceneInfoManager.Instance.Player);
        Assert.Equal("Rig", SceneInfoManager.Instance.CameraRig.name);
        Assert.True(second == null);
    }
}
