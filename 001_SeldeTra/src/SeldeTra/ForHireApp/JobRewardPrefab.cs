/*
 * Reward prefab component with a nested Zenject factory that creates instances of it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra.ForHireApp
{
	public class JobRewardPrefab : MonoBehaviour
	{
		public class Factory : Factory<JobRewardPrefab> {}
	}
}
