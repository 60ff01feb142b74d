using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// Body of the request that registers the device for push notifications.
    /// </summary>
    public class DeviceRegisterRequestModel
    {
        /// <summary>
        /// Push handle (token) of the device.
        /// </summary>
        public string DeviceHandle { get; set; }

        /// <summary>
        /// Push notification service of the device.
        /// </summary>
        public PushNotificationServerType PNS { get; set; }

        /// <summary>
        /// Id of the notification hub.
        /// </summary>
        public int HubID { get; set; }

        /// <summary>
        /// Comma separated tags of the registration.
        /// </summary>
        public string Tags { get; set; }

        /// <summary>
        /// Name of the user.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Unique id of the device.
        /// </summary>
        public string DeviceUniqueId { get; set; }

        /// <summary>
        /// Model of the device.
        /// </summary>
        public string DeviceModel { get; set; }

        /// <summary>
        /// Operating system of the device.
        /// </summary>
        public string DeviceOS { get; set; }

        /// <summary>
        /// Maker of the device.
        /// </summary>
        public string DeviceDetails { get; set; }
    }
}
