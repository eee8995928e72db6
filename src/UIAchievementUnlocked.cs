/*
 * Shows queued achievement pop-ups one at a time. Init queues each achievement, and it enables the
 * screen only when no pop-up is already showing. ShowNext sets the title and fires the header
 * animation after a short delay. DisableOrQueueNext, reached through
 * UIAchievementUnlockedNotifier, either shows the next queued entry or hides the screen and clears
 * the active flag.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementUnlocked : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private Text achievementTitle;

    /// <summary>
    /// True from the first ShowNext until the queue is found empty, so later Init calls only
    /// enqueue.
    /// </summary>
    private bool active;
    private Queue<Achievement> achievements = new Queue<Achievement>();

	public void Init(Achievement _achievement)
    {
        achievements.Enqueue(_achievement);

        /// Check whether achievement pop up is already being displayed
        if (!active)
        {
            ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.AchiUnlocked);
            ShowNext();
        }
    }

    public void ShowNext()
    {
        active = true;
        // Queue.Dequeue throws when empty, so callers reach this only after an Enqueue or a Count
        // check.
        Achievement achievement = achievements.Dequeue();
        achievementTitle.text = achievement.DisplayString;
        StartCoroutine(DelayAchievementHeader());
    }

    /// <summary>
    /// Waits two frames after ShowNext before firing the trigger and sound.
    /// </summary>
    IEnumerator DelayAchievementHeader()
    {
        yield return null;
        yield return null;
        animator.SetTrigger("AchiUnlocked");
        AudioController.Play( "UI_Achieve" );
    }

    /// Hide this panel or start displaying the next achievement from the queue
    public void DisableOrQueueNext()
    {
        if (achievements.Count > 0)
        {
            ShowNext();
        }
        else
        {
            ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.AchiUnlocked);
            active = false;
        }
    }
}
