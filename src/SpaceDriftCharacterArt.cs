using UnityEngine;

/// <summary>
/// Sits on a character's "_Space" prefab: its animator, the head with the worn helmet, and the
/// helmet and head-explosion effects.
/// </summary>
public class SpaceDriftCharacterArt : MonoBehaviour
{
	//Parts of the head that can be shown; ToggleHierarchies shows the set bits and hides the rest.
	[System.Flags]
	public enum Hierarchies
	{
		None = 0,
		Helmet = 1 << 0,
		Head = 1 << 1
	}

	public Animator animator;																//Triggers Charge, Fling, HelmetOn, Float and the float Death.
	public Transform helmetLocator;															//Where the helmet sits on the head. The loose helmet follows it while in hand.
	[SerializeField] private GameObject art;												//Everything that is drawn.
	[SerializeField] private GameObject helmet;												//The worn helmet.
	[SerializeField] private GameObject head;												//The head.
	[SerializeField] private ParticleSystem helmetPFX;										//Played when the helmet comes off or goes back on.
	[SerializeField] private ParticleSystem headExplosionPFX;								//Sits at the helmetLocator until the head explodes.

	public void SetArtStatus(bool _status)
	{
		art.SetActive(_status);
	}

	public void ToggleHierarchies(Hierarchies _hierarchiesToEnable)
	{
		helmet.SetActive((_hierarchiesToEnable & Hierarchies.Helmet) != 0);
		head.SetActive((_hierarchiesToEnable & Hierarchies.Head) != 0);
	}

	public void PlayHelmetPFX()
	{
		helmetPFX.Play(true);
	}

	/// <summary>
	/// Hides the head and plays the explosion under _pfxParent, where it keeps playing when the art
	/// is hidden. Reset brings the effect back.
	/// </summary>
	public void ExplodeHead(Transform _pfxParent)
	{
		Transform pfxTransform = headExplosionPFX.transform;
		pfxTransform.SetParent(_pfxParent, false);
		pfxTransform.position = helmetLocator.position;
		ToggleHierarchies(Hierarchies.None);
		headExplosionPFX.Play(true);
	}

	public void Reset()
	{
		headExplosionPFX.Stop(true);
		headExplosionPFX.Clear(true);
		headExplosionPFX.transform.SetParent(helmetLocator, false);
		headExplosionPFX.transform.localPosition = UnityUtil.V3Zero;
		SetArtStatus(true);
	}
}
