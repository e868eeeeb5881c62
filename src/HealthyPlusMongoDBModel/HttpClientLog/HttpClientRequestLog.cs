namespace HealthyPlusMongoDBModel.HttpClientLog;

/// <summary>
/// A logged outgoing HTTP client request.
/// </summary>
public class HttpClientRequestLog
{
    /// <summary>
    /// Gets or sets the clinic ID.
    /// </summary>
    public int? ClinicId { get; set; }

    /// <summary>
    /// Gets or sets the user ID.
    /// </summary>
    public string? UserId { get; set; }

    /// <summary>
    /// Gets or sets the requested URL.
    /// </summary>
    public string? Url { get; set; }

    /// <summary>
    /// Gets or sets the JSON content of the request.
    /// </summary>
    public string? JsonContent { get; set; }

    /// <summary>
    /// Gets or sets the response content.
    /// </summary>
    public string? Result { get; set; }

    /// <summary>
    /// Gets or sets the HTTP status code of the response.
    /// </summary>
    public int StatusCode { get; set; }

    /// <summary>
    /// Gets or sets the date of the log.
    /// </summary>
    public DateTime DateLog { get; set; }
}
