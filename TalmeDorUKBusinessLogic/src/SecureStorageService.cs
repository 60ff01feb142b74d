using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// SecureStorageService for secure storage
    /// </summary>
    public class SecureStorageService
    {
        /// <summary> 
        /// Name of the file 
        /// </summary> 
        private const string _FILE_NAME = "SecureStorageService";

        /// <summary>
        /// Stores asynchronous.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        /// <returns>Task&lt;SecureStoreStatus&gt;.</returns>
        public async Task<SecureStoreStatus> Store(string key, string value, bool overwrite = true)
        {
            // Returned when a storage failure prevents either branch from setting a status.
            SecureStoreStatus status = SecureStoreStatus.Failed;
            try
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    status = SecureStoreStatus.EmptyKey;
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    status = SecureStoreStatus.EmptyValue;
                }
                else
                {
                    // A stored blank value counts as absent, so it is overwritten even when
                    // overwrite is false.
                    var isExist = (!string.IsNullOrWhiteSpace(await SecureStorage.GetAsync(key)));
                    if (isExist && !overwrite)
                    {
                        status = SecureStoreStatus.Duplicate;
                    }
                    else
                    {
                        await SecureStorage.SetAsync(key, value);
                        status = SecureStoreStatus.Success;
                    }
                }
            }
            catch (Exception exSecure)
            {
                new BaseService().LogErrors(_FILE_NAME + ".Store(" + key + ")()", exSecure);
                // Reports the storage failure to the caller instead of retrying.
                status = SecureStoreStatus.Failed;
            }
            return status;
        }

        /// <summary>
        /// Retrieves the asynchronous.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        public async Task<string> Retrieve(string key)
        {
            // Blank keys skip storage and return an empty string.
            var value = string.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(key))
                {
                    value = await SecureStorage.GetAsync(key);
                    // Normalises null and whitespace to an empty string so callers only test for
                    // empty.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        value = string.Empty;
                    }
                }
            }
            catch (Exception exSecure)
            {
                new BaseService().LogErrors(_FILE_NAME + ".Retrieve(" + key + ")()", exSecure);
                await Task.Delay(50);
                // Treats an unreadable value as absent and returns an empty string.
                return string.Empty;
            }
            return value;
        }

        /// <summary>
        /// Deletes the asynchronous.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <returns>Task&lt;SecureStoreStatus&gt;.</returns>
        public async Task<SecureStoreStatus> Delete(params string[] keys)
        {
            // Each key is handled on its own, so one failing key does not stop the rest.
            foreach (var key in keys)
            {
                try
                {
                    // Blank keys and keys holding only blank values are left alone.
                    if (!string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(await SecureStorage.GetAsync(key)))
                    {
                        SecureStorage.Remove(key);
                    }
                }
                catch (Exception exSecure)
                {
                    new BaseService().LogErrors(_FILE_NAME + ".Delete(" + key + ")()", exSecure);
                }
            }
            // Always reports success, even when some removals threw and were only logged.
            return SecureStoreStatus.Success;
        }
    }
}
