/*
 * Holds per-character progress that Unity's JsonUtility stores as JSON: the collected id, the
 * costume, achievement counters, deaths and the time the character entered hospital. Lives and
 * hospital state are worked out on every read from the death count and the allowed deaths in the
 * catalogue params, so CharacterManager must already be loaded. A death can put the character on
 * the hospital waiting list and refresh the beds.
 */
using System;
using UnityEngine;

public class CharacterStats
{
    public string id                = string.Empty;
    public string currentCostumeID  = string.Empty;
    
    // achievement tracking
    public int tokensCollected     = 0;
    public int gamesPlayed         = 0;
    public int numberOfDeaths      = 0;
    public int cosmeticCount       = 0;
    public int cosmeticCountTracker= 0;
    
    /// <summary>
    /// Kept as a string so JsonUtility, which writes public fields, can store it. TimeHospitalized
    /// converts it through DateTime.ToBinary.
    /// </summary>
    public string timeHospitalizedString;
    
    public CharacterStats( string _id )
    {
        id = _id;
    }
    
    public int LivesLeft
    {
        // Example: 3 allowed deaths and 1 death leave 2 lives. The value goes below zero if deaths
        // pass the allowance.
        get{ return characterParams.NumberOfAllowedDeaths - numberOfDeaths; }
    }

    public bool Hospitalized
    {
        get
        {
            return numberOfDeaths >= characterParams.NumberOfAllowedDeaths;
        }
    }

    public DateTime TimeHospitalized
    {
        get
        {
            return DateTime.FromBinary( Convert.ToInt64( timeHospitalizedString ) );
        }
        set
        {
            timeHospitalizedString = value.ToBinary().ToString();
        }
    }
    
    public bool AddDeath()
    {
        // Deaths are counted only once this achievement has been achieved and seen.
        if( AchievementManager.GetAchievement( "ach_score_aero_1" ).AchievementState == AchievementState.Achieved )
        {
            numberOfDeaths++;
        }

        // The hospital check runs even when the death was not counted, so a character already out
        // of lives still reports false.
        return HospitaliseIfDead();
    }

    public bool HospitaliseIfDead()
    {
        // On reaching the limit, this records the time, queues the id for the hospital and
        // refreshes the beds. It returns true only while lives remain.
        if( numberOfDeaths >= characterParams.NumberOfAllowedDeaths )
        {
            TimeHospitalized = System.DateTime.Now;
            UIHospital.AddToWaitingList( id );
            ManagersMaster.UIMaster.UIHospital.UpdateBeds();
            return false;
        }

        return numberOfDeaths < characterParams.NumberOfAllowedDeaths;
    }

    public bool HasLivesRemaining()
    {
        return numberOfDeaths < characterParams.NumberOfAllowedDeaths;
    }

    public bool CheckHospitalisation()
    {
        ManagersMaster.UIMaster.UIHospital.UpdateBeds();
        return Hospitalized;
    }

    public CharacterParams characterParams
    {
        get{ return CharacterManager.GetCharacterParams( id ); }
    }
    
    public string Serialize()
    {
        // The trailing ';' is the separator that CharacterManager.Save trims and ReadSaveData
        // splits on.
        return JsonUtility.ToJson( this ) + ';';
    }
    
    // A character has new cosmetics if the number of owned cosmetics differs from the last recorded count
    public bool HasNewCosmetic()
    {
        var allItemsAvailableForCharacter = CosmeticSystem.GetAllItemsOfCharacter(id);
        int totalCosmeticsAvailable = allItemsAvailableForCharacter.Count;
        int hasCosmeticsCounter = 0;
        // check every possible items
        for (int i = 0; i < totalCosmeticsAvailable; i++)
        {
            var cosmeticItemStats = CosmeticSystem.GetCosmeticItemStats(allItemsAvailableForCharacter[i].id);
            if (cosmeticItemStats != null)
            {
                hasCosmeticsCounter++;
            }
        }
        
        // Compares the fresh count with cosmeticCount but stores it in cosmeticCountTracker, so
        // cosmeticCount itself is not changed here.
        if (hasCosmeticsCounter != cosmeticCount)
        {
            // Sync it up with UI tracking
            cosmeticCountTracker = hasCosmeticsCounter;
            return true;
        }

        return false;
    }
}
