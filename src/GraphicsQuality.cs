/// <summary>
/// Two graphics quality levels; Normal is the default zero value.
/// </summary>
public enum GraphicsQuality
{
    Normal,
    Better
}
