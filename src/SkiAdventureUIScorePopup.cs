using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A world-space label such as "+50" or "Miss" that goes back to its pool after a while.
/// </summary>
public class SkiAdventureUIScorePopup : MonoBehaviour
{
	[SerializeField] private Text text;
	[SerializeField] private float lifeTime = 1f;

	private RecycleStack owner;
	private float timeShown;

	public void Init(string _text, RecycleStack _owner)
	{
		text.text = _text;
		owner = _owner;
		timeShown = 0f;
	}

	private void Update()
	{
		timeShown += Time.deltaTime;

		if (timeShown >= lifeTime && owner != null)
		{
			RecycleStack stack = owner;
			owner = null;
			stack.Recycle(gameObject);
		}
	}
}
