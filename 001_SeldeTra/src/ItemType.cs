/// <summary>
/// Kinds of item; Chest is first, so it is the default value.
/// </summary>
public enum ItemType
{
	Chest,
    Sword,
    SprayPaint,
    Credits,
    Character,
    Video,
}
