using UnityEngine;
using UnityEngine.UI;

public class UIVignette : MonoBehaviour
{
    [SerializeField]
    private Image VignetteImage = null;

    /// <summary>
    /// Null until Init, so the setters below need Init first.
    /// </summary>
    private Material imageMat = null;

    /// <summary>
    /// Default pinch of the image
    /// </summary>
    private float defaultVignettePinch = 0.0f;

    /// <summary>
    /// Init the vignette
    /// </summary>
    public void Init()
    {
        //Create a new instance of the image material so we don't edit the default file
        imageMat = Instantiate(VignetteImage.material);
        // The image uses its own copy, so pinch and intensity changes leave the shared material
        // untouched.
        VignetteImage.material = imageMat;
        // Read from the fresh copy before any SetVignettePinch, so ResetPinch returns to the
        // authored value.
        defaultVignettePinch = imageMat.GetFloat("_Pinch");
    }

    /// <summary>
    /// Change the vignette intensity
    /// </summary>
    public void SetVignetteIntensity(float _intensity)
    {
        imageMat.SetFloat("_Intensity", _intensity);
    }

    /// <summary>
    /// Change the vignette pinch
    /// </summary>
    public void SetVignettePinch(float _pinch)
    {
        imageMat.SetFloat("_Pinch", _pinch);
    }

    /// <summary>
    /// Reset the pinch back to its default value
    /// 
    /// NOTE: We expose this here as we almost always want the pinch to go back to its default (by design) with the miniGames and
    /// its simple not worth adding all of the animation code to support it. 
    /// </summary>
    public void ResetPinch()
    {
        imageMat.SetFloat("_Pinch", defaultVignettePinch);
    }
}
