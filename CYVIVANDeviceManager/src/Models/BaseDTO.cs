/*
 * Status fields returned by device calls; ErrorCode starts as PartialRead, not NoError, so a
 * successful call has to set it.
 */
using System;

namespace CYVIVAN.DeviceManager.Models
{
    public class BaseDTO
    {
        public DeviceErrorCodes ErrorCode { get; set; } = DeviceErrorCodes.PartialRead;

        public string ErrorDescription { get; set; } = "0";

        public int LastReadIndex { get; set; }

        public DateTime LatestSequenceDateTime { get; set; }

        public int BatteryPercentage { get; set; }

        public DateTimeOffset DeviceDateTimeOffset { get; set; }
    }
}
