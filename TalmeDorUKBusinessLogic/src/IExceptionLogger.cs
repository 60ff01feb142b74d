/*
 * Contract for logging exceptions with caller context and returning device information as text.
 */
using System;

namespace TalmeDor.UK.BusinessLogic
{ 
    public interface IExceptionLogger
    {
        void LogError(Exception ex, string description, string methodName, string userName, bool shouldTerminate);

        string GetDeviceInfo();
    }
}
