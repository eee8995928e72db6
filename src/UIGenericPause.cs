/*
 * Pauses and resumes the current mini game together with the HUD darkening; the static instance is
 * whichever component last ran Awake. TimedUnpause resumes through a HUD countdown started with 3,
 * which Pause cancels. Quit fires UIEOR.onGameRestart and resets the game the same way the
 * end-of-round screen does.
 */
using UnityEngine;

public class UIGenericPause : MonoBehaviour 
{
	public static UIGenericPause instance;
	
	void Awake()
	{
		instance = this;	
	}
	
	public void Pause()
	{
		if (ManagersMaster.MinigameManager.CurrentMiniGame)
		{
			ManagersMaster.MinigameManager.CurrentMiniGame.SetState(MiniGameStates.Paused);
		}
		
		ManagersMaster.UIMaster.HUDManager.ToggleDarkenator(true);
        ManagersMaster.UIMaster.HUDManager.StopUnpauseCountDown();
}
	
    public void UnPause()
    {
        ResumeGame();
    }

    public void TimedUnpause ()
    {
        ManagersMaster.UIMaster.HUDManager.StartCountDownToUnpause(3, ResumeGame);
    }

	public void ResumeGame()
	{
		if (ManagersMaster.MinigameManager.CurrentMiniGame)
		{
			ManagersMaster.MinigameManager.CurrentMiniGame.SetState(MiniGameStates.InPlay);
		}
		
		ManagersMaster.UIMaster.HUDManager.ToggleDarkenator(false);
	}
	
	public void Quit()
	{
		if(UIEOR.onGameRestart != null)
			UIEOR.onGameRestart();
	
		ManagersMaster.MinigameManager.ResetCurrentMiniGame();
		AudioController.UnpauseCategory("Music_Map");
	}
}
