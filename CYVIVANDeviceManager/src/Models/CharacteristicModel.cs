/*
 * Result carrying one Plugin.BLE characteristic plus the shared status fields.
 */
using Plugin.BLE.Abstractions.Contracts;

namespace CYVIVAN.DeviceManager.Models
{
    public class CharacteristicModel : BaseDTO
    {
        public ICharacteristic Characteristic { get; set; }
    }
}
