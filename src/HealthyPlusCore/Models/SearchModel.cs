namespace HealthyPlusCore.Models;

/// <summary>
/// Base search model with paging.
/// </summary>
public class SearchModel
{
    /// <summary>
    /// Gets or sets the page number, starting at 1.
    /// </summary>
    public int Page { get; set; }

    /// <summary>
    /// Gets or sets the number of records per page.
    /// </summary>
    public int RecordPerPage { get; set; }
}
