using UnityEngine;
using System.Collections.Generic;

public class Perk
{
	public PerkTypes type;
	
	public float amount;
	
	public Perk(PerkTypes _type, float _amount)
	{
		type = _type;
		
		amount = _amount;
	}
}

public class PerkManager : MonoBehaviour 
{
	#region Private Variables
	private List<Perk> activePerks = new List<Perk>();
	#endregion

	#region Public Methods
	public void Init()
	{
		PerksStats.Init();
	}
	
	public float GetActivePerkAmount (PerkTypes _type, CharacterParams _forcedCharacter = null)
	{
		if(PerksStats.statsById == null || !PerksStats.statsById.ContainsKey(_type)) {return 0.0f;}
		float perkAmount;    
		
		PerkCombinations type = PerksStats.statsById[_type].CombinationType;
		
		switch(type)
		{
			case PerkCombinations.Additive:
			{
				perkAmount = 0.0f;
				break;
			}
			case PerkCombinations.Multiplicative:
			{
				perkAmount = 1.0f;
				break;
			}
			case PerkCombinations.Unique:
			{
				// we don't need a base (eg additive zero), as we break immediately with 1.0f,
				// that "base value" is however returned in this case, if no perks of this type are active
				perkAmount = 0.0f;
				break;
			}
			default:
			{
				throw new UnityException("Unhandled perk combination type!");
			}
		}

		// Extra lives come only from the character, its costume and a running AddLifePoint building
		// perk. Perks added through AddPerk are ignored for this type.
		if (_type == PerkTypes.ExtraLives)
		{
			CharacterParams charParams = _forcedCharacter ?? CharacterManager.CurrentCharacterParams;
			perkAmount += Inventory.BuildingPerks.Get(Inventory.BuildingPerkTypes.AddLifePoint);

			// if current character has an extra life, account for it
			if (charParams.perkType == _type)
			{
				perkAmount += charParams.perkValue;
			}

			// if we have a special costume on, account for any 
			// additional lives it may give
			var charStats = CharacterManager.GetCharacterStats(charParams.id);
			var costumeId = charStats == null ? string.Empty : charStats.currentCostumeID;

			if (!string.IsNullOrEmpty(costumeId))
			{
				// Assumes the equipped costume is present in allOwnedItems. The indexer throws if
				// it is not.
				var costumeParams = CosmeticSystem.allOwnedItems[costumeId].Params;

				if (costumeParams.perkType == _type)
				{
					perkAmount += costumeParams.perkAmount;
				}
			}
		}
		else
		{
			for(int i = 0; i < activePerks.Count; ++i)
			{
				if(activePerks[i].type == _type)
				{
					switch(type)
					{
						case PerkCombinations.Additive:
						{
							perkAmount += activePerks[i].amount;
							break;
						}
						case PerkCombinations.Multiplicative:
						{
							perkAmount *= activePerks[i].amount;
							break;
						}
						case PerkCombinations.Unique:
						{
							// Unique perks work as a flag: 1 when at least one is active, 0
							// otherwise.
							return 1.0f;
						}
						default:
						{
							throw new UnityException("Unhandled perk combination type!");
						}
					}
				}
			}
		}
		
		return perkAmount;
	}

	/// <summary>
	/// ResetValueByActivePerkAmount undoes this only while the active perks are the same as when it
	/// was applied. Unique types throw here.
	/// </summary>
	public void ChangeValueByActivePerkAmount(PerkTypes _type, ref float _value)
	{
		switch(PerksStats.statsById[_type].CombinationType)
		{
			case PerkCombinations.Additive:
			{
				_value += GetActivePerkAmount(_type);
				break;
			}
			case PerkCombinations.Multiplicative:
			{
				_value *= GetActivePerkAmount(_type);
				break;
			}
			default:
			{
				throw new UnityException("Unhandled perk combination type!");
			}
		}
	}

	public void ResetValueByActivePerkAmount(PerkTypes _type, ref float _value)
	{
		switch(PerksStats.statsById[_type].CombinationType)
		{
			case PerkCombinations.Additive:
			{
				_value -= GetActivePerkAmount(_type);
				break;
			}
			case PerkCombinations.Multiplicative:
			{
				// A multiplicative perk with amount 0 makes the total 0, and this division then
				// gives infinity or NaN.
				_value /= GetActivePerkAmount(_type);
				break;
			}
			default:
			{
				throw new UnityException("Unhandled perk combination type!");
			}
		}
	}
	
	public void AddPerk(PerkTypes _type, float _amount)
	{
		activePerks.Add( new Perk( _type, _amount ) );
	}
	
	/// <summary>
	/// Removes one entry that matches both type and amount exactly, so duplicates added through
	/// AddPerk need one remove each.
	/// </summary>
	public void RemovePerk(PerkTypes _type, float _amount)
	{
		for(int i = 0; i < activePerks.Count; ++i)
		{
			if(activePerks[i].type == _type && activePerks[i].amount == _amount)
			{
				activePerks.RemoveAt(i);
				break;
			}
		}
	}
	#endregion
}
