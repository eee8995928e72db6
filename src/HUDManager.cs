/*
 * Each setter writes its value straight into a text or image, and each toggle shows or hides a
 * container. The countdown is the only part with state. Its coroutine handle is kept so that
 * starting a new countdown, or stopping, cancels the one running, and only one runs at a time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mini-game HUD: score, tokens, rings, flags, the fill bar and timer, the pause darkenator
/// and the countdown before a paused game resumes.
/// </summary>
public class HUDManager : MonoBehaviour
{
	#region Inspector variables
	[SerializeField]
	private Text scoreText = null;
	[SerializeField]
	private Text tokensText = null;

	[Header("Rings")]
	[SerializeField]
	private GameObject ringsContainer = null;
	[SerializeField]
	private Text ringsText = null;

	[Header("Flags")]
	[SerializeField]
	private GameObject flagsContainer = null;
	[SerializeField]
	private Text flagsText = null;

	[Header("Timer")]
	[SerializeField]
	private GameObject timerContainer = null;
	[SerializeField]
	private Image fillBar = null;

	[Header("Pause")]
	[SerializeField]
	private GameObject darkenator = null;
	[SerializeField]
	private GameObject countdownContainer = null;
	[SerializeField]
	private Text countdownText = null;
	#endregion

	#region Private variables
	private Coroutine countdown;
	#endregion

	#region Public methods
	public void SetScore(int _score)
	{
		scoreText.text = _score.ToString();
	}

	public void SetTokens(int _tokens)
	{
		tokensText.text = _tokens.ToString();
	}

	public void SetRings(int _rings)
	{
		ringsText.text = _rings.ToString();
	}

	public void ToggleRings(bool _state)
	{
		ringsContainer.SetActive(_state);
	}

	public void SetFlags(int _flags)
	{
		flagsText.text = _flags.ToString();
	}

	public void ToggleFlags(bool _state)
	{
		flagsContainer.SetActive(_state);
	}

	/// <summary>
	/// _fill runs from 0 (empty) to 1 (full).
	/// </summary>
	public void SetFillBar(float _fill)
	{
		fillBar.fillAmount = _fill;
	}

	public void ToggleTimer(bool _state)
	{
		timerContainer.SetActive(_state);
	}

	public void ToggleDarkenator(bool _state)
	{
		darkenator.SetActive(_state);
	}

	/// <summary>
	/// Shows _seconds, _seconds - 1 ... 1, one a real-time second (the game is paused), then calls
	/// _onComplete.
	/// </summary>
	public void StartCountDownToUnpause(int _seconds, Action _onComplete)
	{
		// Cancels any earlier countdown first, so that countdown's _onComplete can never fire
		// alongside this one.
		StopUnpauseCountDown();
		countdown = StartCoroutine(CountDown(_seconds, _onComplete));
	}

	public void StopUnpauseCountDown()
	{
		if (countdown != null)
		{
			StopCoroutine(countdown);
			countdown = null;
		}
		// Hidden even when no countdown ran, so this can be called at any time.
		countdownContainer.SetActive(false);
	}
	#endregion

	#region Private methods
	private IEnumerator CountDown(int _seconds, Action _onComplete)
	{
		countdownContainer.SetActive(true);
		// For _seconds 3 this shows 3, 2 and 1 for a second each, then calls _onComplete about
		// three real seconds after starting.
		for (int i = _seconds; i > 0; i--)
		{
			countdownText.text = i.ToString();
			// Real time is needed because the paused game has Time.timeScale at 0, and a scaled
			// wait would never end.
			yield return new WaitForSecondsRealtime(1f);
		}
		countdownContainer.SetActive(false);
		// Cleared before the callback, so a new countdown that _onComplete starts keeps its
		// handle.
		countdown = null;
		_onComplete();
	}
	#endregion
}
