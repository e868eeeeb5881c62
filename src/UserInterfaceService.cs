using HealthyPlusModel;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Text;

namespace HealthyPlusLog
{
    /// <summary>
    /// Service for user interface key validation and clinic extraction.
    /// </summary>
    public class UserInterfaceService : IUserInterfaceService
    {
        private readonly IHttpContextAccessor _accessor;
        private readonly HealthyPlusContext _db;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInterfaceService"/> class.
        /// </summary>
        /// <param name="accessor">HTTP context accessor.</param>
        /// <param name="db">HealthyPlus DbContext.</param>
        public UserInterfaceService(IHttpContextAccessor accessor, HealthyPlusContext db)
        {
            _accessor = accessor;
            _db = db;
        }

        /// <summary>
        /// Extracts the clinic ID from the user interface key header.
        /// </summary>
        /// <returns>Clinic ID associated with the user interface key.</returns>
        /// <exception cref="Exception">Thrown if the key is invalid or does not contain exactly one clinic.</exception>
        public async Task<int> Get()
        {
            // The header holds Base64 of colon-separated parts: version, code GUID, secret GUID.
            // Bad Base64, too few parts or a malformed GUID throw FormatException or
            // IndexOutOfRangeException, not the messages below.
            var key = GetUserInterfaceKey(_accessor.HttpContext);
            var decodedBytes = Convert.FromBase64String(key);
            var decodedKey = Encoding.UTF8.GetString(decodedBytes);
            var decodedKeyParts = decodedKey.Split(':');
            var version = decodedKeyParts[0];
            var code = Guid.Parse(decodedKeyParts[1]);
            var secret = Guid.Parse(decodedKeyParts[2]);

            // A key matches only when both code and secret match and it is not soft-deleted.
            var userInterfaceKey = await _db.UserInterfaceKeys
                .Include(s => s.UserInterfaceKeyClinic)
                .FirstOrDefaultAsync(s => s.Code == code && s.Secret == secret && s.IsDeleted == false);

            if (userInterfaceKey == null)
            {
                throw new Exception("User Interface Key is wrong");
            }

            // Zero clinics fails here just as several do, because exactly one clinic must be
            // returned.
            if (userInterfaceKey.UserInterfaceKeyClinic.Count != 1)
            {
                throw new Exception("User Interface Key Must Contain One Clinic");
            }

            return userInterfaceKey.UserInterfaceKeyClinic.First().ClinicId;
        }

        /// <summary>
        /// Checks the user interface key and verifies clinic association.
        /// </summary>
        /// <param name="clinicId">Clinic ID to validate.</param>
        /// <returns>True if validation passes.</returns>
        /// <exception cref="Exception">Thrown if validation fails.</exception>
        public async Task<bool> Check(int clinicId)
        {
            var key = GetUserInterfaceKey(_accessor.HttpContext);
            var decodedBytes = Convert.FromBase64String(key);
            var decodedKey = Encoding.UTF8.GetString(decodedBytes);
            var decodedKeyParts = decodedKey.Split(':');
            var version = decodedKeyParts[0];
            var code = Guid.Parse(decodedKeyParts[1]);
            var secret = Guid.Parse(decodedKeyParts[2]);
            // This method needs a fourth part, either "null" or a comma list such as "5,7", which
            // gives [5, 7].
            var headerClinicIds = decodedKeyParts[3] == "null" ? Array.Empty<int>() : ConvertStringToArray(decodedKeyParts[3]);

            var userInterfaceKey = await _db.UserInterfaceKeys
                .Include(s => s.UserInterfaceKeyClinic)
                .FirstOrDefaultAsync(s => s.Code == code && s.Secret == secret && s.IsDeleted == false) ?? throw new Exception("User Interface Key is wrong");

            // A key with no clinics accepts any clinicId, including 0 from a missing claim, and
            // skips the header list check.
            if (userInterfaceKey.UserInterfaceKeyClinic.Count == 0)
            {
                return true;
            }

            // The token's clinic must be linked to the key in the database and must then also
            // appear in the header list.
            if (userInterfaceKey.UserInterfaceKeyClinic.FirstOrDefault(s => s.ClinicId == clinicId) == null)
            {
                throw new Exception("ClinicId From Token not Equal ClinicId in User Interface Key");
            }

            // With a "null" header list this always throws once the key has any clinic.
            if (headerClinicIds.Any(s => s == clinicId) == false)
            {
                throw new Exception("ClinicId From UserInterfaceKey in Header not Equal ClinicId in Token");
            }

            return true;
        }

        /// <summary>
        /// Retrieves the user interface key from HTTP context headers.
        /// </summary>
        /// <param name="context">HttpContext.</param>
        /// <returns>The user interface key string.</returns>
        /// <exception cref="Exception">Thrown if key is missing or empty.</exception>
        private static string GetUserInterfaceKey(HttpContext context)
        {
            // When the header has several values, this cast joins them with commas, and Base64
            // decoding then fails.
            var result = (string)context.Request.Headers["UserInterfaceKey"];
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            throw new Exception("Error In Read User Interface Key From Header");
        }

        /// <summary>
        /// Converts a comma-delimited string into an integer array.
        /// </summary>
        /// <param name="input">Comma-separated string of integers.</param>
        /// <returns>Array of integers.</returns>
        /// <exception cref="ArgumentException">Thrown if input contains non-integer values.</exception>
        private static int[] ConvertStringToArray(string input)
        {
            // int.TryParse tolerates surrounding spaces, so "5, 7" works. An empty string or
            // "5,,7" gives an empty part and throws.
            string[] stringArray = input.Split(',');
            int[] intArray = new int[stringArray.Length];

            for (int i = 0; i < stringArray.Length; i++)
            {
                if (int.TryParse(stringArray[i], out int result))
                {
                    intArray[i] = result;
                }
                else
                {
                    throw new ArgumentException("Input contains non-integer values.");
                }
            }

            return intArray;
        }
    }
}
