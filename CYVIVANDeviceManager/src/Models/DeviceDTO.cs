/*
 * Result carrying Plugin.BLE devices; the list starts empty, not null.
 */
using Plugin.BLE.Abstractions.Contracts;
using System.Collections.Generic;

namespace CYVIVAN.DeviceManager.Models
{
    public class DeviceDTO : BaseDTO
    {
        public List<IDevice> Devices = new List<IDevice>();
    }
}
