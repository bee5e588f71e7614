/// <summary>
/// Three collectible kinds; Health is zero, so default-initialized fields read Health.
/// </summary>
public enum CollectibleType
{
    Health,
    Ammo,
    Coin
}
