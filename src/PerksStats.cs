/*
 * Loads perk definitions from the Design/CSV/Perks text asset into an array in file order and a
 * lookup keyed by perk type; Init passes the asset's text to ReadFromString, which builds one
 * PerksStat per data row.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PerksStats 
{
    public static PerksStat[] stats;
    public static Dictionary<PerkTypes, PerksStat> statsById;

    /// <summary>
    /// The first line is skipped as a header, as are blank lines. A duplicate perk type or an
    /// unknown enum name throws, leaving statsById partly filled and stats unchanged.
    /// </summary>
    public static void ReadFromString(string a_string)
    {
        List<PerksStat> stats = new List<PerksStat>();
        statsById = new Dictionary<PerkTypes, PerksStat>();

		string content = a_string.Replace("\r\n", "\n");
		string[] lines = content.Split('\n');

		for (int i = 1; i < lines.Length; i++)
		{
			string line = lines[i];

			if (!string.IsNullOrEmpty(line.Trim()))
			{
				string[] splits = line.Split(',');

                PerksStat stat = new PerksStat(splits);
                stats.Add(stat);
                statsById.Add(stat.PerkType, stat);
			}
		}

        PerksStats.stats = stats.ToArray();
    }

    public static void Init()
    {
        ReadFromString(Resources.Load<TextAsset>("Design/CSV/Perks").text);
    }

    public class PerksStat
    {
        public PerkTypes PerkType;
        public PerkCombinations CombinationType;

        public PerksStat(string[] a_data)
        {
            PerkType = (PerkTypes)Enum.Parse(typeof(PerkTypes), a_data[(int)CSVColumns.PerkType]);
            CombinationType = (PerkCombinations)Enum.Parse(typeof(PerkCombinations), a_data[(int)CSVColumns.CombinationType]);
        }

        private enum CSVColumns
        {
            PerkType = 0,
            CombinationType = 1
        }
    }
}
