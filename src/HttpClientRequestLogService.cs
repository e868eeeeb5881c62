/*
 * Serves paged searches over the HTTP client request log collection in MongoDB, plus the value
 * lists that feed its search filters. Search fills missing date bounds with the current month and
 * widens them to whole days. It then turns each supplied criterion into a clause and AND-combines
 * them for a total count and a newest-first page. SearchOptions reads distinct field values from
 * the whole collection and resolves user and clinic ids through the inherited LoadUsers and
 * LoadClinics.
 */
using AutoMapper;
using HealthyPlusCore.Helpers;
using HealthyPlusCore.Models;
using HealthyPlusLog.Model;
using HealthyPlusModel;
using HealthyPlusMongoDBModel;
using HealthyPlusMongoDBModel.HttpClientLog;
using MongoDB.Driver;

namespace HealthyPlusLog
{
    /// <summary>
    /// Provides methods for retrieving HTTP client request log data and selection options.
    /// </summary>
    public class HttpClientRequestLogService : BaseService, IHttpClientRequestLogService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpClientRequestLogService"/> class.
        /// </summary>
        /// <param name="db">HealthyPlus DbContext.</param>
        /// <param name="mapper">AutoMapper instance.</param>
        /// <param name="mongoDbContext">MongoDb context.</param>
        public HttpClientRequestLogService(HealthyPlusContext db, IMapper mapper, IMongoDbContext mongoDbContext) : base(db, mapper, mongoDbContext)
        {
        }

        /// <summary>
        /// Searches HTTP client request logs based on the provided search model.
        /// </summary>
        /// <param name="model">Search model containing filter criteria.</param>
        /// <returns>SearchResponseViewModel containing total count and data.</returns>
        public async Task<SearchResponseViewModel> Search(HttpClientRequestLogSearchModel model)
        {
            // Missing bounds default to the first and last day of the current month. DaysInMonth
            // keeps the end correct for 28-, 29-, 30- and 31-day months, so a leap-year February
            // ends on day 29.
            var now = DateTime.Now;
            model.DateLogFrom ??= new DateTime(now.Year, now.Month, 1);
            model.DateLogTo ??= new DateTime(now.Year, now.Month, DateTime.DaysInMonth(now.Year, now.Month));

            // Setting the times to 00:00:00.000 and 23:59:59.999 makes both end days inclusive, so
            // equal From and To dates cover that whole day.
            model.DateLogFrom = DateTimeHelper.ChangeTime(model.DateLogFrom, 0, 0, 0, 0);
            model.DateLogTo = DateTimeHelper.ChangeTime(model.DateLogTo, 23, 59, 59, 999);

            var filterBuilder = Builders<HttpClientRequestLog>.Filter;
            // Each supplied criterion adds one clause, while null or empty criteria add none. The
            // clauses are AND-combined, so a log must match every criterion given.
            var filters = new List<FilterDefinition<HttpClientRequestLog>>();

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

            if (!string.IsNullOrEmpty(model.JsonContent))
            {
                filters.Add(filterBuilder.Eq("jsonContent", model.JsonContent));
            }

            // The response body is read as a string and, when non-empty, must equal the stored
            // result field exactly.
            if (model.Response != null && model.Response.Content != null)
            {
                var result = await model.Response.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(result))
                {
                    filters.Add(filterBuilder.Eq("result", result));
                }
            }

            if (model.StatusCode.HasValue)
            {
                filters.Add(filterBuilder.Eq("statusCode", model.StatusCode));
            }

            if (model.DateLogFrom.HasValue)
            {
                // Both bounds pass through ToUniversalTime before they are compared with dateLog.
                filters.Add(filterBuilder.Gte("dateLog", model.DateLogFrom.Value.ToUniversalTime()));
            }

            if (model.DateLogTo.HasValue)
            {
                filters.Add(filterBuilder.Lte("dateLog", model.DateLogTo.Value.ToUniversalTime()));
            }

            var combinedFilter = filterBuilder.And(filters);

            var res = new SearchResponseViewModel();
            // The count runs the same filter without paging, so Total is the number of matches
            // across all pages.
            res.Total = await MongoDb.RequestLogs.Find(combinedFilter).CountDocumentsAsync();
            // Logs are sorted newest first, and Skip is (Page - 1) * RecordPerPage. Page 3 with 20
            // per page skips 40 logs and returns the 41st to 60th.
            res.Data = await MongoDb.RequestLogs.Find(combinedFilter).SortByDescending(f => f.DateLog).Skip((model.Page - 1) * model.RecordPerPage).Limit(model.RecordPerPage).ToListAsync();

            return res;
        }

        /// <summary>
        /// Retrieves options for searching HTTP client request logs.
        /// </summary>
        /// <returns>Object containing user, clinic, status code, and URL options.</returns>
        public async Task<object> SearchOptions()
        {
            // With the empty filter, each distinct query covers the whole collection, so the lists
            // offer every value present, not only values inside a date range.
            var filter = Builders<HttpClientRequestLog>.Filter.Empty;

            var userList = (await MongoDb.RequestLogs.DistinctAsync<string>("UserId", filter)).ToList();
            var clinicList = (await MongoDb.RequestLogs.DistinctAsync<int?>("ClinicId", filter)).ToList();

            // The raw distinct user and clinic ids go to the inherited LoadUsers and LoadClinics,
            // and their results become the returned lists.
            var users = await LoadUsers(userList);
            var clinics = await LoadClinics(clinicList);
            // Status codes and URLs are returned as raw distinct values beside the resolved users
            // and clinics.
            return new
            {
                UserList = users,
                ClinicList = clinics,
                StatusCodeList = (await MongoDb.RequestLogs.DistinctAsync<int>("StatusCode", filter)).ToList(),
                URLList = (await MongoDb.RequestLogs.DistinctAsync<string>("Url", filter)).ToList()
            };
        }
    }
}
