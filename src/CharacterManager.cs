/*
 * Loads the character catalogue from two CSV text resources, indexes it by id and by rarity, and
 * tracks which characters the player has collected along with their per-character stats. Init must
 * run first. ReadCSV clears and rebuilds the catalogue and the default list. ReadSaveData then
 * restores collected characters from saved JSON, or unlocks the defaults when there is no save
 * yet. Unlocking adds to both the id dictionary and the ordered collected list, and Save writes
 * that list back together with the current character id. Chest rewards draw a weighted random id
 * of a given rarity and fall back to lower rarities when none can be given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterManager
{
    /// <summary>
    /// Every parsed character in CSV row order. Index lookups and the locked and unlocked listings
    /// follow this order. It stays null until ReadCSV gets past the first resource.
    /// </summary>
    public static CharacterParams[] CharacterDataBaseIterator;
    
    /// <summary>
    /// Catalogue keyed by character id. A repeated id in the CSV makes Dictionary.Add throw while
    /// loading.
    /// </summary>
    private static Dictionary< string, CharacterParams > characterDatabase   = new Dictionary< string, CharacterParams >();
    /// <summary>
    /// Id arrays for the three rarities sorted in ReadCSV. A row of any other rarity stays in the
    /// catalogue but is never drawn as a reward.
    /// </summary>
    private static Dictionary< Rarity, string[] > characterDatabaseByRarity  = new Dictionary< Rarity, string[] >();
    /// <summary>
    /// Holds the same stats objects as CollectedCharactersIterator, keyed by id. The list keeps
    /// them in unlock order, and the two are updated together.
    /// </summary>
    private static Dictionary< string, CharacterStats > collectedCharacters  = new Dictionary< string, CharacterStats >();

    public static List< CharacterStats > CollectedCharactersIterator = new List< CharacterStats >();
    /// <summary>
    /// Replaced from save data on load. The current params and stats are looked up from this id on
    /// every access.
    /// </summary>
    public static string CurrentCharacterID = "Numpty";
    
    public static CharacterParams CurrentCharacterParams
    {
        get
        {
            return GetCharacterParams( CurrentCharacterID );
        }
    }

    public static CharacterStats CurrentCharacterStats
    {
        get
        {
            return GetCharacterStats( CurrentCharacterID );
        }
    }

    /// <summary>
    /// Ids every new player starts with. They are unlocked when no save exists and get weight zero
    /// in reward draws.
    /// </summary>
    public static string[] DefaultCharacters = null;
    
    /// <summary>
    /// Empties every table so ReadCSV can run again without Add throwing on ids that are already
    /// present.
    /// </summary>
    private static void Clear()
    {
        characterDatabase.Clear();
        characterDatabaseByRarity.Clear();
        collectedCharacters.Clear();
        CollectedCharactersIterator.Clear();
        CharacterDataBaseIterator = null;
        DefaultCharacters = null;
    }

    public static void Init()
    {
        // The order matters: save data is matched against the catalogue and the default list that
        // ReadCSV builds.
        ReadCSV();
        ReadSaveData();
    }

    private static void ReadCSV()
    {
        Clear();
        TextAsset csvAsset = Resources.Load< TextAsset >( "Design/CSV/Characters/CharacterParams" );
        if( csvAsset == null )
        {
            Debug.LogError( "CharactersCSV not found at location: Design/CSV/Characters/CharacterParams" );
            // Returning here leaves the catalogue empty and DefaultCharacters null.
            return;
        }

        // Parse data into rarity lists
        List< string > charactersCommon     = new List< string >();
        List< string > charactersEpic       = new List< string >();
        List< string > charactersLegendary  = new List< string >();
        List< CharacterParams > characters  = new List< CharacterParams >();
        string[] lines = csvAsset.text.Split( new char[]{ '\n' } );
        // Row 0 is a header and is skipped, and blank lines are ignored. Each row has its trailing
        // carriage return trimmed and is split on plain commas with no quoting, so a field cannot
        // contain a comma.
        for( int i = 1; i < lines.Length; i++ )
        {
            if( string.IsNullOrEmpty( lines[ i ] ) )
            {
                continue;
            }
            
            string[] data = lines[ i ].TrimEnd( '\r' ).Split( new char[]{ ',' } );

            // CharacterParams reads its own columns from the split row.
            CharacterParams charParams = new CharacterParams( data );
            characterDatabase.Add( charParams.id, charParams );
            characters.Add( charParams );
            switch( charParams.rarity )
            {
                case Rarity.Common: charactersCommon.Add( charParams.id ); break;
                case Rarity.Epic: charactersEpic.Add( charParams.id ); break;
                case Rarity.Legendary: charactersLegendary.Add( charParams.id ); break;
            }
        }

        // Each of the three keys is added even when its list is empty, so the reward draw can
        // index any of them.
        characterDatabaseByRarity.Add( Rarity.Common, charactersCommon.ToArray() );
        characterDatabaseByRarity.Add( Rarity.Epic, charactersEpic.ToArray() );
        characterDatabaseByRarity.Add( Rarity.Legendary, charactersLegendary.ToArray() );

        CharacterDataBaseIterator = characters.ToArray();

        // Set up default characters
        csvAsset = Resources.Load< TextAsset >( "Design/CSV/Characters/DefaultCharacters" );
        if( csvAsset == null )
        {
            Debug.LogError( "DefaultCharacters not found at location: Design/CSV/Characters/DefaultCharacters" );
            return;
        }

        List< string > defaultCharacters    = new List< string >();
        lines = csvAsset.text.Split( new char[]{ '\n' } );
        for( int i = 1; i < lines.Length; i++ )
        {
            if( string.IsNullOrEmpty( lines[ i ] ) )
            {
                continue;
            }
            
            string[] data = lines[ i ].TrimEnd( '\r' ).Split( new char[]{ ',' } );

            // Only the first column, the character id, is used.
            defaultCharacters.Add( data[ 0 ] );
        }
        
        DefaultCharacters = defaultCharacters.ToArray();
    }

    private static void ReadSaveData()
    {
        // Load collected characters
        if( SaveHandler.HasKey( "SerializedCharacters" ) )
        {
            // One JSON object per collected character, separated by semicolons, in the form Save
            // writes.
            string characterString = SaveHandler.GetString( "SerializedCharacters", string.Empty );
            string[] characterData = characterString.Split( ';' );
            for( int i = 0; i < characterData.Length; i++ )
            {
                // _save is false so loading does not rewrite the save once per character. A
                // repeated id is rejected with a warning.
                UnlockCharacter( JsonUtility.FromJson< CharacterStats >( characterData[ i ] ), false );
            }
            
            CurrentCharacterID = SaveHandler.GetString( "CurrentCharacterID", string.Empty );
        }
        else
        {
            // No save yet: each default character is unlocked, and each unlock calls Save, so the
            // key exists on the next launch.
            for( int i = 0; i < DefaultCharacters.Length; i++ )
            {
                UnlockCharacter( DefaultCharacters[ i ], _save: true );
            }
        }
    }
    
    public static CharacterParams GetCharacterParams( string _id )
    {
        if( !characterDatabase.ContainsKey( _id ) )
        {
            Debug.LogWarning( $"Character with id: {_id} not found in characterDatabase" );
            return null;
        }

        return characterDatabase[ _id ];
    }
    
    /// <summary>
    /// Index into CSV order. An index past the end returns null.
    /// </summary>
    public static CharacterParams GetCharacterParams( int _index )
    {
        if( CharacterDataBaseIterator.Length > _index )
        {
            return CharacterDataBaseIterator[ _index ];
        }

        return null;    
    }

    /// <summary>
    /// Index into unlock order, not CSV order.
    /// </summary>
    public static CharacterStats GetCharacterStats( int _index )
    {
        if( CollectedCharactersIterator.Count > _index )
        {
            return CollectedCharactersIterator[ _index ];
        }

        return null;
    }

    public static CharacterStats GetCharacterStats( string _id )
    {
        if( !collectedCharacters.ContainsKey( _id ) )
        {
            Debug.LogWarning( $"Character with id: {_id} not found in collectedCharacters" );
            return null;
        }

        return collectedCharacters[ _id ];
    }

    /// <summary>
    /// The place among the collected characters in database order, the order the character
    /// carousel lists them in.
    /// </summary>
    public static int GetCollectedCharacterIndex( string _id )
    {
        // Counts the unlocked characters that come before _id in CSV order. Example: with A, B and
        // C in the CSV and A and C unlocked, C gives 1, while B gives -1 because it is locked, and
        // an unknown id also gives -1.
        int index = 0;
        for( int i = 0; i < CharacterDataBaseIterator.Length; i++ )
        {
            if( _id == CharacterDataBaseIterator[ i ].id )
            {
                return IsCharacterUnlocked( _id ) ? index : -1;
            }

            if( IsCharacterUnlocked( CharacterDataBaseIterator[ i ].id ) )
            {
                index++;
            }
        }

        return -1;
    }
    
    /// <summary>
    /// Builds fresh stats for the id; the stats overload does the storing and saving.
    /// </summary>
    public static void UnlockCharacter( string _id, bool _save = true )
    {
        if( IsCharacterUnlocked( _id ) == false )
        {
            CharacterStats stats = new CharacterStats( _id );
            UnlockCharacter( stats, _save );
        }
        else
        {
            Debug.LogWarning( $"Trying to unlock multiple characters with same character id. Character id is: {_id}" );
        }
    }

    public static void UnlockCharacter( CharacterStats _charStats, bool _save = true )
    {
        if( IsCharacterUnlocked( _charStats.id ) )
        {
            Debug.LogWarning( $"Trying to unlock multiple characters with same character id. Character id is: {_charStats.id}" );
            return;
        }

        // Both collections are updated together so id lookups and index lookups stay consistent.
        collectedCharacters.Add( _charStats.id, _charStats );
        CollectedCharactersIterator.Add( _charStats );

        if( _save )
        {
            Save();
        }
    }
    
    public static bool IsCharacterUnlocked( string _id )
    {
        return collectedCharacters.ContainsKey( _id );
    }

    public static List< CharacterParams > GetUnlockedCharacterParams()
    {
        // The result follows CSV order, not unlock order; GetLockedCharacterParams below does the
        // same.
        List< CharacterParams > returnValue = new List< CharacterParams >();
        for( int i = 0, iS = CharacterDataBaseIterator.Length; i < iS; i++ )
        {
            CharacterParams tmpChar = CharacterDataBaseIterator[ i ];
            if( IsCharacterUnlocked( tmpChar.id ) )
            {
                returnValue.Add( tmpChar );
            }
        }
        
        return returnValue;
    }

    public static List< CharacterParams > GetLockedCharacterParams()
    {
        List< CharacterParams > returnValue = new List< CharacterParams >();
        for( int i = 0, iS = CharacterDataBaseIterator.Length; i < iS; i++ )
        {
            CharacterParams tmpChar = CharacterDataBaseIterator[ i ];
            if( !IsCharacterUnlocked( tmpChar.id ) )
            {
                returnValue.Add( tmpChar );
            }
        }
        
        return returnValue;
    }
    
    public static bool IsUnlockable( string id )
    {
        // Any id reserved by a map item is kept out of reward draws; every other id passes.
        if( ManagersMaster.WorldSpaceMaster.MapManager.IsCharacterReservedByMapItem( id ) == true )
        {
            return false;
        }
        
        return true;
    }
    
    public static void Save()
    {
        string serializedString = string.Empty;
        // Each Serialize call appends a trailing ';'.
        for( int i = 0; i < CollectedCharactersIterator.Count; i++ )
        {
            serializedString += CollectedCharactersIterator[ i ].Serialize();
        }

        // Cuts the final separator. Example: two characters build "{..};{..};" and store
        // "{..};{..}", which ReadSaveData splits back into two objects.
        serializedString = serializedString.Substring( 0, serializedString.Length - 1 );
        
        SaveHandler.SetString( "CurrentCharacterID", CurrentCharacterID );
        SaveHandler.SetString( "SerializedCharacters", serializedString );
    }
    
    public static GameObject CreateCharacter( string _id, Transform _parent )
    {
        // The prefab sits in a folder named after the character id, with the file name taken from
        // the character's params. GameObjectManager caches each loaded prefab by path.
        string path = $"Characters/Prefabs/{_id}/{GetCharacterParams( _id ).prefab}";
        // Passing false keeps the prefab's local position, rotation and scale relative to _parent.
        GameObject characterObj = UnityEngine.Object.Instantiate( GameObjectManager.GetPrefab( path ), _parent, false );
        return characterObj;
    }

    public static void DebugUnlockAll()
    {
        for( int i = 0; i < CharacterDataBaseIterator.Length; i++ )
        {
            if( collectedCharacters.ContainsKey( CharacterDataBaseIterator[ i ].id ) == false )
            {
                Debug.Log( $"[DEBUG] -> Unlocking {CharacterDataBaseIterator[ i ].id}" );
                // Unlocks without saving; the new characters are written the next time Save runs.
                UnlockCharacter( CharacterDataBaseIterator[ i ].id, _save: false );
            }
        }
    }

    public static float GetDuplicateMultiplier( ChestSystem.ChestRarities rarity )
    {
        // The config key is built from the lower-cased chest rarity name.
        return Config.GetFloat( string.Format( "chest_{0}_duplicate_chance_multiplier_character", rarity.ToString().ToLower() ) );
    }
    
    public static string GetRandomCharacterIdOfRarity( Rarity rarity, out Rarity newRarity, float duplicateMultiplier )
    {
        // newRarity reports the rarity actually drawn from, which may be lower than the one
        // requested.
        newRarity = rarity;
        Rarity currentRarity = rarity;
        // Walks down from the requested rarity. If the draw at one level yields no id, the loop
        // tries the rarity with the next lower underlying value and reports it in newRarity.
        while( currentRarity >= 0 )
        {
            string charId = UnityUtil.GetWeightedRandom( characterDatabaseByRarity[ currentRarity ], ( string id ) =>
            {
                CharacterParams charParams;
                if( !characterDatabase.TryGetValue( id, out charParams ) )
                {
                    return 0f;
                }

                // We don't give starter characters as rewards
                for( int i = 0; i < DefaultCharacters.Length; i++ )
                {
                    if( charParams.id == DefaultCharacters[ i ] )
                    {
                        return 0f;
                    }
                }

                if( !IsUnlockable( id ) )
                {
                    return 0f;
                }

                // Characters the player already owns stay possible, but their weight is scaled by
                // duplicateMultiplier.
                return charParams.weight * ( IsCharacterUnlocked( id ) ? duplicateMultiplier : 1f );    
            } );
            
            if( charId != null )
            {
                return charId;
            }

            currentRarity--;
            newRarity = currentRarity;
        }
        
        // No rarity level produced an id.
        return null;
    }
}
