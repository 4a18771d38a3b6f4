/*
 * Holds serializable settings for one object pool: the prefab, a preload count and several flags.
 */
using System;
using UnityEngine;

[Serializable]
public class Pool
{
	public GameObject Prefab;
	public int PreloadAmount;
	public bool IsParticleSystem;
	public bool IsRecyclingParticles;
	public bool IsFolded;
}
