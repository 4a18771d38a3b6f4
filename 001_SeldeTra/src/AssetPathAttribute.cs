using System;
using UnityEngine;

/// <summary>
/// Marks a string field that holds a Resources path to an asset of AssetType, picked in the inspector.
/// </summary>
public class AssetPathAttribute : PropertyAttribute
{
    public readonly Type AssetType;

    public AssetPathAttribute(Type assetType)
    {
        AssetType = assetType;
    }
}
