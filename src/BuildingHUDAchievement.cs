using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One repair requirement in the building panel: what it asks, how far along it is, and whether
/// it is met.
/// </summary>
public class BuildingHUDAchievement : MonoBehaviour
{
	[SerializeField] private Text descriptionText;
	[SerializeField] private Image progressFill;
	[SerializeField] private GameObject metObject;
	[SerializeField] private Animator animator;

	private Achievement achievement;

	public void Init(string _achievementId)
	{
		achievement = AchievementManager.GetAchievement(_achievementId);

		bool met = achievement.AchievementState != AchievementState.NotAchieved;

		descriptionText.text = achievement.DisplayString;
		progressFill.fillAmount = met ? 1f : Mathf.Clamp01(achievement.FillProgress);
		metObject.SetActive(met);
	}

	/// <summary>
	/// Runs once the panel has been enabled, since an animator only takes parameters while active.
	/// </summary>
	public void UpdateAnims()
	{
		if (achievement != null && gameObject.activeInHierarchy)
		{
			animator.SetBool("Complete", achievement.AchievementState != AchievementState.NotAchieved);
		}
	}
}
