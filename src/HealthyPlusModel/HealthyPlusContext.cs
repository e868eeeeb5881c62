using HealthyPlusModel.TuningSection;
using Microsoft.EntityFrameworkCore;

namespace HealthyPlusModel;

/// <summary>
/// HealthyPlus SQL database context.
/// </summary>
public class HealthyPlusContext : DbContext
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HealthyPlusContext"/> class.
    /// </summary>
    /// <param name="options">DbContext options.</param>
    public HealthyPlusContext(DbContextOptions<HealthyPlusContext> options) : base(options)
    {
    }

    /// <summary>
    /// Gets the users.
    /// </summary>
    public DbSet<User> Users => Set<User>();

    /// <summary>
    /// Gets the clinics.
    /// </summary>
    public DbSet<Clinic> Clinics => Set<Clinic>();

    /// <summary>
    /// Gets the user interface keys.
    /// </summary>
    public DbSet<UserInterfaceKey> UserInterfaceKeys => Set<UserInterfaceKey>();
}
