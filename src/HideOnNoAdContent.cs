/*
 * Keeps its game object active only while a rewarded ad can be watched and an ad for the scope of
 * the chosen type is ready. The component stays registered with Analytics from Awake until
 * OnDestroy, even while its object is hidden.
 */
using UnityEngine;

public class HideOnNoAdContent : MonoBehaviour
{

	public Analytics.AdType type = Analytics.AdType.DefaultVideo;
	string scope;

	void Awake()
	{
		scope = Analytics.GetScopeFromAdType(type);
		Analytics.AddHideOnNoAdContentButton(this);
	}

	void OnDestroy()
	{
		Analytics.RemoveHideOnNoAdContentButton(this);
	}

	void OnEnable()
	{
		Tick(0);
	}

    public void Tick(float dt)
    {
        // Enable(false) on this component freezes the current visibility until it is re-enabled.
        if (!enabled)
        {
            return;
        }

        bool show = Analytics.CanWatchRewardedAd() && Analytics.IsAdReady(scope, false);
        if (gameObject.activeInHierarchy != show)
        {
            gameObject.SetActive(show);
        }
    }

	public static void Enable( bool enabled, GameObject gameObject ) {

		HideOnNoAdContent content = gameObject == null ? null : gameObject.GetComponent<HideOnNoAdContent>();
		if( content == null ) {
			return;
		}
		content.enabled = enabled;
	}
}
