using System;

namespace CYVIVAN.DeviceManager
{
    /// <summary>
    /// Device Observation Model
    /// </summary>
    public class DeviceObservationModel
    {
        /// <summary>
        /// ForeignObservationTransaction table Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// The observation date time from the device.
        /// </summary>
        public DateTimeOffset ObservationDateTime { get; set; }

        /// <summary>
        /// Gets the observation time.
        /// </summary>
        /// <value>The observation time.</value>
        public DateTime ObservationTime
        {
            get
            {
                // This combines today's date with the time of day of the observation in local
                // time; it never uses the observation's own date.
                DateTime dt = DateTime.Now.Date;
                return dt + ObservationLocalDateTime.TimeOfDay;
            }
        }

        /// <summary>
        /// Gets the observation date time in utc format.
        /// </summary>
        /// <value>The observation date time in utc.</value>
        public DateTime ObservationUtcDateTime
        {
            get
            {
                return ObservationDateTime.UtcDateTime;
            }
        }

        /// <summary>
        /// Gets the observation date time in local format.
        /// </summary>
        /// <value>The observation date time in local.</value>
        public DateTime ObservationLocalDateTime
        {
            get
            {
                return ObservationDateTime.LocalDateTime;
            }
        }

        /// <summary>
        /// The bluetooth device observation source e.g. PhotoMedex, Nonin...
        /// </summary>
        public string ObservationSource { get; set; }

        /// <summary>
        /// The blood glucose moment (e.g. BeforeMeal, AfterMeal).
        /// </summary>
        public BloodGlucoseMoment BloodGlucoseMoment { get; set; }

        /// <summary>
        /// The unit of measurement returned (mg/dL, mmol/L, etc.).
        /// </summary>
        public string ObservationUnit { get; set; }

        /// <summary>
        /// The value returned from the device as an interger number. Depending on the observation
        /// type, it needs to be formatted before displayed to the end User (i.e. glucose/100 for an
        /// actual value)
        /// </summary>
        public double ObservationValue { get; set; }

        /// <summary>
        /// The value returned from the device as an interger number. Depending on the observation
        /// type, it needs to be formatted before displayed to the end User (i.e. glucose/100 for an
        /// actual value)
        /// </summary>
        public double ObservationValue1 { get; set; }

        /// <summary>
        /// The value returned from the device as an interger number. Depending on the observation
        /// type, it needs to be formatted before displayed to the end User (i.e. glucose/100 for an
        /// actual value)
        /// </summary>
        public double ObservationValue2 { get; set; }

        /// <summary>
        /// The sequence number returned from the device. Depending on the device, this number may
        /// represent the number of records stored on the device or could be incremental.
        /// </summary>
        public long SequenceNumber { get; set; }

        /// <summary>
        /// The bluetooth device source of the observation information (i.e. EF: A2167D18)
        /// </summary>
        public string BluetoothSourceAddress { get; set; }

        /// <summary>
        /// Gets or sets the created on date time offset.
        /// </summary>
        /// <value>The created on.</value>
        public DateTimeOffset CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the last modified on date time offset.
        /// </summary>
        /// <value>The last modified on.</value>
        public DateTimeOffset LastModifiedOn { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type { get; set; }

        /// <summary>
        /// Device observation type
        /// </summary>
        public ObservationType ObservationType { get; set; }
    }
}
