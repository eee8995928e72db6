using UnityEngine;

public class PFXAutoRecycle : MonoBehaviour {

	private ParticleSystem pfx;

	void Awake()
	{
		pfx = GetComponent<ParticleSystem>();
	}

	void Update () {
		// Recycled once no particle is left alive, so those still fading after emission ends
		// finish first; a paused system is excluded before recycling.
		if (!pfx.IsAlive() && !pfx.isPaused) {
		
			ManagersMaster.PFXManager.RecyclePFX(pfx);

		}
	}
}
