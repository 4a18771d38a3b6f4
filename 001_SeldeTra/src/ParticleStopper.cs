/*
 * Each frame, destroys this GameObject once primarySystem has stopped and has no live particles
 * left.
 */
using UnityEngine;

public class ParticleStopper : MonoBehaviour {

	public ParticleSystem primarySystem;

	void Update () {
		if (primarySystem.isStopped && primarySystem.particleCount == 0)
		{
			Destroy(gameObject);
		}
	}
}
