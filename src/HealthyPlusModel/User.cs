namespace HealthyPlusModel;

/// <summary>
/// A user of HealthyPlus.
/// </summary>
public class User
{
    /// <summary>
    /// Gets or sets the user ID.
    /// </summary>
    public string Id { get; set; } = "";

    /// <summary>
    /// Gets or sets the user's name.
    /// </summary>
    public string? Name { get; set; }
}
