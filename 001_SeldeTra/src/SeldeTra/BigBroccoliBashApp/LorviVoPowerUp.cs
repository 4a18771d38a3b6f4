/*
 * Marks a collectable power-up with its kind, fixed in the inspector, and carries the effect
 * strength and duration its controller reads.
 */
using UnityEngine;

namespace SeldeTra.BigBroccoliBashApp
{
	public class LorviVoPowerUp : MonoBehaviour
	{
		public enum PowerUpType
		{
			Energy, Shield, CutSize, Combo, Defuse
		}

		[SerializeField] private PowerUpType _type;

		public PowerUpType Type { get { return _type; } }

        public float EffectValue
        {
            get;
            set;
        }

        public float EffectDuration
        {
            get;
            set;
        }
	}
}
