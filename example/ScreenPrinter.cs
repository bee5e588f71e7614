/*
 * Prints one text frame of the screen: the scene and time, the rig and crosshair mode, hearts,
 * non-empty labels, clickable rectangles, renderers in view of the main camera, then sounds and
 * log lines not yet printed. Two counters remember how far the sound and log lists were printed,
 * so each entry is printed once across calls.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Prints the screen as text, as the player would see it, with the sounds and log lines since the
/// last print.
/// </summary>
public sealed class ScreenPrinter
{
    private int _soundsShown;
    private int _logsShown;

    public void Print()
    {
        Console.WriteLine($"== {SceneManager.GetActiveScene().name}  t={Time.time:F2}s");
        if (SceneInfoManager.Instance != null && SceneInfoManager.Instance.CameraRig != null)
        {
            Console.WriteLine($"rig {SceneInfoManager.Instance.CameraRig.position}  crosshair mode {CrosshairController.Instance?.Mode}");
        }
        var objects = EngineHost.SceneObjects.ToArray();
        // Only the HUD hearts, named Heart1 to Heart3, start with "Heart".
        Image[] hearts = objects.Where(o => o.name.StartsWith("Heart")).Select(o => o.GetComponent<Image>()).ToArray();
        if (hearts.Length > 0)
        {
            // A disabled heart prints as a space, a HeartFull sprite as ♥, and any other sprite as
            // ♡.
            Console.WriteLine("hearts " + string.Concat(hearts.Select(h => !h.enabled ? " " : h.sprite?.name == "HeartFull" ? "♥" : "♡")));
        }
        foreach (TextMeshProUGUI text in objects.Select(o => o.GetComponent<TextMeshProUGUI>()).Where(t => t != null && t.enabled && t.text != ""))
        {
            Console.WriteLine($"text {text.name}: {text.text}");
        }
        foreach (GameObject gameObject in objects)
        {
            Image image = gameObject.GetComponent<Image>();
            // Buttons and QTE markers count as clickable; they print as x and y ranges for the
            // mouse command.
            bool clickable = gameObject.GetComponent<Button>() != null || gameObject.GetComponent<QtePointMarker>() != null;
            if (clickable && image != null && image.enabled)
            {
                Vector3 center = gameObject.transform.position;
                // The rect size is scaled by lossyScale.x on both axes.
                Vector2 size = ((RectTransform)gameObject.transform).sizeDelta * gameObject.transform.lossyScale.x;
                Console.WriteLine($"[{gameObject.name}] x {center.x - size.x / 2f:F0}..{center.x + size.x / 2f:F0}, y {center.y - size.y / 2f:F0}..{center.y + size.y / 2f:F0}");
            }
        }
        Camera camera = Camera.main;
        if (camera != null)
        {
            foreach (Renderer renderer in objects.Select(o => o.GetComponent<Renderer>()).Where(r => r != null && r.enabled))
            {
                Vector3 point = camera.WorldToScreenPoint(renderer.transform.position);
                // z above 0 means in front of the camera; the point must also fall inside the
                // screen.
                if (point.z > 0f && point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height)
                {
                    // A child renderer is shown with its root's name, as in Zombie/Body.
                    string name = renderer.transform.parent == null ? renderer.name : renderer.transform.root.name + "/" + renderer.name;
                    Console.WriteLine($"in view {name} at {point.x:F0} {point.y:F0}, {point.z:F1} m");
                }
            }
        }
        foreach (var (source, clip) in EngineHost.Sounds.Skip(_soundsShown))
        {
            Console.WriteLine($"sound {clip.name}");
        }
        // After the print the counter is moved to the list's end.
        _soundsShown = EngineHost.Sounds.Count;
        foreach (string line in EngineHost.Logs.Skip(_logsShown))
        {
            Console.WriteLine($"log {line}");
        }
        _logsShown = EngineHost.Logs.Count;
    }
}
