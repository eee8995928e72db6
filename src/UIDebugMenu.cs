/*
 * Provides a panel of debug buttons that deactivates itself outside debug builds. Its public
 * methods toggle the child panels and call into the character, cosmetic, currency, map,
 * achievement and FTUE systems to unlock content, set lives, add tokens, fill storages, build maps
 * or wipe saves. Both wipe paths set Time.timeScale back to 1 before reloading the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIDebugMenu : MonoBehaviour
{
    // -- Public Variables -- //
    [SerializeField] private GameObject[] panels;

    void Awake()
    {
        if (!Debug.isDebugBuild)
        {
            this.gameObject.SetActive(false);
        }
    }
	
    //
    //      Toggles debug GUI
    //
    public void ToggleDebugPanel ()
    {
        // Each panel is flipped on its own, so panels in mixed states stay mixed.
        for (int i = 0; i < panels.Length; i++) {
            panels[i].SetActive (!panels [i].activeSelf);
        }
    }
	
    //
    //      Character Related Shit
    //
    public void UnlockAllCharacters()
    {
        CharacterManager.DebugUnlockAll();
    }
    
    public void UnlockAllCosmetics()
    {
        CosmeticSystem.DebugUnlockAll();
    }

    public void SetAllCharacterLifeCount(int _lifeCount)
    {
        for (int i = 0; i < CharacterManager.CollectedCharactersIterator.Count; i++)
        {
            CharacterStats characterStats = CharacterManager.CollectedCharactersIterator[i];
            // Sets deaths so that allowed minus deaths equals _lifeCount: 3 allowed deaths and
            // _lifeCount 1 gives 2 deaths, and a _lifeCount above the allowance gives negative
            // deaths. Only collected characters are changed.
            characterStats.numberOfDeaths = characterStats.characterParams.NumberOfAllowedDeaths - _lifeCount;
        }
    }
	
    //
    //      Resets game 
    //
    public void Reset()
    {
        // Wipes all saved prefs, buffered ones too, and reloads the scene; timeScale is reset so a
        // paused game does not stay frozen after reload.
        SaveHandler.DeleteAll();
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
	
    //
    //      FPS Toggle
    //
    public void ToggleFramerate()
    {
    }
	
	#region Navigate Maps

	public void NavigateToDumbVille() 
	{
		ManagersMaster.WorldSpaceMaster.MapManager.EnableMap(MapType.Dumbville);
	}

	public void NavigateToEgypt() 
	{
		ManagersMaster.WorldSpaceMaster.MapManager.EnableMap(MapType.Egypt);
	}

	#endregion

    public void AddTokens()
    {
        Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, 10000, false);
    }

    public void CompleteAllAchievements()
    {
        AchievementManager.CompleteAllAchievements();
    }

    public void FillStorages()
    {
        MapItem[] mapItems = ManagersMaster.WorldSpaceMaster.MapManager.MapItems;
        for (int i = 0; i < mapItems.Length; i++)
        {
            CashGeneratingMapItem mapItem = mapItems[i] as CashGeneratingMapItem;
            // Only cash generators in the Built state are filled, each to its own cashCap.
            if (mapItem && mapItem.CurrentMapItemState == MapItem.MapItemState.Built)
            {
                mapItem.currentCashAmount = mapItem.CashInfo.cashCap;
            }
        }
    }
	
    public void AutoBuildActiveMap() {
        ManagersMaster.WorldSpaceMaster.MapManager.AutoBuildAllBuildings();
    }
    
    public void SkipCurrentFTUE() {
        // Clears PlayerPrefs directly, then marks every FTUE step complete before the scene
        // reloads.
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;

        // Set FTUE manager as all completed
        ManagersMaster.FTUEManager.SetAllComplete();

        // Reset screen
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
