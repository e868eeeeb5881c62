using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace HealthyPlusLog.Tests;

public class JobTests : IClassFixture<ServiceFixture>
{
    private const string Options = "/api/ServiceErrorLog/SearchOptions";
    private const string Users = """[{"key":"u1","value":"Ali"},{"key":"u2","value":"Sara"}]""";
    private const string Clinics = """[{"key":1,"value":"North"},{"key":2,"value":"South"}]""";
    private readonly ServiceFixture _fixture;

    public JobTests(ServiceFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task HttpClientRequestLogSearchFiltersPagesAndDefaultsToThisMonth()
    {
        var filtered = await Json("/api/HttpClientRequestLog/Search", new { ClinicId = 1, UserId = "u1", StatusCode = 200, DateLogFrom = ServiceFixture.MonthStart.AddMonths(-1), DateLogTo = ServiceFixture.MonthStart, Page = 2, RecordPerPage = 1 });
        Assert.Equal(3, (int)filtered["total"]!);
        Assert.Equal(["r1"], Strings(filtered["data"]!, "jsonContent"));

        var thisMonth = await Json("/api/HttpClientRequestLog/Search", new { ClinicId = 1, Page = 1, RecordPerPage = 10 });
        Assert.Equal(3, (int)thisMonth["total"]!);
        Assert.Equal(["r3", "r2", "r1"], Strings(thisMonth["data"]!, "jsonContent"));
    }

    [Fact]
    public async Task HttpClientRequestLogSearchOptionsNameUsersAndClinics()
    {
        var options = await Json("/api/HttpClientRequestLog/SearchOptions");
        Assert.Equal(Users, options["userList"]!.ToJsonString());
        Assert.Equal(Clinics, options["clinicList"]!.ToJsonString());
        Assert.Equal("[200,500]", options["statusCodeList"]!.ToJsonString());
        Assert.Equal("""["/a","/b"]""", options["urlList"]!.ToJsonString());
    }

    [Fact]
    public async Task ServiceErrorLogSearchFiltersAndPages()
    {
        var result = await Json("/api/ServiceErrorLog/Search", new { ClinicId = 1, Url = "/x", Page = 1, RecordPerPage = 1 });
        Assert.Equal(2, (int)result["total"]!);
        Assert.Equal(["e2"], Strings(result["data"]!, "message"));
    }

    [Fact]
    public async Task ServiceErrorLogSearchOptionsNameUsersAndClinicsAndListUrls()
    {
        var options = await Json(Options);
        Assert.Equal(Users, options["userList"]!.ToJsonString());
        Assert.Equal(Clinics, options["clinicList"]!.ToJsonString());
        Assert.Equal("""["/x","/y"]""", options["urlList"]!.ToJsonString());
    }

    [Theory]
    [InlineData("one", "1", 1, Options, HttpStatusCode.OK, null)]
    [InlineData("none", "null", 3, Options, HttpStatusCode.OK, null)]
    [InlineData("one", "1", 2, Options, HttpStatusCode.InternalServerError, "ClinicId From Token not Equal ClinicId in User Interface Key")]
    [InlineData("two", "2,3", 1, Options, HttpStatusCode.InternalServerError, "ClinicId From UserInterfaceKey in Header not Equal ClinicId in Token")]
    [InlineData(null, null, 1, Options, HttpStatusCode.InternalServerError, "Error In Read User Interface Key From Header")]
    [InlineData("deleted", "1", 1, Options, HttpStatusCode.InternalServerError, "User Interface Key is wrong")]
    [InlineData(null, null, 1, "/api/Token", HttpStatusCode.NotFound, null)]
    [InlineData(null, null, 1, "/files/report.pdf", HttpStatusCode.NotFound, null)]
    public async Task UserInterfaceKeyGuardsEachRequest(string? key, string? clinicIds, int tokenClinicId, string path, HttpStatusCode status, string? error)
    {
        var response = await Send(path, key, clinicIds, tokenClinicId);
        Assert.Equal(status, response.StatusCode);
        if (error != null)
        {
            Assert.Contains(error, await response.Content.ReadAsStringAsync());
        }
    }

    [Theory]
    [InlineData("one", HttpStatusCode.OK, "1")]
    [InlineData("two", HttpStatusCode.InternalServerError, "User Interface Key Must Contain One Clinic")]
    [InlineData("unknown", HttpStatusCode.InternalServerError, "User Interface Key is wrong")]
    public async Task UserInterfaceClinicGivesTheClinicOfTheKey(string key, HttpStatusCode status, string answer)
    {
        var response = await Send("/api/UserInterface/Clinic", key, "null", null);
        Assert.Equal(status, response.StatusCode);
        Assert.Contains(answer, await response.Content.ReadAsStringAsync());
    }

    private static string[] Strings(JsonNode data, string name) => data.AsArray().Select(s => (string)s![name]!).ToArray();

    private async Task<JsonNode> Json(string path, object? body = null)
    {
        var response = await Send(path, "one", "1", 1, body);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonNode.Parse(await response.Content.ReadAsStringAsync())!;
    }

    private Task<HttpResponseMessage> Send(string path, string? key, string? clinicIds, int? tokenClinicId, object? body = null)
    {
        var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, path) { Content = body == null ? null : JsonContent.Create(body) };
        if (key != null)
        {
            var known = _fixture.Keys.GetValueOrDefault(key);
            var text = $"1:{known?.Code ?? Guid.NewGuid()}:{known?.Secret ?? Guid.NewGuid()}:{clinicIds}";
            request.Headers.Add("UserInterfaceKey", Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
        }

        if (tokenClinicId != null)
        {
            var signingKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_fixture.Factory.Services.GetRequiredService<IConfiguration>()["Jwt:Key"]!));
            var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Claims = new Dictionary<string, object> { ["ClinicId"] = tokenClinicId.Value.ToString() },
                SigningCredentials = new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256),
            });
            request.Headers.Authorization = new("Bearer", token);
        }

        return _fixture.Factory.CreateClient().SendAsync(request);
    }
}
