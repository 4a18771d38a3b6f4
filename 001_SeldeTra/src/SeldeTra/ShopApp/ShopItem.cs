/*
 * Holds a shop item's name, price and image URI in read-only fields set by the constructor.
 */
using System;

namespace SeldeTra.ShopApp
{
  public class ShopItem
  {
    public readonly uint Id;
    public readonly string Name;
    public readonly int Price;
    public readonly Uri ImageUri;

    public ShopItem( string name, int price, Uri imageUri )
    {
      Name = name;
      Price = price;
      ImageUri = imageUri;
    }
  }
}
