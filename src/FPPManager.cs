/*
 * Runs a time-limited offer. A saved start time, stored as a binary DateTime string, marks when
 * the offer began, and the offer stays active for a configured number of hours. Purchase queues a
 * fixed reward sequence, opens the unlock screen with the first entry and blocks popups. The
 * unlock UI then pulls the remaining entries through GetNextUnlockParams, which unblocks popups
 * once the queue is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FPPManager : MonoBehaviour
{
    private const string CharacterToGive = "Mishap";

    private float totalSeconds;

    private Queue<UnlockParams> unlockParams = new Queue<UnlockParams>();

    // ** Get and set in time of special content start
    private DateTime GetStartFPPTime()
    {
        // With no saved value, "0" gives DateTime.FromBinary(0), the minimum DateTime, so the
        // offer reads as long past.
        return DateTime.FromBinary( Convert.ToInt64( SaveHandler.GetString( "StartFPPTime", "0" ) ) );
    }

    public void SetStartFPPTime( DateTime value )
    {
        SaveHandler.SetString( "StartFPPTime", value.ToBinary().ToString() );
        SaveHandler.Flush();
    }

    public bool IsFPPActive()
    {
        return ( DateTime.Now - GetStartFPPTime() ).TotalHours < DefaultVariables.GetInt( "HoursFPPIsAvailable" );
    }

    public string FPPTimeFormatted()
    {
        DateTime time = GetStartFPPTime().AddHours( DefaultVariables.GetInt( "HoursFPPIsAvailable" ) );
        TimeSpan diff = time - DateTime.Now; 
        float seconds = (float)diff.TotalSeconds;
        // Splits the remaining seconds into hours, minutes and seconds. Example: 5400 s gives
        // 01:30:00.
        return Mathf.Floor( seconds / 60 / 60 ).ToString( "00" ) + ":" + ( Mathf.Floor( seconds / 60 ) % 60 ).ToString( "00" ) + ":" + Mathf.Floor( seconds % 60 ).ToString( "00" );    
    }
    
    public void Init()
    {
        totalSeconds = 3600 * DefaultVariables.GetInt( "HoursFPPIsAvailable" );
    }

    private void ForceInitOnPurchase()
    {
        ChestSystem.ChestRarities rarity = ( ChestSystem.ChestRarities ) CharacterManager.GetCharacterParams( CharacterToGive ).rarity;
        // The queue gets one entry for the named character at its own catalogue rarity, followed
        // by five rare entries with no set character.
        unlockParams.Enqueue( new UnlockParams( true, CharacterToGive, rarity, false, false ) );
        for( int i = 0; i < 5; i++ )
        {
            unlockParams.Enqueue( new UnlockParams( false, string.Empty, ChestSystem.ChestRarities.Rare, false, false ) );
        }   
    }

    public void Purchase()
    {
        ForceInitOnPurchase();

        // Show all Fpp Chests
        UnlockParams first = unlockParams.Dequeue();

        // When the splash screen is up, it is switched to the map before the unlock screen opens.
        if( ManagersMaster.UIMaster.PanelManager.IsScreenEnabled( PanelID.Splash ) )
        {
            ManagersMaster.UIMaster.PanelManager.SwitchToScreen( PanelID.Splash, PanelID.Map, null );
        }

        ManagersMaster.UIMaster.PanelManager.EnableScreen( PanelID.Unlock );
        ManagersMaster.UIMaster.UIUnlock.InitUnlock( first );
        ManagersMaster.UIMaster.UIWindowPopup.BlockPopups( true );
    }

    public UnlockParams GetNextUnlockParams()
    {
        if( unlockParams.Count > 0 )
        {
            return unlockParams.Dequeue();
        }

        ManagersMaster.UIMaster.UIWindowPopup.BlockPopups( false );
        return null;
    }
}
