using HealthyPlusCore.Models;

namespace HealthyPlusLog.Model;

/// <summary>
/// Search model for API Gateway audit logging queries.
/// </summary>
public class APIGatewayAuditloggingSearchModel : SearchModel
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
    /// Gets or sets the IP address to filter logs.
    /// </summary>
    public string? IP { get; set; }

    /// <summary>
    /// Gets or sets the endpoint to filter logs.
    /// </summary>
    public string? EndPoint { get; set; }

    /// <summary>
    /// Gets or sets the controller to filter logs.
    /// </summary>
    public string? Controller { get; set; }

    /// <summary>
    /// Gets or sets the action result to filter logs.
    /// </summary>
    public string? ActionResult { get; set; }

    /// <summary>
    /// Gets or sets the HTTP status code to filter logs.
    /// </summary>
    public int? StatusCode { get; set; }

    /// <summary>
    /// Gets or sets the key to filter logs.
    /// </summary>
    public int? Key { get; set; }
}
