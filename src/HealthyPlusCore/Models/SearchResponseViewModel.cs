namespace HealthyPlusCore.Models;

/// <summary>
/// Result of a search: the total count and one page of data.
/// </summary>
public class SearchResponseViewModel
{
    /// <summary>
    /// Gets or sets the total number of matching records.
    /// </summary>
    public long Total { get; set; }

    /// <summary>
    /// Gets or sets the records of the requested page.
    /// </summary>
    public object? Data { get; set; }
}
