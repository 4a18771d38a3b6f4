/// <summary>
/// Chooses whether items play in linear or random order.
/// </summary>
public enum PlayStyle {
    Linear,
    Random
}
