/*
 * Timed building perk. Its start time is saved as DateTime ticks in PerkSaveData JSON, and it runs
 * for PerkActiveMinutes read from DefaultVariables. BuildingPerkManager calls Update each frame,
 * and Update returns false once the elapsed minutes reach the duration. OnBegin and OnCompletion
 * set the perk's count in Inventory.BuildingPerks to 1 and 0.
 */
using System;
using UnityEngine;

[Serializable]
public class PerkSaveData
{
    public PerkSaveData(Inventory.BuildingPerkTypes _perk, DateTime _startTime)
    {
        perkType = _perk.ToString();
        timeTick = _startTime.Ticks;
    }

    public string perkType = string.Empty;
    public long timeTick;
}

public class BuildingPerk
{
	public BuildingPerk(Inventory.BuildingPerkTypes _perkType)
    {
        perkType = _perkType;
        startTime = DateTime.Now;
        endTime = startTime.AddMinutes(PerkDuration);
    }

    public BuildingPerk(PerkSaveData _perkSaveData)
    {
        perkType = UnityUtil.ParseEnum<Inventory.BuildingPerkTypes>(_perkSaveData.perkType);
        startTime = new DateTime(_perkSaveData.timeTick);
        endTime = startTime.AddMinutes(PerkDuration);
    }

    /// <summary>
    /// Static, so the duration is read once for all perks when the class is first used.
    /// </summary>
    static float PerkDuration = DefaultVariables.Get("PerkActiveMinutes");
    private float perkProgress = 0f;
    /// <summary>
    /// Depends on perkProgress, which only Update sets. For example, with a 60-minute duration and
    /// 15 minutes elapsed, the fill is 0.75.
    /// </summary>
    public float PerkProgressFillAmount { get { return 1f - perkProgress / PerkDuration; } }
    public Inventory.BuildingPerkTypes perkType = Inventory.BuildingPerkTypes.Invalid;
    private DateTime startTime = DateTime.Now;
    public DateTime endTime = DateTime.Now;

    public string Serialize()
    {
        // The trailing ';' is the separator BuildingPerkManager uses to split saved perks apart.
        return JsonUtility.ToJson(new PerkSaveData(perkType, startTime)) + ';';
    }

    //Updates and removes perk once finished
    public bool Update()
    {
        // Elapsed time is measured from the saved start time, so time that passes while the game
        // is closed also counts.
        perkProgress = (float)DateTime.Now.Subtract(startTime).TotalMinutes;
        
        //No longer need the perk
        if(perkProgress >= PerkDuration)
        {
            return false;
        }

        return true;
    }

    public void OnBegin()
    {
        Debug.Log("[DEBUG] -> PERK ACTIVE -> PERKTYPE = " + perkType);
        Inventory.BuildingPerks.Set(perkType, 1, false);
    }

    public void OnCompletion()
    {
        Debug.Log("[DEBUG] -> PERK COMPLETED -> PERKTYPE = " + perkType);
        Inventory.BuildingPerks.Set(perkType, 0, false);
    }

}
