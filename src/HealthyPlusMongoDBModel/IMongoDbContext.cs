using HealthyPlusMongoDBModel.ErrorLog;
using HealthyPlusMongoDBModel.HttpClientLog;
using MongoDB.Driver;

namespace HealthyPlusMongoDBModel;

/// <summary>
/// The MongoDB collections that the HealthyPlus services write their logs to.
/// </summary>
public interface IMongoDbContext
{
    /// <summary>
    /// Gets the HTTP client request logs.
    /// </summary>
    IMongoCollection<HttpClientRequestLog> RequestLogs { get; }

    /// <summary>
    /// Gets the service error logs.
    /// </summary>
    IMongoCollection<ServiceErrorLog> ServiceErrorLogs { get; }
}
