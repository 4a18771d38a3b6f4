/*
 * Inspector attribute holding a maximum duration and a required substring. It only stores these
 * values for whatever reads the attribute.
 */
using UnityEngine;

public class SoundFileAttribute : PropertyAttribute {
	public float MaxDuration;
	public string Containing = string.Empty;

    /// <summary>
    /// Containing stays string.Empty through its field initializer.
    /// </summary>
    public SoundFileAttribute(float maxDuration)
    {
        MaxDuration = maxDuration;
	}

    public SoundFileAttribute()
    {
        MaxDuration = 0;
        Containing = string.Empty;
    }

    /// <summary>
    /// MaxDuration stays at its default of 0.
    /// </summary>
    public SoundFileAttribute(string contains)
    {
        Containing = contains;
    }
}
