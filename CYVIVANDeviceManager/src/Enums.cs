/*
 * Enumerations shared by the device manager: supported device kinds, glucose reading timing, alert
 * categories, error codes reported through BaseDTO.ErrorCode, and clock formats.
 */
namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// Enum for supported wellness devices
    /// </summary>
    public enum ExternalDeviceName
    {
        /// <summary>
        /// Default is 0, the value an uninitialized field of this type holds.
        /// </summary>
        Default,
        CareSens,
        MI,
        Diatesse,
        SFBPBLE,
        MIBFS,
        meter,
        MIBCS,
        A6_BT,
        Medisana,
        BeurerBM57,
        BeurerGL50Evo,
        Contour,
        Merarini
    }

    /// <summary>
    /// Explicit numbers with gaps after 6 and between 10 and 20; casting any other integer gives an
    /// unnamed value.
    /// </summary>
    public enum BloodGlucoseMoment
    {
        BeforeMeal = 1,
        AfterMeal = 2,
        Fasting = 3,
        Other = 4,
        Bedtime = 5,
        Ketone = 6,
        Control = 10,
        Observation = 20
    }

    public enum AlertCategory
    {
        Simple = 0,
        Email = 1,
        News = 2,
        IncomingCall = 3,
        MissedCall = 4,
        SMS = 5,
        VoiceMail = 6,
        Schedule = 7,
        HighPriorityAlert = 8,
        InstantMessage = 9,
        /// <summary>
        /// Any shares the value 9 with InstantMessage, so the two compare equal and a switch cannot
        /// list both.
        /// </summary>
        Any = InstantMessage,
        Custom = -1
    }

    public enum DeviceErrorCodes
    {
        /// <summary>
        /// NoError is 0, yet BaseDTO starts ErrorCode at PartialRead.
        /// </summary>
        NoError,
        NotImplemented,
        PartialRead,
        MobileBluetoothOff,
        DeviceNotFound,
        PairingFailed,
        DeviceLostPairing,
        DeviceDisconnected,
        OperationFailed,
        TimedOut
    }

    /// <summary>
    /// Clock formats of the blood pressure monitor; each has its own reading command (BT:0, BT:1, BT:2).
    /// </summary>
    public enum TimeFormate
    {
        TIME_FORMATE_24_HRS,
        TIME_FORMATE_12_HRS,
        TIME_FORMATE_LOCAL_TIME
    }
}
