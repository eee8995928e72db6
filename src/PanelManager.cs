using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the UI panels on and off by PanelID and keeps the history of screens for going back.
/// Overlays come on top of the screen under them and never enter the history.
/// </summary>
public class PanelManager : MonoBehaviour
{
	[Serializable]
	public class Panel
	{
		public PanelID panelID;
		public GameObject panelObject;
	}

	#region Inspector variables
	/// <summary>
	/// One entry per PanelID, filled by the scene.
	/// </summary>
	[SerializeField]
	private Panel[] panels = null;
	#endregion

	#region Private variables
	private static readonly HashSet<PanelID> overlays = new HashSet<PanelID>
	{
		PanelID.Popups, PanelID.Syncing, PanelID.BlockInput, PanelID.Unlock, PanelID.Tutorials, PanelID.AchiUnlocked, PanelID.FTUE
	};

	private Dictionary<PanelID, GameObject> panelMap = new Dictionary<PanelID, GameObject>();

	// The last entry is the current screen; each screen is listed once.
	private List<PanelID> history = new List<PanelID>();
	#endregion

	#region Public properties
	public static PanelManager Instance { get; private set; }
	#endregion

	#region Public methods
	/// <summary>
	/// Every panel starts off, so that only this class decides which are shown.
	/// </summary>
	public void Init()
	{
		Instance = this;
		panelMap.Clear();
		history.Clear();

		for (int i = 0; i < panels.Length; i++)
		{
			if (panelMap.ContainsKey(panels[i].panelID))
			{
				throw new UnityException("Panels found with duplicate PanelID " + panels[i].panelID);
			}
			panelMap.Add(panels[i].panelID, panels[i].panelObject);
			panels[i].panelObject.SetActive(false);
		}
	}

	public void EnableScreen(PanelID _panel)
	{
		if (!overlays.Contains(_panel))
		{
			history.Remove(_panel);
			history.Add(_panel);
		}
		GetPanel(_panel).SetActive(true);
	}

	public void DisableScreen(PanelID _panel)
	{
		history.Remove(_panel);
		GetPanel(_panel).SetActive(false);
	}

	/// <summary>
	/// Reads the object itself, so a panel that the scene turns on or off directly answers too.
	/// </summary>
	public bool IsScreenEnabled(PanelID _panel)
	{
		return GetPanel(_panel).activeSelf;
	}

	/// <summary>
	/// The screen switched from stays in the history under the new one, for NavigateBack.
	/// </summary>
	public void SwitchToScreen(PanelID _from, PanelID _to, Action _onComplete = null)
	{
		GetPanel(_from).SetActive(false);
		EnableScreen(_to);

		if (_onComplete != null)
		{
			_onComplete();
		}
	}

	public PanelID PeekLastScreen()
	{
		return history[history.Count - 1];
	}

	/// <summary>
	/// Closes the screens above _panel in the history and shows it; with _panel not in the history
	/// every screen closes first.
	/// </summary>
	public void ReturnToScreen(PanelID _panel)
	{
		while (history.Count > 0 && history[history.Count - 1] != _panel)
		{
			DisableScreen(history[history.Count - 1]);
		}
		EnableScreen(_panel);
	}

	/// <summary>
	/// Closes the current screen and shows the one under it.
	/// </summary>
	public void NavigateBack()
	{
		if (history.Count < 2)
		{
			return;
		}
		DisableScreen(history[history.Count - 1]);
		GetPanel(history[history.Count - 1]).SetActive(true);
	}
	#endregion

	#region Private methods
	/// <summary>
	/// The map is the first screen. It opens here rather than in Init because the panels' OnEnable
	/// need every manager that ManagersMaster.Awake initialises.
	/// </summary>
	private void Start()
	{
		EnableScreen(PanelID.Map);
	}

	private GameObject GetPanel(PanelID _panel)
	{
		if (!panelMap.ContainsKey(_panel))
		{
			throw new UnityException("No panel registered with PanelID " + _panel);
		}
		return panelMap[_panel];
	}
	#endregion
}
