/*
 * Starts a named sound when this obstacle's viewport x enters a band around zero and stops it once
 * x falls below that band, using the camera named by the obstacle; OnDeSpawn stops whatever is
 * still playing.
 */
using UnityEngine;

public class ObstacleAudioTrigger : MonoBehaviour 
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
	}

	
	protected Vector2 GetViewportPoint()
	{
		currentPosition = CachedTransform.position;
		return Cam.WorldToViewportPoint(currentPosition);
	}

	void Update()
	{
		screenPos = GetViewportPoint();
		// The null check keeps one sound per obstacle; at x beyond +screenDistance a playing sound
		// is left running.
		if (screenPos.x < screenDistance && screenPos.x > -screenDistance && audioObj == null)
		{
			audioObj = AudioController.Play(audioName);
		}
		else if (screenPos.x < -screenDistance && audioObj != null)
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
