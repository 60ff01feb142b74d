/*
 * Reads and sets a glucose meter's clock through the standard Current Time characteristic (0x2A2B)
 * of the Current Time service (0x1805). Each method looks up the characteristic, starts one read
 * or write tied to a CancellationTokenSource that cancels after ReadTimeout, waits on it through
 * HandleAwaitableTask, and then treats a cancelled token as a timeout. The two methods share no
 * state; each returns a BaseDTO whose ErrorCode starts as OperationFailed, becomes NoError only on
 * success, and becomes TimedOut when a TimeoutException is caught.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CYVIVAN.DeviceManager.Models;
using Plugin.BLE;
using CYVIVAN.DeviceManager.Utilities;

namespace CYVIVAN.DeviceManager
{
    public class ContourPlusOneManager : BLEGlucometerManager
    {
        /// <summary>
        /// Reads the Device Date time
        /// </summary>
        public override async Task<BaseDTO> GetDeviceDateTimeAsync(CancellationToken cancellationToken = default)
        {
            Debug.WriteLine("============================GetDeviceDateTimeAsync called============================");

            // Starting at OperationFailed means the general catch needs no assignment: any
            // exception other than a timeout returns this code with no description.
            var result = new BaseDTO
            {
                ErrorCode = DeviceErrorCodes.OperationFailed
            };

            try
            {
                var currentTimeChar = await GetCharacteristicFromServiceAsync(BleConstants.BLE_SERVICE_CURRENT_TIME, BleConstants.BLE_CHAR_CURRENT_TIME);
                var timeoutToken = new CancellationTokenSource(ReadTimeout);

                Debug.WriteLine("============================GetDeviceDateTimeAsync ReadAsync started============================");
                var currentTimeCharTask = currentTimeChar.ReadAsync(cancellationToken: timeoutToken.Token);
                // The bool HandleAwaitableTask returns is ignored here; success is decided by the
                // token check below and by reading the task's Result.
                await HandleAwaitableTask(currentTimeCharTask, ReadTimeout, timeoutToken, false, false);
                Debug.WriteLine("============================GetDeviceDateTimeAsync ReadAsync complete============================");

                if (timeoutToken.IsCancellationRequested)
                {
                    throw new TimeoutException("GetDeviceDateTimeAsync timed out");
                }

                // If the read faulted, Result throws an AggregateException, which the general
                // catch turns into OperationFailed rather than TimedOut.
                result.DeviceDateTimeOffset = Conversions.TimeByteToDateTimeOffset(currentTimeCharTask.Result, true);
                result.ErrorCode = DeviceErrorCodes.NoError;

            }
            catch (TimeoutException ex)
            {
                result.ErrorCode = DeviceErrorCodes.TimedOut;
                // Callers get the stack trace, not the message, in ErrorDescription.
                result.ErrorDescription = ex.StackTrace;
                Debug.WriteLine("============================GetDeviceDateTimeAsync: " + ex.Message + "============================");
            }
            catch (Exception ex)
            {
                LogHelper.Log(nameof(GetDeviceDateTimeAsync), "Failed : " + ex.Message);
            }
            Debug.WriteLine("============================GetDeviceDateTimeAsync finished============================");

            return result;
        }

        /// <summary>
        /// Sets the device date time by writing to the current time characteristic
        /// </summary>
        public override async Task<BaseDTO> SetDeviceDateTimeAsync(DateTimeOffset dateTime)
        {
            Debug.WriteLine($"============================SetDeviceDateTimeAsync called : {dateTime}============================");

            var result = new BaseDTO
            {
                ErrorCode = DeviceErrorCodes.OperationFailed
            };

            try
            {
                var currentTimeChar = await GetCharacteristicFromServiceAsync(BleConstants.BLE_SERVICE_CURRENT_TIME, BleConstants.BLE_CHAR_CURRENT_TIME);
                var timeoutToken = new CancellationTokenSource(ReadTimeout);

                // The timeout check sits inside this branch, so a false return gives
                // OperationFailed even when the token has been cancelled.
                if (await HandleAwaitableTask(currentTimeChar.WriteAsync(Conversions.DateTimeOffsetToTimeBytes(dateTime, false), timeoutToken.Token), ReadTimeout, timeoutToken, false, true))
                {
                    // A true result from HandleAwaitableTask still counts as a timeout when the
                    // token was cancelled first.
                    if (timeoutToken.IsCancellationRequested)
                    {
                        throw new TimeoutException("SetDeviceDateTimeAsync timed out");
                    }

                    result.ErrorCode = DeviceErrorCodes.NoError;
                }
                else
                {
                    Debug.WriteLine($"============================SetDeviceDateTimeAsync : WriteAsync : Failed============================");
                    result.ErrorCode = DeviceErrorCodes.OperationFailed;
                }
            }
            catch (TimeoutException ex)
            {
                result.ErrorCode = DeviceErrorCodes.TimedOut;
                result.ErrorDescription = ex.StackTrace;
                Debug.WriteLine("============================" + ex.Message + "============================");
            }
            catch (Exception ex)
            {
                LogHelper.Log(nameof(SetDeviceDateTimeAsync), "Failed : " + ex.Message);
            }
            Debug.WriteLine("============================SetDeviceDateTimeAsync finished============================");

            return result;
        }

    }
}
