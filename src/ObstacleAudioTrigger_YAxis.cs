/*
 * Starts a named sound while this object is within screenDistance of the current
 * SpaceDriftMiniGame's player transform and stops it once farther, comparing squared distances;
 * OnDeSpawn stops any playing sound.
 */
using UnityEngine;

public class ObstacleAudioTrigger_YAxis : MonoBehaviour 
{
	[SerializeField] private string audioName;
	[SerializeField] private float screenDistance;
	[SerializeField] private Obstacle obstacle;
	
	private bool isPlaying = false;
	private AudioObject audioObj;
	private Camera Cam;

	private Vector3 currentPosition;
	private Transform cachedTransform;
	private Vector2 screenPos;

	private SpaceDriftMiniGame miniGame;

	private Transform CachedTransform
	{
		get
		{
			if(cachedTransform == null)
			{
				cachedTransform = transform;
			}
			
			return cachedTransform;
		}
	}

	void Awake()
	{
		Cam = ManagersMaster.GetCamera(obstacle.cameraToUse);

		miniGame = (SpaceDriftMiniGame)ManagersMaster.MinigameManager.CurrentMiniGame;
		// Squared once here so Update can compare against squared distances without a square root;
		// e.g. 5 becomes 25.
		screenDistance *= screenDistance;
	}

	
	protected Vector2 GetViewportPoint()
	{
		currentPosition = CachedTransform.position;
		return Cam.WorldToViewportPoint(currentPosition);
	}

	void Update()
	{
		// The Vector3 difference converts to Vector2, dropping z, so only x and y distance counts.
		float distance = Vector2.SqrMagnitude (transform.position - miniGame.cachedPlayerTransform.position);
		if (distance < screenDistance && audioObj == null)
		{
			audioObj = AudioController.Play(audioName);
		}
		else if (distance > screenDistance && audioObj != null)
		{
			audioObj.Stop();
			audioObj = null;
		}
	}

	public void OnDeSpawn()
	{
		if(audioObj != null)
		{
			audioObj.Stop();
		}
		
		audioObj = null;
	}
}
