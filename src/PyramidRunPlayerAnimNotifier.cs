/*
 * Relays animation events from the player's animator to the minigame set by Init, which must run
 * before any event fires.
 */
using UnityEngine;

public class PyramidRunPlayerAnimNotifier : MonoBehaviour
{
	private PyramidRunMiniGame manager;

	public void Init( PyramidRunMiniGame _manager )
	{
		manager = _manager;
	}

	public void Split()
	{
		manager.Split();
	}

	public void StumbleCompleted()
	{
		manager.FinishStumbling();
	}
}
