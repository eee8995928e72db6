using UnityEngine;
using UnityEngine.UI;

public class UIScreenFlash : MonoBehaviour
{
    [SerializeField]
    private Graphic graphic = null;
    [SerializeField]
    private AnimationCurve alpha = null;

    private Color cachedColor;
    private float currentFlashLength;
    /// <summary>
    /// Starts above 1, so Update does nothing until StartFlash runs.
    /// </summary>
    private float currentPercentage = 2.0f;

    private void Start()
    {
        if (graphic)
        {
            cachedColor = graphic.color;
        }
        else
        {
            Debug.LogWarning("No graphic attached to " + gameObject.name, gameObject);
            // Without a graphic the object turns itself off, so Update never touches a null
            // graphic.
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (currentPercentage < 1.0f)
        {
            // Unscaled time keeps the flash running while time scale is 0. A 0.2 s flash at 60 fps
            // advances about 0.083 per frame, about 12 frames.
            currentPercentage += Time.unscaledDeltaTime * (1.0f / currentFlashLength);

            cachedColor.a = alpha.Evaluate(currentPercentage);
            graphic.color = cachedColor;

            if (currentPercentage >= 1.0f)
            {
                // Progress stays at or above 1, so the next StartFlash restarts from 0.
                graphic.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Begin our animation process for the flash
    /// </summary>
    /// <param name="_color">Color to flash to</param>
    public void StartFlash(Color _color, float _time = 0.2f)
    {
        cachedColor = _color;
        currentFlashLength = _time;

        if (currentPercentage >= 1.0f)
        {
            currentPercentage = 0.0f;
            graphic.gameObject.SetActive(true);
        }
        else if (currentPercentage > 0.5f) //if we have already faded flash a bit we need to avoid a large pop so we bring it back to the start of the anim
        {
            // Mirrored around the midpoint, e.g. 0.7 becomes 0.3. Below 0.5 the flash just
            // continues with the new colour and length.
            currentPercentage = 1.0f - currentPercentage;
        }
    }
}
