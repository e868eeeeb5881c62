/*
 * Serves paged searches over the service error log collection in MongoDB and the option lists used
 * to build those searches. Search defaults and widens the date range, maps every non-empty
 * criterion to an equality or range clause, and AND-combines the clauses. That combined filter
 * drives both a total count and a newest-first page. SearchOptions collects distinct users,
 * clinics and URLs from the whole collection, resolving ids through base-class helpers.
 */
using AutoMapper;
using HealthyPlusCore.Helpers;
using HealthyPlusCore.Models;
using HealthyPlusLog.Model;
using HealthyPlusModel;
using HealthyPlusMongoDBModel;
using HealthyPlusMongoDBModel.ErrorLog;
using MongoDB.Driver;

namespace HealthyPlusLog
{
    /// <summary>
    /// Provides methods for retrieving service error log data and selection options.
    /// </summary>
    public class ServiceErrorLogService : BaseService, IServiceErrorLogService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceErrorLogService"/> class.
        /// </summary>
        /// <param name="db">HealthyPlus DbContext.</param>
        /// <param name="mapper">AutoMapper instance.</param>
        /// <param name="mongoDbContext">MongoDB context.</param>
        public ServiceErrorLogService(HealthyPlusContext db, IMapper mapper, IMongoDbContext mongoDbContext) : base(db, mapper, mongoDbContext)
        {
        }

        /// <summary>
        /// Searches service error logs based on the provided search model.
        /// </summary>
        /// <param name="model">Search model containing filter criteria.</param>
        /// <returns>SearchResponseViewModel containing total count and data.</returns>
        public async Task<SearchResponseViewModel> Search(ServiceErrorLogSearchModel model)
        {
            // If no range is given, the search covers the current calendar month, from day 1
            // through the day DaysInMonth returns. For a 30-day month, that is day 1 to day 30.
            var now = DateTime.Now;
            model.DateLogFrom ??= new DateTime(now.Year, now.Month, 1);
            model.DateLogTo ??= new DateTime(now.Year, now.Month, DateTime.DaysInMonth(now.Year, now.Month));

            // The start is set to midnight and the end to 23:59:59.999, so the range covers whole
            // days at both ends.
            model.DateLogFrom = DateTimeHelper.ChangeTime(model.DateLogFrom, 0, 0, 0, 0);
            model.DateLogTo = DateTimeHelper.ChangeTime(model.DateLogTo, 23, 59, 59, 999);

            var filterBuilder = Builders<ServiceErrorLog>.Filter;
            // Clauses accumulate here and are later combined with And, which means a document must
            // satisfy every supplied criterion.
            var filters = new List<FilterDefinition<ServiceErrorLog>>();

            if (model.ClinicId.HasValue)
            {
                filters.Add(filterBuilder.Eq("clinicId", model.ClinicId));
            }

            if (!string.IsNullOrEmpty(model.UserId))
            {
                filters.Add(filterBuilder.Eq("userId", model.UserId));
            }

            if (!string.IsNullOrEmpty(model.Url))
            {
                filters.Add(filterBuilder.Eq("url", model.Url));
            }

            // The text criteria (source, innerException, message, stackTrace and model) are
            // matched by exact equality, not substring, so partial text finds nothing.
            if (!string.IsNullOrEmpty(model.Source))
            {
                filters.Add(filterBuilder.Eq("source", model.Source));
            }

            if (!string.IsNullOrEmpty(model.InnerException))
            {
                filters.Add(filterBuilder.Eq("innerException", model.InnerException));
            }

            if (!string.IsNullOrEmpty(model.Message))
            {
                filters.Add(filterBuilder.Eq("message", model.Message));
            }

            if (!string.IsNullOrEmpty(model.StackTrace))
            {
                filters.Add(filterBuilder.Eq("stackTrace", model.StackTrace));
            }

            if (!string.IsNullOrEmpty(model.Model))
            {
                filters.Add(filterBuilder.Eq("model", model.Model));
            }

            if (model.DateLogFrom.HasValue)
            {
                // The date bounds are converted with ToUniversalTime before they are compared
                // against dateLog.
                filters.Add(filterBuilder.Gte("dateLog", model.DateLogFrom.Value.ToUniversalTime()));
            }

            if (model.DateLogTo.HasValue)
            {
                filters.Add(filterBuilder.Lte("dateLog", model.DateLogTo.Value.ToUniversalTime()));
            }

            var combinedFilter = filterBuilder.And(filters);

            var res = new SearchResponseViewModel();
            // The total is counted over the unpaged filter, so it reflects all matches rather than
            // just the current page.
            res.Total = await MongoDb.ServiceErrorLogs.Find(combinedFilter).CountDocumentsAsync();
            // Results are ordered by DateLog descending, and Skip is (Page - 1) * RecordPerPage.
            // Page 1 skips nothing, and page 2 with 50 per page skips 50.
            res.Data = await MongoDb.ServiceErrorLogs.Find(combinedFilter).SortByDescending(f => f.DateLog).Skip((model.Page - 1) * model.RecordPerPage).Limit(model.RecordPerPage).ToListAsync();
            return res;
        }

        /// <summary>
        /// Retrieves options for searching service error logs.
        /// </summary>
        /// <returns>Object containing user, clinic, and URL options.</returns>
        public async Task<object> SearchOptions()
        {
            // The empty filter makes every distinct query span the entire collection, regardless
            // of date.
            var filter = Builders<ServiceErrorLog>.Filter.Empty;
            var userList = (await MongoDb.ServiceErrorLogs.DistinctAsync<string>("UserId", filter)).ToList();
            var clinicList = (await MongoDb.ServiceErrorLogs.DistinctAsync<int?>("ClinicId", filter)).ToList();
            // The distinct ids are passed to the inherited LoadUsers and LoadClinics, whose
            // results fill the user and clinic lists.
            var users = await LoadUsers(userList);
            var clinics = await LoadClinics(clinicList);
            // Three lists are returned: the resolved users, the resolved clinics and the raw
            // distinct URLs.
            return new
            {
                UserList = users,
                ClinicList = clinics,
                URLList = (await MongoDb.ServiceErrorLogs.DistinctAsync<string>("URL", filter)).ToList()
            };
        }
    }
}
