namespace HealthyPlusModel;

/// <summary>
/// A clinic of HealthyPlus.
/// </summary>
public class Clinic
{
    /// <summary>
    /// Gets or sets the clinic ID.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the clinic's name.
    /// </summary>
    public string? Name { get; set; }
}
