using HealthyPlusCore.Models;

namespace HealthyPlusLog.Model;

/// <summary>
/// Search model for HTTP client request log queries.
/// </summary>
public class HttpClientRequestLogSearchModel : SearchModel
{
    /// <summary>
    /// Gets or sets the start date for date range filter.
    /// </summary>
    public DateTime? DateLogFrom { get; set; }

    /// <summary>
    /// Gets or sets the end date for date range filter.
    /// </summary>
    public DateTime? DateLogTo { get; set; }

    /// <summary>
    /// Gets or sets the user ID to filter logs.
    /// </summary>
    public string? UserId { get; set; }

    /// <summary>
    /// Gets or sets the clinic ID to filter logs.
    /// </summary>
    public long? ClinicId { get; set; }

    /// <summary>
    /// Gets or sets the JSON content of the request to filter logs.
    /// </summary>
    public string? JsonContent { get; set; }

    /// <summary>
    /// Gets or sets the HTTP response message to filter logs.
    /// </summary>
    public HttpResponseMessage? Response { get; set; }

    /// <summary>
    /// Gets or sets the URL to filter logs.
    /// </summary>
    public string? Url { get; set; }

    /// <summary>
    /// Gets or sets the HTTP status code to filter logs.
    /// </summary>
    public int? StatusCode { get; set; }
}
