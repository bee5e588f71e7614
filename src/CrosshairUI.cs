using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the reload fill image on a radial overlay.
/// </summary>
public class CrosshairUI : MonoBehaviour
{
    [SerializeField]
    private Image fillImage;

    /// <summary>
    /// Sets the reload progress shown by the fill image.
    /// </summary>
    /// <param name="t">Reload progress from 0 to 1.</param>
    public void SetReloadProgress(float t)
    {
        // t is not clamped here. Image.fillAmount itself clamps to the 0 to 1 range.
        fillImage.fillAmount = t;
    }

    /// <summary>
    /// Restores the fill image to the fully loaded state.
    /// </summary>
    public void ResetReload()
    {
        fillImage.fillAmount = 1f;
    }
}
