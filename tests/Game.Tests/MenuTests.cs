/*
 * Tests the main menu, the pause, win and death screens, the retry panel and the scene info
 * singleton by driving a simulated engine. Each test builds or loads scenes, feeds input by
 * setting the mouse position, clicking or pressing an action, and advances frames. It then
 * inspects objects found by name. The helpers click, load the level and compare colours written as
 * HTML hex strings.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

/// <summary>
/// The main menu, the pause, win and death screens, the retry panel and the scene info.
/// </summary>
public class MenuTests : SceneTest
{
    /// <summary>
    /// Select runs before FirstOrDefault, so the first object with that name decides the result
    /// even if it lacks the component. With no such object the result is null. The tests use that
    /// null to show a screen was destroyed.
    /// </summary>
    private static T Find<T>(string name) =>
        EngineHost.SceneObjects.Where(o => o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault();

    /// <summary>
    /// The frame after the click lets the click's effects settle before the caller asserts.
    /// </summary>
    private static void ClickAt(float x, float y)
    {
        EngineHost.MousePosition = new Vector2(x, y);
        EngineHost.Click();
        EngineHost.Frame();
    }

    private static void LoadLevel()
    {
        // MainMenu is only registered, not loaded, so the pause menu's main-menu button can later
        // load it by name.
        EngineHost.RegisterScene("MainMenu", MainMenuScene.Build);
        EngineHost.LoadScene("Level1", Level1Scene.Build);
        EngineHost.Frame();
    }

    private static void AssertColor(string html, Color actual)
    {
        ColorUtility.TryParseHtmlString(html, out Color expected);
        Assert.Equal(expected, actual);
    }

    [Fact]
    public void MainMenuShowsCreditsLoadsTheGameAndQuits()
    {
        EngineHost.RegisterScene("Level1", Level1Scene.Build);
        EngineHost.LoadScene("MainMenu", MainMenuScene.Build);

        // Buttons are hit purely by screen position. A y of 360 opens the credits, 180 closes
        // them, 260 quits and 460 starts Level1.
        ClickAt(640f, 360f);
        Assert.NotNull(Find<TextMeshProUGUI>("CreditsText"));
        ClickAt(640f, 180f);
        Assert.Null(Find<TextMeshProUGUI>("CreditsText"));
        ClickAt(640f, 260f);
        // Clicks are still processed after quitting, which lets the same test go on to press the
        // start button.
        Assert.False(EngineHost.IsRunning);

        ClickAt(640f, 460f);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.NotNull(PauseMenu.Instance);
    }

    [Fact]
    public void PauseOpensClosesRestartsAndLeavesForTheMainMenu()
    {
        LoadLevel();

        EngineHost.Press("Pause");
        EngineHost.Frame();
        // Pausing sets the time scale to 0 and swaps the crosshair for the mouse cursor. Unpausing
        // reverses both.
        Assert.True(GameManager.Instance.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CrosshairMode.MouseCursor, CrosshairController.Instance.Mode);
        Assert.Equal("Paused", Find<TextMeshProUGUI>("PausedText").text);
        AssertColor("#655129", Find<Image>("Background").color);
        EngineHost.Press("Pause");
        EngineHost.Frame();
        Assert.Null(Find<Image>("Background"));
        Assert.Equal(CrosshairMode.Crosshair, CrosshairController.Instance.Mode);

        EngineHost.Press("Pause");
        EngineHost.Frame();
        // Passing a null pointer event presses the button directly, without a mouse position.
        Find<Button>("Continue").OnPointerClick(null);
        Assert.False(GameManager.Instance.IsPaused);
        Assert.Equal(1f, Time.timeScale);

        // The old instance is kept so the test can check that the restart destroyed it. Unity's
        // overloaded == reports destroyed objects as null, which is why this uses == rather than
        // Assert.Null.
        PauseMenu before = PauseMenu.Instance;
        EngineHost.Press("Pause");
        EngineHost.Frame();
        before.RestartLevel_OnClick();
        EngineHost.Frame();
        Assert.True(before == null);
        Assert.NotNull(PauseMenu.Instance);
        Assert.Equal(1f, Time.timeScale);

        EngineHost.Frame();
        PauseMenu.Instance.LoadMainMenu_OnClick();
        EngineHost.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void EnteringTheFinishShowsTheWinScreenWhichPauseCannotClose()
    {
        LoadLevel();
        ScoreSystem.Instance.AddScore(42);

        // A rig z of 29.5 places the camera in the level's finish area. The win screen appears on
        // the next frame.
        SceneInfoManager.Instance.CameraRig.position = new Vector3(0f, 1.6f, 29.5f);
        EngineHost.Frame();
        Assert.Equal("Status: Win", Find<TextMeshProUGUI>("StatusText").text);
        Assert.Equal("Score:  42", Find<TextMeshProUGUI>("FinalScoreText").text);
        AssertColor("#29654C", Find<Image>("Background").color);
        Assert.Null(Find<Button>("Continue"));

        // The win screen has no Continue button, and pressing Pause leaves it open and the game
        // paused.
        EngineHost.Press("Pause");
        EngineHost.Frame();
        Assert.NotNull(Find<Image>("Background"));
        Assert.True(GameManager.Instance.IsPaused);
    }

    [Fact]
    public void DeathShowsTheDeadScreen()
    {
        LoadLevel();

        // Three damage is enough to kill the player here. The dead screen is checked without a
        // frame, so it appears during TakeDamage.
        SceneInfoManager.Instance.Player.Health.TakeDamage(3);

        Assert.Equal("Status: Dead", Find<TextMeshProUGUI>("StatusText").text);
        AssertColor("#652E29", Find<Image>("Background").color);
        Assert.True(Find<TextMeshProUGUI>("FinalScoreText").enabled);
    }

    [Fact]
    public void RetryPanelShowsTheResultAndReloadsTheScene()
    {
        // These locals are captured by the build lambda and filled each time Level1 is built. A
        // reload therefore reassigns them to the new objects.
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

        // ShowResult(false) writes "DIED", shows the score as a plain number, freezes time and
        // shows the cursor. Calling ShowResult(true) afterwards only changes the text to "WON".
        RetryPanel.Instance.ShowResult(false);
        Assert.True(panel.activeSelf);
        Assert.Equal("DIED", result.text);
        Assert.Equal("7", score.text);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.visible);
        RetryPanel.Instance.ShowResult(true);
        Assert.Equal("WON", result.text);

        GameObject before = panel;
        // The retry reloads Level1, which reruns the build lambda. before then refers to the
        // destroyed panel, and panel to the new, hidden one.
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
            // The second SceneInfoManager is built in the same scene with no fields set. After a
            // frame it has destroyed itself, and Instance keeps the first one's player and rig.
            second = Add<SceneInfoManager>(Go("Duplicate"));
        });
        EngineHost.Frame();

        Assert.Same(player, SceneInfoManager.Instance.Player);
        Assert.Equal("Rig", SceneInfoManager.Instance.CameraRig.name);
        Assert.True(second == null);
    }
}
