using HealthyPlusCore.Models;

namespace HealthyPlusLog.Model;

/// <summary>
/// Search model for service error log queries.
/// </summary>
public class ServiceErrorLogSearchModel : SearchModel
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
    /// Gets or sets the URL to filter logs.
    /// </summary>
    public string? Url { get; set; }

    /// <summary>
    /// Gets or sets the error source to filter logs.
    /// </summary>
    public string? Source { get; set; }

    /// <summary>
    /// Gets or sets the inner exception to filter logs.
    /// </summary>
    public string? InnerException { get; set; }

    /// <summary>
    /// Gets or sets the error message to filter logs.
    /// </summary>
    public string? Message { get; set; }

    /// <summary>
    /// Gets or sets the stack trace to filter logs.
    /// </summary>
    public string? StackTrace { get; set; }

    /// <summary>
    /// Gets or sets the request model to filter logs.
    /// </summary>
    public string? Model { get; set; }
}
