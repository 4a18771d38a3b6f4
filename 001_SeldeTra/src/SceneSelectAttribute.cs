using UnityEngine;

/// <summary>
/// Marks a string field that holds a scene name, picked from the build's scenes in the inspector.
/// </summary>
public class SceneSelectAttribute : PropertyAttribute
{
}
