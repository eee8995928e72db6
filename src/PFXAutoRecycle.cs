using UnityEngine;

public class PFXAutoRecycle : MonoBehaviour {

	private ParticleSystem pfx;

	void Awake()
	{
		pfx = GetComponent<ParticleSystem>();
	}

	void Update () {
		// A paused system also reports not emitting, so pause is excluded before recycling.
		if (!pfx.isEmitting && !pfx.isPaused) {
		
			ManagersMaster.PFXManager.RecyclePFX(pfx);

		}
	}
}
