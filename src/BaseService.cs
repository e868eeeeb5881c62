using AutoMapper;
using HealthyPlusModel;
using HealthyPlusMongoDBModel;
using Microsoft.EntityFrameworkCore;

namespace HealthyPlusLog
{
    /// <summary>
    /// Base of the log services: the SQL and MongoDB contexts and the lookups they share.
    /// </summary>
    public abstract class BaseService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseService"/> class.
        /// </summary>
        /// <param name="db">HealthyPlus DbContext.</param>
        /// <param name="mapper">AutoMapper instance.</param>
        /// <param name="mongoDbContext">MongoDb context.</param>
        protected BaseService(HealthyPlusContext db, IMapper mapper, IMongoDbContext mongoDbContext)
        {
            Db = db;
            Mapper = mapper;
            MongoDb = mongoDbContext;
        }

        /// <summary>
        /// Gets the HealthyPlus DbContext.
        /// </summary>
        protected HealthyPlusContext Db { get; }

        /// <summary>
        /// Gets the AutoMapper instance.
        /// </summary>
        protected IMapper Mapper { get; }

        /// <summary>
        /// Gets the MongoDb context.
        /// </summary>
        protected IMongoDbContext MongoDb { get; }

        /// <summary>
        /// Looks the users up in the database.
        /// </summary>
        /// <param name="userIds">User IDs.</param>
        /// <returns>Each user found, as its ID with its name.</returns>
        protected Task<List<KeyValuePair<string, string?>>> LoadUsers(List<string> userIds)
        {
            return Db.Users.Where(s => userIds.Contains(s.Id)).Select(s => new KeyValuePair<string, string?>(s.Id, s.Name)).ToListAsync();
        }

        /// <summary>
        /// Looks the clinics up in the database.
        /// </summary>
        /// <param name="clinicIds">Clinic IDs.</param>
        /// <returns>Each clinic found, as its ID with its name.</returns>
        protected Task<List<KeyValuePair<int, string?>>> LoadClinics(List<int?> clinicIds)
        {
            return Db.Clinics.Where(s => clinicIds.Contains(s.Id)).Select(s => new KeyValuePair<int, string?>(s.Id, s.Name)).ToListAsync();
        }
    }
}
