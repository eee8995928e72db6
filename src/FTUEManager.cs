using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the tutorial. Its UI_FTUEScreen children are the screens, keyed by object name, and are
/// shown one at a time on the FTUE panel. A chapter runs from a bookmarkStart screen along
/// screenToShowOnComplete until a bookmarkEnd screen, the last screen, or the start of another
/// chapter; it is named by its first screen's key without "_Start". A screen counts as shown once
/// it is completed (UIMap grants the starting tokens while the welcome screen is up). Which screens
/// were shown and which chapters are complete is kept in the save.
/// </summary>
public class FTUEManager : MonoBehaviour
{
	public enum FTUEButtons
	{
		None,
		Repair,
		Shop,
		Chest,
		Collections,
		MiniGames,
		Play,
		Hospital,
		Travel,
	}

	/// <summary>
	/// What starts a chapter: the game asking for its first screen, or the map screen opening
	/// (ShowAppropriateChapter).
	/// </summary>
	public enum BookmarkTriggerType
	{
		Manual,
		MapEnabled,
	}

	public enum HighlightType
	{
		Darkonator,
	}

	public enum ArrowTypes
	{
		None,
		Up,
		Down,
		Left,
		Right,
	}

	#region Inspector variables
	/// <summary>
	/// One prefab with a UI_FTUEHighlight per HighlightType, in the enum's order.
	/// </summary>
	[SerializeField]
	private GameObject[] highlightPrefabs = null;

	/// <summary>
	/// One prefab with a UI_FTUEHighlight per ArrowTypes, in the enum's order; None's slot is unused.
	/// </summary>
	[SerializeField]
	private GameObject[] arrowPrefabs = null;
	#endregion

	#region Private variables
	private const string kShownPrefix = "FTUEShown_";
	private const string kChapterCompletePrefix = "FTUEChapterComplete_";
	private const string kFTUECompleted = "FTUECompleted";

	private Dictionary<string, UI_FTUEScreen> screens = new Dictionary<string, UI_FTUEScreen>();
	private Dictionary<UI_FTUEScreen, string> chapterOfScreen = new Dictionary<UI_FTUEScreen, string>();
	private List<UI_FTUEScreen> chapterStarts = new List<UI_FTUEScreen>();
	private UI_FTUEScreen current;
	#endregion

