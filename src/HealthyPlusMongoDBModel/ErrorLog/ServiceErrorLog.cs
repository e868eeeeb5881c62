using MongoDB.Bson.Serialization.Attributes;

namespace HealthyPlusMongoDBModel.ErrorLog;

/// <summary>
/// A logged service error.
/// </summary>
public class ServiceErrorLog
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
    [BsonElement("url")]
    public string? URL { get; set; }

    /// <summary>
    /// Gets or sets the source of the error.
    /// </summary>
    public string? Source { get; set; }

    /// <summary>
    /// Gets or sets the inner exception.
    /// </summary>
    public string? InnerException { get; set; }

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    public string? Message { get; set; }

    /// <summary>
    /// Gets or sets the stack trace.
    /// </summary>
    public string? StackTrace { get; set; }

    /// <summary>
    /// Gets or sets the request model.
    /// </summary>
    public string? Model { get; set; }

    /// <summary>
    /// Gets or sets the date of the log.
    /// </summary>
    public DateTime DateLog { get; set; }
}
