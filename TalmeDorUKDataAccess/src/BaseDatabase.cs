using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using System;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// BaseDatabase
    /// </summary>
    public class BaseDatabase : IDisposable
    {
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Verify medical record data
        /// </summary>
        /// <param name="configData"></param>
        public void VerifyConfig(BaseDTO configData, DataSyncFor configType)
        {
            int expectedSize = 0;
            // Config types other than these two keep an expected size of zero.
            switch (configType)
            {                
                case DataSyncFor.Setting:
                    expectedSize = 459;
                    break;
                case DataSyncFor.LocalizationResource:
                    expectedSize = 863;
                    break;
            }
            // LocalizationResource accepts any positive multiple of its size, for example 1726 but not 864.
            // Other types must match the size exactly. When the expected size is zero, the modulo
            // throws DivideByZeroException.
            if ((configType != DataSyncFor.LocalizationResource && configData.RecordCount != expectedSize) || (configData.RecordCount < 1 || configData.RecordCount % expectedSize != 0))
            {
                configData.ErrorCode = ErrorCodes.MismatchError;
            }
        }
    }
}
