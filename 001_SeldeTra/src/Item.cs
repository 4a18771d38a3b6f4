/*
 * Immutable description of a reward item: type, id, level, upgrade level and amount. One
 * constructor maps a content type string to ItemType, and the other takes the enum directly. Both
 * set a missing upgrade level to 1.
 */
using System;
using GalnoRex;
using GalnoRex.Content;
using UnityEngine;
using Zenject;
using CalvaVan.Utils;

public class Item 
{
    public readonly ItemType Type;
    public readonly uint Id;
	public readonly int UpgradeLevel;
    public readonly int Amount;
	public readonly int Level = 1;
    public readonly Texture2D Texture;

    public Item(string type, uint id, int level, int? upgradeLevel, int amount)
    {
        switch (type)
        {
            case "sword": Type = ItemType.Sword; break;
            case "reward_collection": Type = ItemType.Chest; break;
            case "reward_collection_upgrade": Type = ItemType.SprayPaint; break;
            case "credit": Type = ItemType.Credits; break;
			case "character": Type = ItemType.Character; break;
			case "video": Type = ItemType.Video; break;
            // An unrecognized string leaves Type at the enum's default value instead of throwing.
            default: break;
        }
        Id = id;
        Level = level;
        UpgradeLevel = upgradeLevel ?? 1;
        Amount = amount;
    }

	public Item(ItemType type, uint id, int level, int? upgradeLevel, int amount)
	{
		Type = type;
		Id = id;
		Level = level;
		UpgradeLevel = upgradeLevel ?? 1;
		Amount = amount;
	}
}
