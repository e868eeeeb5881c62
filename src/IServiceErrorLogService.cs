using HealthyPlusCore.Models;
using HealthyPlusLog.Model;

namespace HealthyPlusLog
{
    /// <summary>
    /// Retrieves service error log data and selection options.
    /// </summary>
    public interface IServiceErrorLogService
    {
        /// <summary>
        /// Searches service error logs based on the provided search model.
        /// </summary>
        Task<SearchResponseViewModel> Search(ServiceErrorLogSearchModel model);

        /// <summary>
        /// Retrieves options for searching service error logs.
        /// </summary>
        Task<object> SearchOptions();
    }
}