	#region Public properties
	public bool IsFTUECompleted
	{
		get { return SaveHandler.GetBool(kFTUECompleted); }
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Screens that no bookmarkStart screen leads to are chapters of their own.
	/// </summary>
	public void Init()
	{
		screens.Clear();
		chapterOfScreen.Clear();
		chapterStarts.Clear();

		UI_FTUEScreen[] children = GetComponentsInChildren<UI_FTUEScreen>(true);
		for (int i = 0; i < children.Length; i++)
		{
			children[i].Init(i);
			screens.Add(children[i].screenKey, children[i]);
			children[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < children.Length; i++)
		{
			if (children[i].bookmarkStart)
			{
				AddChapter(children[i]);
			}
		}
		for (int i = 0; i < children.Length; i++)
		{
			if (!chapterOfScreen.ContainsKey(children[i]))
			{
				AddChapter(children[i]);
			}
		}
	}

	public bool HasScreenAlreadyBeenShown(string _screenKey)
	{
		return SaveHandler.GetBool(kShownPrefix + _screenKey);
	}

	public bool IsChapterComplete(string _chapter)
	{
		return SaveHandler.GetBool(kChapterCompletePrefix + _chapter);
	}

	public UI_FTUEScreen GetScreen(string _screenKey)
	{
		UI_FTUEScreen screen;
		screens.TryGetValue(_screenKey, out screen);
		return screen;
	}

	/// <summary>
	/// Resumes the first chapter started by the map screen that is not complete, from its first
	/// screen, unless a screen is already up.
	/// </summary>
	public void ShowAppropriateChapter()
	{
		if (current != null)
		{
			return;
		}

		for (int i = 0; i < chapterStarts.Count; i++)
		{
			UI_FTUEScreen start = chapterStarts[i];
			if (start.bookmarkTriggerType == BookmarkTriggerType.MapEnabled && !IsChapterComplete(chapterOfScreen[start]))
			{
				ShowScreen(start);
				return;
			}
		}
	}

	/// <summary>
	/// Shows the screen unless it was shown (completed) before or another screen is up.
	/// </summary>
	public void ShowScreenIfNecessary(string _screenKey)
	{
		UI_FTUEScreen screen = GetScreen(_screenKey);
		if (screen == null || current != null || HasScreenAlreadyBeenShown(_screenKey))
		{
			return;
		}
		ShowScreen(screen);
	}

	/// <summary>
	/// The hospital screens are only needed while a character is in the hospital.
	/// </summary>
	public void ShowHospitalFtueIfNecessary(string _screenKey)
	{
		if (CharacterManager.CollectedCharactersIterator.Exists(stats => stats.Hospitalized))
		{
			ShowScreenIfNecessary(_screenKey);
		}
	}

	/// <summary>
	/// Makes the screen's chapter showable again.
	/// </summary>
	public void ResetChapter(UI_FTUEScreen _screen)
	{
		if (_screen == null)
		{
			return;
		}

		string chapter = chapterOfScreen[_screen];
		SaveHandler.SetBool(kChapterCompletePrefix + chapter, false);
		foreach (KeyValuePair<UI_FTUEScreen, string> entry in chapterOfScreen)
		{
			if (entry.Value == chapter)
			{
				SaveHandler.SetBool(kShownPrefix + entry.Key.screenKey, false);
			}
		}
	}

	/// <summary>
	/// Completes the screen that is up, if any: it now counts as shown. Then shows its next screen
	/// or closes the tutorial.
	/// </summary>
	public void CompleteFTUEScreenIfNecessary()
	{
		if (current == null)
		{
			return;
		}

		UI_FTUEScreen done = current;
		UI_FTUEScreen next = done.screenToShowOnComplete;
		string chapter = chapterOfScreen[done];

		SaveHandler.SetBool(kShownPrefix + done.screenKey, true);
		if (done.bookmarkEnd || next == null || chapterOfScreen[next] != chapter)
		{
			CompleteChapter(chapter);
		}
		if (done.isLastFTUEScreen)
		{
			SaveHandler.SetBool(kFTUECompleted, true);
		}

		current = null;
		done.gameObject.SetActive(false);
		if (next != null)
		{
			ShowScreen(next);
		}
		else
		{
			ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.FTUE);
		}
	}

	/// <summary>
	/// Marks every screen shown and every chapter complete, and writes the save at once.
	/// </summary>
	public void SetAllComplete()
	{
		foreach (KeyValuePair<UI_FTUEScreen, string> entry in chapterOfScreen)
		{
			SaveHandler.SetBool(kShownPrefix + entry.Key.screenKey, true);
			SaveHandler.SetBool(kChapterCompletePrefix + entry.Value, true);
		}
		SaveHandler.SetBool(kFTUECompleted, true);
		SaveHandler.Flush();
	}

	/// <summary>
	/// Sized to and following the UI_FTUEMapButton mapped to _button; a child of the screen being
	/// shown.
	/// </summary>
	public GameObject SpawnHighlight(FTUEButtons _button, HighlightType _highlightType)
	{
		UI_FTUEMapButton mapButton = FindMapButton(_button);
		if (mapButton == null)
		{
			return null;
		}

		GameObject highlight = Instantiate(highlightPrefabs[(int)_highlightType], SpawnParent());
		highlight.GetComponent<UI_FTUEHighlight>().Init(mapButton.highlightLocator ? mapButton.highlightLocator : mapButton.GetComponent<RectTransform>());
		return highlight;
	}

	/// <summary>
	/// Following the UI_FTUEMapButton mapped to _button; None spawns nothing.
	/// </summary>
	public GameObject SpawnArrow(ArrowTypes _arrowType, FTUEButtons _button)
	{
		if (_arrowType == ArrowTypes.None)
		{
			return null;
		}
		UI_FTUEMapButton mapButton = FindMapButton(_button);
		if (mapButton == null)
		{
			return null;
		}

		GameObject arrow = Instantiate(arrowPrefabs[(int)_arrowType], SpawnParent());
		arrow.GetComponent<UI_FTUEHighlight>().Follow(mapButton.arrowLocator ? mapButton.arrowLocator : mapButton.GetComponent<RectTransform>());
		return arrow;
	}
	#endregion

	#region Private methods
	private void AddChapter(UI_FTUEScreen _start)
	{
		string chapter = _start.screenKey.EndsWith("_Start") ? _start.screenKey.Substring(0, _start.screenKey.Length - "_Start".Length) : _start.screenKey;
		chapterStarts.Add(_start);

		UI_FTUEScreen screen = _start;
		do
		{
			chapterOfScreen[screen] = chapter;
			screen = screen.screenToShowOnComplete;
		}
		while (screen != null && !screen.bookmarkStart && !chapterOfScreen.ContainsKey(screen));
	}

	/// <summary>
	/// The screen is made current before it is activated, so that the highlight and arrow its
	/// OnEnable asks for are spawned under it.
	/// </summary>
	private void ShowScreen(UI_FTUEScreen _screen)
	{
		current = _screen;
		if (chapterStarts.Contains(_screen))
		{
			Analytics.LogEvent(string.Format(Analytics.kEvFTUEChapterBegin, chapterOfScreen[_screen]));
		}

		ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.FTUE);
		_screen.gameObject.SetActive(true);
	}

	private void CompleteChapter(string _chapter)
	{
		if (IsChapterComplete(_chapter))
		{
			return;
		}
		SaveHandler.SetBool(kChapterCompletePrefix + _chapter, true);
		Analytics.LogEvent(string.Format(Analytics.kEvFTUEChapterComplete, _chapter));
	}

	private Transform SpawnParent()
	{
		return current != null ? current.transform : transform;
	}

	private UI_FTUEMapButton FindMapButton(FTUEButtons _button)
	{
		UI_FTUEMapButton[] mapButtons = ManagersMaster.UIMaster.GetComponentsInChildren<UI_FTUEMapButton>(true);
		for (int i = 0; i < mapButtons.Length; i++)
		{
			if (mapButtons[i].buttonToMap == _button)
			{
				return mapButtons[i];
			}
		}

		Debug.LogWarning("No UI_FTUEMapButton mapped to " + _button);
		return null;
	}
	#endregion
}
