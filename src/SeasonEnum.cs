/// <summary>
/// Seasons as flags, so that a value can hold both (Season.IsSet tests the bits).
/// </summary>
[System.Flags]
public enum SeasonEnum
{
    SUMMER = 1,
    WINTER = 2
}
