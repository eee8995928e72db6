/*
 * Loads named float settings from a CSV resource into a static map read through Get and GetInt;
 * UpdateFromConfig later overwrites two entries with remote config values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DefaultVariables {
	static Dictionary<string, float> VariablesMap = new Dictionary<string, float>();

	public static void Init() {
		ReadCSV();
	}

	static void ReadCSV() {
		VariablesMap.Clear();
		TextAsset text = Resources.Load<TextAsset>("Design/CSV/DefaultVariables");
		if(text == null) {
			Debug.LogError("DefaultVariables.csv not found at location: Design/CSV/DefaultVariables");
			return;
		}	
		// Split into lines
		string[] lines = text.text.Split('\n');
		// Skips the header row, empty lines and any line containing '#' anywhere.
		for(int i = 1; i < lines.Length; i++) {
			if(string.IsNullOrEmpty(lines[i]) || lines[i].Contains("#"))
				continue;

			string lineText = lines[i].TrimEnd('\r');
			string[] split = lineText.Split(',');

			string key = split[0];
			// On a duplicate key the first value is kept.
			if(VariablesMap.ContainsKey(key)) {
				Debug.LogError("Duplicated entries found in DefaultVariables.csv. Duplicated entry is " + key + ". Nice going Robin.");
			}
			else {
				float value = UnityUtil.ParseFloat(split[1]);
				VariablesMap.Add(key, value);
			}
		}
	}

	public static float Get(string _key) {
		if(VariablesMap.ContainsKey(_key) == false) {
			Debug.LogError("DefaultVariables.csv does not contain an entry with key " + _key);
			// A missing key yields -1, which callers cannot tell apart from a stored -1.
			return -1;
		}
		else {
			return VariablesMap[_key];
		}
	}

	public static int GetInt(string _key) {
		// The cast truncates toward zero, so 2.9 gives 2.
		return (int)Get(_key);
	}

	public static void UpdateFromConfig(){
		// Indexer assignment adds the key if the CSV lacked it.
		DefaultVariables.VariablesMap["PerkScore"] = Config.GetFloat("perk_score_multiplier");
		DefaultVariables.VariablesMap["PerkTokens"] = Config.GetFloat("token_score_multiplier");
	}
}
