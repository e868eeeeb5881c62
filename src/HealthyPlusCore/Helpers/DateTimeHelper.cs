namespace HealthyPlusCore.Helpers;

/// <summary>
/// Helpers for working with dates.
/// </summary>
public static class DateTimeHelper
{
    /// <summary>
    /// Gives the same day at the given time; null stays null.
    /// </summary>
    public static DateTime? ChangeTime(DateTime? date, int hour, int minute, int second, int millisecond)
    {
        if (!date.HasValue)
        {
            return null;
        }

        var value = date.Value;
        return new DateTime(value.Year, value.Month, value.Day, hour, minute, second, millisecond, value.Kind);
    }
}
