/*
 * Makes a character blink after a safe hit by swapping every material on its flashing renderers to
 * one flash material and back. OnSafeHit opens or extends a blink window, and Update counts down
 * both that window and the current on or off phase, switching between SafeHitOn and SafeHitOff.
 * SetFlashState applies the material swap. renderersToFlash and savedMaterials are parallel arrays
 * filled elsewhere: entry i of savedMaterials holds the materials restored onto renderer i.
 */
using System;
using UnityEngine;


[Serializable]
public struct MaterialArrayContainer
{
	public Material[] materials;

	public MaterialArrayContainer( Material[] _mats )
	{
		materials = _mats;
	}
}

public class CharacterFlash : MonoBehaviour
{
	public enum FlashState
	{
		NotFlashing,
		SafeHitOn,
		SafeHitOff
	}

	public Renderer[]             renderersToNotFlash;
	[HideInInspector] public Renderer[] renderersToFlash;
	[HideInInspector] public MaterialArrayContainer[] savedMaterials;

	[SerializeField] private Material   onSafeHitMaterial      = null;
	[SerializeField] private float      onSafeHitFlashTime;
	[SerializeField] private float      onSafeHitNormalTime;

	private float currentOnSafeHitTime;
	private FlashState flashState;
	private float  timeLeftToFlash;


	void Awake()
	{
		// The first on phase lasts onSafeHitFlashTime. OnSafeHit does not reset this timer, so a
		// later hit carries on from the current phase timer.
		currentOnSafeHitTime = onSafeHitFlashTime;
	}

	public void OnSafeHit()
	{
		// Only a hit while not blinking switches the flash on at once. A hit during blinking just
		// restarts the window below.
		if( timeLeftToFlash <= 0 )
		{
			SetFlashState( FlashState.SafeHitOn );
		}

		// The remaining window is replaced, not added to.
		timeLeftToFlash = DefaultVariables.Get( "SafeHitFlashTime" );
	}

	void Update()
	{
		if( timeLeftToFlash > 0 )
		{
			currentOnSafeHitTime -= Time.deltaTime;
			if( currentOnSafeHitTime <= 0 )
			{
				if( flashState == FlashState.SafeHitOn )
				{
					currentOnSafeHitTime = onSafeHitNormalTime;
					SetFlashState( FlashState.SafeHitOff );
				}
				else
				{
					currentOnSafeHitTime = onSafeHitFlashTime;
					SetFlashState( FlashState.SafeHitOn );
				}
			}

			// Example: with flash and normal times of 0.1 and a window of 1, the state alternates
			// about every 0.1 s and ends in NotFlashing once the window runs out.
			timeLeftToFlash -= Time.deltaTime;
			if( timeLeftToFlash <= 0 )
			{
				SetFlashState( FlashState.NotFlashing );
			}
		}
	}

	private void SetFlashState( FlashState _state )
	{
		if( _state == flashState )
		{
			return;
		}

		FlashState oldState = flashState;

		flashState = _state;

		// SafeHitOff and NotFlashing both show the saved materials, so moving between them needs
		// no material write.
		if( flashState == FlashState.SafeHitOff && oldState == FlashState.NotFlashing ||
			flashState == FlashState.NotFlashing && oldState == FlashState.SafeHitOff )
		{
			return;
		}

		switch( flashState )
		{
			case FlashState.NotFlashing:
			case FlashState.SafeHitOff:
				for( int i = 0; i < renderersToFlash.Length; i++ )
				{
					// savedMaterials must be at least as long as renderersToFlash.
					renderersToFlash[i].sharedMaterials = savedMaterials[i].materials;
				}
				break;
			case FlashState.SafeHitOn:
				for( int i = 0; i < renderersToFlash.Length; i++ )
				{
					// Every slot of the fetched array is overwritten and then assigned back, so
					// the slot count stays the same.
					Material[] mats = renderersToFlash[i].sharedMaterials;
					for( int g = 0; g < mats.Length; g++ )
						mats[g] = onSafeHitMaterial;
					
					renderersToFlash[i].sharedMaterials = mats;

				}
				break;
		}
	}
}
