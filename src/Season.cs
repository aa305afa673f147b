using UnityEngine;

/// <summary>
/// Simplification of seasonEnum, to get value of selected season.
/// </summary>
public static class Season
{
    public static SeasonEnum selectedSeason;

    /// <summary>
    /// Determine if a seasonEnum is enabled in the given season
    /// </summary>
    public static bool IsSet(this SeasonEnum value, SeasonEnum flag)
    {
        // True if any bit is shared. A zero flag always gives false.
        return (value & flag) != 0;
    }
}
