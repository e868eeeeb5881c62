using HealthyPlusMongoDBModel.ErrorLog;
using HealthyPlusMongoDBModel.HttpClientLog;
using MongoDB.Bson.Serialization.Conventions;
using MongoDB.Driver;

namespace HealthyPlusMongoDBModel;

/// <summary>
/// MongoDB context on the database named in the settings.
/// </summary>
public class MongoDbContext : IMongoDbContext
{
    private readonly IMongoDatabase _database;

    static MongoDbContext()
    {
        var pack = new ConventionPack { new CamelCaseElementNameConvention(), new IgnoreExtraElementsConvention(true) };
        ConventionRegistry.Register("HealthyPlusLog", pack, t => t.Namespace?.StartsWith("HealthyPlusMongoDBModel") == true);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MongoDbContext"/> class.
    /// </summary>
    /// <param name="configuration">Settings holding the MongoDb connection string and MongoDbDatabase.</param>
    public MongoDbContext(IConfiguration configuration)
    {
        _database = new MongoClient(configuration.GetConnectionString("MongoDb")).GetDatabase(configuration["MongoDbDatabase"]);
    }

    /// <inheritdoc/>
    public IMongoCollection<HttpClientRequestLog> RequestLogs => _database.GetCollection<HttpClientRequestLog>("HttpClientRequestLogs");

    /// <inheritdoc/>
    public IMongoCollection<ServiceErrorLog> ServiceErrorLogs => _database.GetCollection<ServiceErrorLog>("ServiceErrorLogs");
}
