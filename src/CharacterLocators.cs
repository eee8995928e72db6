/*
 * Maps locator IDs to transforms found through CharacterLocatorNotifier components under this
 * object, and switches cosmetic meshes kept as children of the Cosmetics locator. Init must run
 * before lookups or cosmetic switching. It fills locatorMap, builds cosmeticsMap and the
 * cosmeticsIter array, and hides every cosmetic child. The Enable methods then hide every cosmetic
 * and show only the ones whose name matches. savedLocatorInfo holds path and ID pairs that
 * RemoveLocatorSave prunes.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class LocatorSave
{
	public string	path;
	public NodeLocator	id;
}

public class CharacterLocators : MonoBehaviour
{
	public Dictionary<NodeLocator, Transform> locatorMap = new Dictionary<NodeLocator, Transform>();
	public Dictionary<string, GameObject> cosmeticsMap = new Dictionary<string, GameObject>();
	[HideInInspector] public List<LocatorSave>	savedLocatorInfo = new List<LocatorSave>();
	private GameObject[] cosmeticsIter;


	public void Init()
	{
		CharacterLocatorNotifier[] notifiers = gameObject.GetComponentsInChildren<CharacterLocatorNotifier>( true );
		cosmeticsMap.Clear();
		List<GameObject> cosmeticsList = new List<GameObject>();
		for( int i = 0; i < notifiers.Length; i++ )
		{
			// The first notifier found for an ID wins. locatorMap is not cleared here, so entries
			// from an earlier Init stay and block re-mapping.
			if( !locatorMap.ContainsKey( notifiers[i].locatorID ) )
			{
				locatorMap[notifiers[i].locatorID] = notifiers[i].transform;
				if( notifiers[i].locatorID == NodeLocator.Cosmetics )
				{
					// The Cosmetics locator itself is switched on while each of its children
					// starts hidden.
					notifiers[i].gameObject.SetActive( true );
					int childs = notifiers[i].transform.childCount;
					for( int g = 0; g < childs; g ++ )
					{
						Transform child = notifiers[i].transform.GetChild(g);
						// A duplicate name is logged and left out of both collections, but is
						// still hidden at the end of the loop.
						if( cosmeticsMap.ContainsKey( child.name ) )
						{
							Debug.LogError( "Duplicated cosmetic gameobjects found on " + name + ". Duplicated object is named " + child.name);
						}
						else
						{
							cosmeticsMap.Add(child.name, child.gameObject);
							cosmeticsList.Add( child.gameObject );
						}
						child.gameObject.SetActive( false );
					}

					// cosmeticsIter is only set when a Cosmetics locator is found. Both Enable
					// methods read it without a null check.
					cosmeticsIter = cosmeticsList.ToArray();
				}
			}
		}
	}

	public void RemoveLocatorSave( Transform _trans, NodeLocator _notiID )
	{
		for( int i = 0; i < savedLocatorInfo.Count; i++ )
		{
			// An entry is dropped only when its path still resolves under this transform and its
			// id matches.
			Transform notiT = transform.Find( savedLocatorInfo[i].path );
			if( notiT != null && savedLocatorInfo[i].id == _notiID )
			{
				savedLocatorInfo.RemoveAt( i );
				// Steps back so the element that shifted into slot i is checked next.
				i--;
			}
		}
	}

	public bool HasLocator( NodeLocator _locator )
	{
		bool iHasIt = locatorMap.ContainsKey( _locator );
		return iHasIt;
	}

	public Transform GetLocator( NodeLocator _locator)
	{
		if( locatorMap.ContainsKey( _locator ) )
			return locatorMap[_locator];

		return null;
	}

	public bool TryGetLocator( NodeLocator _locator, out Transform _transform )
	{
		if( locatorMap.ContainsKey( _locator ) )
		{
			_transform = locatorMap[_locator];
			return true;
		}
		
		_transform = null;
		return false;
	}

	public Transform GetCosmetic( string _cosmeticId )
	{
		if( !HasLocator( NodeLocator.Cosmetics ) )
			return null;

		Transform locT = GetLocator( NodeLocator.Cosmetics);
		// Searches the live children rather than cosmeticsMap, returning the first child with a
		// matching name.
		for( int i = 0; i < locT.childCount; i++ )
		{
			Transform child = locT.GetChild(i);
			if( child.name == _cosmeticId )
				return child;
		}

		return null;
	}

	public void EnableCosmetic( string _cosmeticId )
    {
        var param = CosmeticSystem.GetCosmeticItemParams(_cosmeticId);

        // An unknown cosmetic ID gives an empty mesh name, so in practice every cosmetic ends
        // hidden.
        string meshName = param == null ? string.Empty : param.meshName;

		// Runs a hide pass and then a show pass, so the matching object ends active whatever order
		// the objects are in.
		for( int i = 0; i < cosmeticsIter.Length; i++ )
		{
			if( !cosmeticsIter[i].name.Equals( meshName ) )
				cosmeticsIter[i].SetActive( false );
		}

		for( int i = 0; i < cosmeticsIter.Length; i++ )
		{
			if( cosmeticsIter[i].name.Equals( meshName ) )
				cosmeticsIter[i].SetActive( true );
		}
	}

	/// <summary>
	/// Same two-pass switch as EnableCosmetic, but matches the mesh name directly without a
	/// parameter lookup.
	/// </summary>
	public void EnableCosmeticMeshByName( string _cosmeticName )
	{
		for( int i = 0; i < cosmeticsIter.Length; i++ )
		{
			if( !cosmeticsIter[i].name.Equals( _cosmeticName ) )
				cosmeticsIter[i].SetActive( false );
		}

		for( int i = 0; i < cosmeticsIter.Length; i++ )
		{
			if( cosmeticsIter[i].name.Equals( _cosmeticName ) )
				cosmeticsIter[i].SetActive( true );
		}
	}
}
