/*
 * Observation read result with readings and a sequence number; the readings list starts null.
 */
using System.Collections.Generic;

namespace CYVIVAN.DeviceManager.Models
{
    public class DeviceObservationDTO : BaseDTO
    {
        public List<DeviceObservationModel> DeviceObservations { get; set; }

        public long SequenceNumber { get; set; }
    }
}
