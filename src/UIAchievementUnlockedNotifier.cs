/*
 * Forwards DisableOrQueueNext to the shared UIAchievementUnlocked instance.
 */
using UnityEngine;

public class UIAchievementUnlockedNotifier : MonoBehaviour
{
    public void DisableOrQueueNext()
    {
        ManagersMaster.UIMaster.UIAchievementUnlocked.DisableOrQueueNext();
    }
}
