/*
 * Builds the main menu canvas: a title, Play, Credits and Quit buttons wired to MainMenu's
 * methods, and a credits panel with a Back button.
 */
using UnityEngine;

/// <summary>
/// The scene MainMenu: the menu's buttons and the credits panel.
/// </summary>
public static class MainMenuScene
{
    public static void Build()
    {
        GameObject canvas = SceneKit.Go("Canvas");
        SceneKit.Add<Canvas>(canvas);
        SceneKit.Text("Title", canvas.transform, new Vector2(0f, 250f), "RAIL SHOOTER");
        GameObject credits = SceneKit.Go("CreditsPanel", canvas.transform);
        // MainMenu sits on the canvas and is made before the buttons, since their listeners are
        // its methods.
        MainMenu menu = SceneKit.Add<MainMenu>(canvas, ("_creditsGO", credits));
        SceneKit.Button("Play", canvas.transform, new Vector2(0f, 100f), menu.LoadGame);
        SceneKit.Button("Credits", canvas.transform, new Vector2(0f, 0f), menu.ShowCredits);
        SceneKit.Button("Quit", canvas.transform, new Vector2(0f, -100f), menu.QuitGame);
        SceneKit.Picture("CreditsBackground", credits.transform, Vector2.zero, new Vector2(600f, 500f), raycastTarget: true);
        SceneKit.Text("CreditsText", credits.transform, new Vector2(0f, 100f), "Made by the rail shooter team");
        SceneKit.Button("Back", credits.transform, new Vector2(0f, -180f), menu.ResetMenu);
        // Credits stay hidden until MainMenu shows them.
        credits.SetActive(false);
    }
}
