using System.Net;
using System.Net.Sockets;
using HealthyPlusModel;
using HealthyPlusModel.TuningSection;
using HealthyPlusMongoDBModel;
using HealthyPlusMongoDBModel.ErrorLog;
using HealthyPlusMongoDBModel.HttpClientLog;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using MongoDbStub;

namespace HealthyPlusLog.Tests;

/// <summary>
/// The service as Program.cs joins it, on the MongoDB stand-in and a new SQLite file, with logs and keys stored.
/// </summary>
public class ServiceFixture
{
    public static readonly DateTime MonthStart = new(DateTime.Now.Year, DateTime.Now.Month, 1, 0, 0, 0, DateTimeKind.Local);

    /// <summary>
    /// Log n of this month is stored n hours after its start; log -n, a month before.
    /// </summary>
    private static DateTime LogDate(int n) => n > 0 ? MonthStart.AddHours(n) : MonthStart.AddMonths(-1);

    public ServiceFixture()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _ = MongoServer.Run(listener);
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
            .UseSetting("ConnectionStrings:MongoDb", $"mongodb://localhost:{((IPEndPoint)listener.LocalEndpoint).Port}")
            .UseSetting("ConnectionStrings:HealthyPlus", $"Data Source={Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")}"));
        using var scope = Factory.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<HealthyPlusContext>();
        db.Users.AddRange(new User { Id = "u1", Name = "Ali" }, new User { Id = "u2", Name = "Sara" }, new User { Id = "u3", Name = "Reza" });
        db.Clinics.AddRange(new Clinic { Id = 1, Name = "North" }, new Clinic { Id = 2, Name = "South" }, new Clinic { Id = 3, Name = "East" });
        foreach (var (name, clinics, deleted) in new[] { ("one", new[] { 1 }, false), ("two", new[] { 1, 2 }, false), ("none", new int[0], false), ("deleted", new[] { 1 }, true) })
        {
            Keys[name] = new UserInterfaceKey { Code = Guid.NewGuid(), Secret = Guid.NewGuid(), IsDeleted = deleted, UserInterfaceKeyClinic = clinics.Select(s => new UserInterfaceKeyClinic { ClinicId = s }).ToList() };
            db.UserInterfaceKeys.Add(Keys[name]);
        }

        db.SaveChanges();
        var mongo = Factory.Services.GetRequiredService<IMongoDbContext>();
        mongo.RequestLogs.InsertMany(new (int, string, int, int)[] { (1, "/a", 200, 1), (1, "/a", 200, 2), (1, "/a", 500, 3), (2, "/b", 200, 4), (1, "/a", 200, -5) }
            .Select(s => new HttpClientRequestLog { ClinicId = s.Item1, UserId = "u" + s.Item1, Url = s.Item2, StatusCode = s.Item3, JsonContent = "r" + Math.Abs(s.Item4), DateLog = LogDate(s.Item4) }));
        mongo.ServiceErrorLogs.InsertMany(new (int, string, int)[] { (1, "/x", 1), (1, "/x", 2), (2, "/y", 3), (1, "/x", -4) }
            .Select(s => new ServiceErrorLog { ClinicId = s.Item1, UserId = "u" + s.Item1, URL = s.Item2, Message = "e" + Math.Abs(s.Item3), DateLog = LogDate(s.Item3) }));
    }

    public WebApplicationFactory<Program> Factory { get; }

    public Dictionary<string, UserInterfaceKey> Keys { get; } = new();
}
