/*
 * Entry points for UI events: loading or starting a mini-game through MinigameManager, each with
 * its own sound, and re-enabling the start screen's perk info button.
 */
using UnityEngine;

/// <summary>
/// Notifier so that the game can be called from the UI
/// </summary>
public class UIMiniGameStartNotifier : MonoBehaviour
{
    [SerializeField]
    private MiniGameType miniGameType = MiniGameType.None;
    [SerializeField]
    private MapType mapDependancy = MapType.None;

    public void LoadMiniGame()
    {
        // A locked map dependency only logs an error; the load still goes ahead.
        if (!ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(mapDependancy))
        {
            Debug.LogError("Minigame isn't unlocked but is being accessed");
        }

        ManagersMaster.MinigameManager.LoadMiniGame(miniGameType);
        AudioController.Play("UI_Tab_Minor");
    }

    public void StartMiniGame()
    {
        ManagersMaster.MinigameManager.StartMiniGame();
        AudioController.Play("UI_Gong");
    }

    public void EnablePerkInfoButton()
    {
        ManagersMaster.UIMaster.UIMiniGameStart.TogglePerkInfoButton(true);
    }
}
