namespace HealthyPlusModel.TuningSection;

/// <summary>
/// A key that a user interface sends with each request.
/// </summary>
public class UserInterfaceKey
{
    /// <summary>
    /// Gets or sets the key ID.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the public code of the key.
    /// </summary>
    public Guid Code { get; set; }

    /// <summary>
    /// Gets or sets the secret of the key.
    /// </summary>
    public Guid Secret { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the key is deleted.
    /// </summary>
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Gets or sets the clinics the key is limited to; none means every clinic.
    /// </summary>
    public List<UserInterfaceKeyClinic> UserInterfaceKeyClinic { get; set; } = new();
}
