namespace HealthyPlusModel.TuningSection;

/// <summary>
/// A clinic that a user interface key is limited to.
/// </summary>
public class UserInterfaceKeyClinic
{
    /// <summary>
    /// Gets or sets the row ID.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the clinic ID.
    /// </summary>
    public int ClinicId { get; set; }
}
