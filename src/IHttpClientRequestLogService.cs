using HealthyPlusCore.Models;
using HealthyPlusLog.Model;

namespace HealthyPlusLog
{
    /// <summary>
    /// Retrieves HTTP client request log data and selection options.
    /// </summary>
    public interface IHttpClientRequestLogService
    {
        /// <summary>
        /// Searches HTTP client request logs based on the provided search model.
        /// </summary>
        Task<SearchResponseViewModel> Search(HttpClientRequestLogSearchModel model);

        /// <summary>
        /// Retrieves options for searching HTTP client request logs.
        /// </summary>
        Task<object> SearchOptions();
    }
}
