/*
 * On each enable, shows the exit button only once the ach_score_aero_1 achievement is achieved.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPauseDisplay : MonoBehaviour
{
    public Button myExitButton;
    private void OnEnable()
    {
        if (myExitButton != null)
        {
            myExitButton.gameObject.SetActive(AchievementManager.GetAchievement("ach_score_aero_1").AchievementState == AchievementState.Achieved);
        }

    }
}
