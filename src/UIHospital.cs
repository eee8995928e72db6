using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hospital: characters that ran out of lives queue here. The first ones lie in the beds and
/// count down their hospitalisation time; the rest wait for a free bed.
/// </summary>
public class UIHospital : MonoBehaviour
{
	private const string kSaveKey = "HospitalList";

	[SerializeField] private Transform[] beds;
	[SerializeField] private Text[] bedTimerTexts;
	[SerializeField] private Transform waitingListContainer;
	[SerializeField] private UIWaitingListEntry waitingListEntryPrefab;

	/// <summary>
	/// In order of arrival; the first beds.Length entries are in the beds.
	/// </summary>
	private static List<string> hospitalList = new List<string>();
	private static int listVersion;

	private int shownVersion = -1;

	public void Init()
	{
		hospitalList.Clear();

		string[] ids = SaveHandler.GetString(kSaveKey, string.Empty).Split(',');
		for (int i = 0; i < ids.Length; i++)
		{
			if (!string.IsNullOrEmpty(ids[i]))
			{
				hospitalList.Add(ids[i]);
			}
		}

		listVersion++;
	}

	public static void AddToWaitingList(string _characterId)
	{
		if (!hospitalList.Contains(_characterId))
		{
			hospitalList.Add(_characterId);
			ListChanged();
		}
	}

	public bool CharacterInHospitalList(string _characterId)
	{
		return hospitalList.Contains(_characterId);
	}

	/// <summary>
	/// Releases with full lives every character in a bed whose time is up, and moves the next
	/// waiting one into the bed from the moment it came free. A character that no longer counts
	/// as hospitalised leaves the queue.
	/// </summary>
	public void UpdateBeds()
	{
		DateTime now = DateTime.Now;
		bool changed = false;

		int i = 0;
		while (i < hospitalList.Count)
		{
			CharacterStats stats = CharacterManager.GetCharacterStats(hospitalList[i]);

			if (stats == null || !stats.Hospitalized)
			{
				hospitalList.RemoveAt(i);
				changed = true;
				continue;
			}

			if (i < beds.Length)
			{
				DateTime end = GetReleaseTime(stats);

				if (now >= end)
				{
					stats.numberOfDeaths = 0;
					hospitalList.RemoveAt(i);
					changed = true;

					if (hospitalList.Count >= beds.Length)
					{
						CharacterStats next = CharacterManager.GetCharacterStats(hospitalList[beds.Length - 1]);
						if (next != null && next.TimeHospitalized < end)
						{
							next.TimeHospitalized = end;
						}
					}

					continue;
				}
			}

			i++;
		}

		if (changed)
		{
			ListChanged();
		}
	}

	private void OnEnable()
	{
		shownVersion = -1;
	}

	private void Update()
	{
		UpdateBeds();

		if (shownVersion != listVersion)
		{
			shownVersion = listVersion;
			ShowList();
		}

		DateTime now = DateTime.Now;
		for (int i = 0; i < bedTimerTexts.Length; i++)
		{
			bedTimerTexts[i].text = i < beds.Length && i < hospitalList.Count
				? TimerUtils.GetTimeDifference(GetReleaseTime(CharacterManager.GetCharacterStats(hospitalList[i])), now, "HH:mm:ss")
				: string.Empty;
		}
	}

	private void ShowList()
	{
		for (int i = 0; i < beds.Length; i++)
		{
			beds[i].ClearChildObjects();

			if (i < hospitalList.Count)
			{
				Instantiate(waitingListEntryPrefab, beds[i], false).Init(hospitalList[i]);
			}
		}

		waitingListContainer.ClearChildObjects();

		for (int i = beds.Length; i < hospitalList.Count; i++)
		{
			Instantiate(waitingListEntryPrefab, waitingListContainer, false).Init(hospitalList[i]);
		}
	}

	private static DateTime GetReleaseTime(CharacterStats _stats)
	{
		return _stats.TimeHospitalized.AddMinutes(_stats.characterParams.HospitalisationMinutes);
	}

	private static void ListChanged()
	{
		listVersion++;
		SaveHandler.SetString(kSaveKey, string.Join(",", hospitalList.ToArray()));
	}
}
