using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using System.Text.RegularExpressions;

namespace HealthyPlusLog;

/// <summary>
/// Middleware for checking the User Interface Key on incoming requests.
/// </summary>
public class UserInterfaceMiddleware
{
    private readonly RequestDelegate _next;
    private readonly string _fileURLRegexPattern;

    /// <summary>
    /// Initializes a new instance of the <see cref="UserInterfaceMiddleware"/> class.
    /// </summary>
    /// <param name="next">The next middleware in the pipeline.</param>
    /// <param name="fileURLRegexPattern">Regex pattern for file URLs to bypass checks.</param>
    public UserInterfaceMiddleware(RequestDelegate next, string fileURLRegexPattern)
    {
        _next = next;
        _fileURLRegexPattern = fileURLRegexPattern;
    }

    /// <summary>
    /// Invokes the middleware to check the User Interface Key.
    /// </summary>
    /// <param name="httpContext">The HTTP context.</param>
    /// <param name="userInterfaceService">Service for user interface validation.</param>
    public async Task InvokeAsync(HttpContext httpContext, IUserInterfaceService userInterfaceService)
    {
        // Endpoint metadata exists only once routing has run earlier in the pipeline. Without it
        // the AllowAnonymous skip cannot apply.
        var endpoint = httpContext.Features.Get<IEndpointFeature>()?.Endpoint;
        var attribute = endpoint?.Metadata.GetMetadata<AllowAnonymousAttribute>();
        var path = httpContext.Request.Path.ToString();
        // IsMatch finds the pattern anywhere in the path unless the pattern is anchored.
        var isFileURL = Regex.IsMatch(path, _fileURLRegexPattern);
        // Any path containing "token" in any letter case, such as /api/Token/refresh, skips the
        // key check entirely.
        if (path.Contains("token", StringComparison.CurrentCultureIgnoreCase) || isFileURL || attribute != null)
        {
            await _next(httpContext);
            return;
        }

        // Check reports failure by throwing, so a rejected key stops the request before the next
        // middleware runs. Its return value is not used.
        await userInterfaceService.Check(GetClinicId(httpContext));
        await _next(httpContext);
    }

    /// <summary>
    /// Gets the clinic ID from the user's claims.
    /// </summary>
    /// <param name="context">HttpContext.</param>
    /// <returns>Clinic ID, or 0 if it is missing or invalid.</returns>
    private static int GetClinicId(HttpContext context)
    {
        // A missing or non-numeric ClinicId claim yields 0.
        if (int.TryParse(context.User.FindFirst("ClinicId")?.Value, out var clinicId))
        {
            return clinicId;
        }

        return 0;
    }
}
