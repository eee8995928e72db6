/*
 * Plays a death impact on the camera. It starts an optional screen flash and camera shake. Then,
 * over totalTime unscaled seconds, it moves and rotates the camera from its local pose recorded in
 * Awake toward the target values, following the curves. It can also drive Time.timeScale from a
 * curve. PlayWithoutZoom plays only the flash and shake, and RevertToDefaults puts back the
 * recorded pose.
 */
using System.Collections;
using UnityEngine;


public class DeathImpactHandler : MonoBehaviour
{
	[Header("References")]

	[SerializeField] private Transform camera;
	[SerializeField] private AdditiveScreenShake cameraShake;

	[Header("Settings")]
	[SerializeField] private float totalTime;
	[Space(5)]
	[SerializeField] private bool shouldFlash = false;
	[SerializeField] private Color flashColor = Color.white;
	[SerializeField] private float flashTime = 0.2f;
	[Space(5)]
	[SerializeField] private bool shouldShake = false;
	[SerializeField] private AdditiveScreenShake.ShakeInfo shakeInfo;
	[Space(5)]
	[SerializeField] private bool shouldSlowMo;

	[Header("Targets")]
	[SerializeField] private Vector3 targetCamPos;
	[SerializeField] private Vector3 targetCamRot;

	[Header("Curves")]
	[SerializeField] private AnimationCurve camMoveCurve;
	[SerializeField] private AnimationCurve camRotateCurve;
	[SerializeField] private AnimationCurve slowMoCurve;

	private Vector3 originalCamPos;
	private Vector3 originalCamRot;


	private void Awake()
	{
		// Stored as a local pose so RevertToDefaults can restore it exactly.
		originalCamPos = camera.localPosition;
		originalCamRot = camera.localRotation.eulerAngles;
	}

	public void PlayDefaultImpact()
	{
		StartCoroutine( PlayImpact() );
	}
    public void PlayWithoutZoom()
    {
		if(shouldFlash)
		{
			ManagersMaster.UIMaster.ScreenFlash.StartFlash(flashColor, flashTime);
		}
		if(shouldShake && cameraShake != null )
		{
			cameraShake.Init( shakeInfo, false );
		}
    }
	private IEnumerator PlayImpact()
	{
		if( shouldFlash )
		{
			ManagersMaster.UIMaster.ScreenFlash.StartFlash( flashColor, flashTime );
		}

		if( shouldShake && cameraShake != null )
		{
			cameraShake.Init( shakeInfo, false );
		}

		float t = 0.0f;
		// The loop stops once t reaches 1, so the last sample of each curve is taken at a t just
		// below 1.
		while( t < 1 )
		{
			camera.localPosition = Vector3.Lerp( originalCamPos, targetCamPos, camMoveCurve.Evaluate( t ) );

			// Euler angles are lerped one component at a time, so going from 350 to 10 degrees
			// passes through 180 rather than wrapping.
			Vector3 rot = Vector3.Lerp( originalCamRot, targetCamRot, camRotateCurve.Evaluate( t ) );
			camera.localRotation = Quaternion.Euler( rot.x, rot.y, rot.z );

			if( shouldSlowMo )
			{
				// After the loop, Time.timeScale keeps the value from the last frame.
				Time.timeScale = slowMoCurve.Evaluate( t );
			}

			// Uses unscaled time so slow motion does not stretch the sequence. Example: with
			// totalTime 2, t rises by 0.5 per real second.
			t += Time.unscaledDeltaTime * ( 1.0f / totalTime );

			yield return null;
		}
	}

	public void RevertToDefaults()
	{
		camera.localPosition = originalCamPos;
		camera.localRotation = Quaternion.Euler( originalCamRot.x, originalCamRot.y, originalCamRot.z );
	}
}
