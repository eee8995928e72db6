using UnityEngine;

/// <summary>
/// A kit with a wind zone: the trigger collider on this object spans the zone, and the wind blows
/// toward windDirection while the skier is inside it.
/// </summary>
public class SkiAdventureWindKit : SkiAdventureKit
{
	[SerializeField] private SkiAdventureWindManager.WindDirection windDirection = default;

	public SkiAdventureWindManager.WindDirection WindDirection { get { return windDirection; } }

	private void OnTriggerEnter(Collider _other)
	{
		if (_other.gameObject.layer == (int)Layer.Player)
		{
			SkiAdventureMiniGame miniGame = ManagersMaster.MinigameManager.CurrentMiniGame as SkiAdventureMiniGame;

			miniGame.LastWindTriggerPos = _other.transform.position.z;
			miniGame.WindManager.Direction = windDirection;
			miniGame.WindManager.SetState(SkiAdventureWindManager.WindState.Blowing);
		}
	}

	private void OnTriggerExit(Collider _other)
	{
		if (_other.gameObject.layer == (int)Layer.Player)
		{
			(ManagersMaster.MinigameManager.CurrentMiniGame as SkiAdventureMiniGame).WindManager.SetState(SkiAdventureWindManager.WindState.Dead);
		}
	}
}
