namespace HealthyPlusLog
{
    /// <summary>
    /// User interface key validation and clinic extraction.
    /// </summary>
    public interface IUserInterfaceService
    {
        /// <summary>
        /// Extracts the clinic ID from the user interface key header.
        /// </summary>
        Task<int> Get();

        /// <summary>
        /// Checks the user interface key and verifies clinic association.
        /// </summary>
        Task<bool> Check(int clinicId);
    }
}
