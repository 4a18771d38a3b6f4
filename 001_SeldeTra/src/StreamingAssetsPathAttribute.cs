/*
 * Inspector attribute holding an identifier string and an AssetObject field. Every instance
 * creates its own new UnityEngine.Object.
 */
using UnityEngine;

public class StreamingAssetsPathAttribute : PropertyAttribute
{
    public string Identifier;
    public Object AssetObject;

    public StreamingAssetsPathAttribute(string indentifier)
    {
        Identifier = indentifier;
        AssetObject = new Object();
    }
}
