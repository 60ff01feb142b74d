// Each device manager reads a stand-in device (stubs/Libraries: Plugin.BLE, CYVIVAN.Nfc) that answers
// with sample bytes, so the manager's own protocol and decoding run; one test per kind of device,
// then faults in reading and setting devices, and the error path of a device out of range.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CYVIVAN.DeviceManager;
using CYVIVAN.Nfc;
using Plugin.BLE;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace DeviceManager.Tests
{
    public class DeviceManagerTests
    {
        /// <summary>
        /// CrossBluetoothLE hands out a StandInAdapter here; the cast throws InvalidCastException
        /// for any other adapter. Because the field is static, every test shares this one adapter
        /// and its Devices list.
        /// </summary>
        static readonly StandInAdapter Adapter = (StandInAdapter)CrossBluetoothLE.Current.Adapter;
        /// <summary>
        /// Reading time that several tests expect. Its Kind is Unspecified, so new
        /// DateTimeOffset(SampleTime) applies the machine's local offset, and the expected
        /// blood-pressure sequence number therefore follows the time zone the tests run in.
        /// </summary>
        static readonly DateTime SampleTime = new DateTime(2024, 3, 15, 8, 30, 0);

        /// <summary>
        /// xUnit builds a new instance for each test, so the shared device list is cleared before
        /// every test. Without this, a device left by an earlier test would stay in range and break
        /// Adapter.Devices.Single() in the clock test.
        /// </summary>
        public DeviceManagerTests()
        {
            Adapter.Devices.Clear();
        }

        /// <summary>
        /// The spaces are only for reading. Convert.FromHexString needs an even count of hex
        /// digits, so "12 AB" gives { 0x12, 0xAB }; an odd count throws FormatException.
        /// </summary>
        static byte[] Hex(string hex) => Convert.FromHexString(hex.Replace(" ", ""));

        /// <summary>
        /// Adds a device with a fresh random id to the shared adapter and returns that id for a
        /// manager's DeviceUUID.
        /// </summary>
        static Guid InRange(string name, params StandInService[] services)
        {
            var device = new StandInDevice(name, Guid.NewGuid(), services);
            Adapter.Devices.Add(device);
            return device.Id;
        }

        /// <summary>
        /// Starting from stored sequence 0, the write of 0103 to RACP is answered by a measurement,
        /// then a context notification for the same record, then the final RACP response. The
        /// manager joins the context's meal moment to the measurement with the same record number,
        /// which yields one observation, and it reports that record number, 1, as the new sequence.
        /// </summary>
        [Fact]
        public async Task GlucometerMeasurementAndMealAreMergedByRecord()
        {
            var measurement = new StandInCharacteristic(BleConstants.BLE_CHAR_GLUCOSE_MEASUREMENT);
            var context = new StandInCharacteristic(BleConstants.BLE_CHAR_GLUCOSE_CONTEXT);
            var racp = new StandInCharacteristic(BleConstants.BLE_CHAR_GLUCOSE_RACP);
            // Record 1 of 2024-03-15 08:30, 0.001116 kg/L (6.2 mmol/L), taken before a meal.
            racp.OnWrite(Hex("0103"), (measurement, Hex("12 0100 E807030F081E00 5CA4 11")), (context, Hex("02 0100 01")), (racp, Hex("06000101")));
            using var meter = new BLEGlucometerManager { DeviceUUID = InRange("meter", new StandInService(BleConstants.BLE_SERVICE_GLUCOSE, measurement, context, racp)) };

            var result = await meter.GetObservationsFromDeviceAsync(0);

            Assert.Equal(DeviceErrorCodes.NoError, result.ErrorCode);
            var reading = Assert.Single(result.DeviceObservations);
            // Tuples compare element by element, so this one assertion checks all three fields.
            Assert.Equal((6.2, BloodGlucoseMoment.BeforeMeal, SampleTime), (reading.ObservationValue, reading.BloodGlucoseMoment, reading.ObservationLocalDateTime));
            Assert.Equal(1, result.SequenceNumber);
        }

        /// <summary>
        /// This glucose service has no context characteristic, so the Control moment can only come
        /// from the measurement itself.
        /// </summary>
        [Fact]
        public async Task GlucometerControlSolutionReadingIsMarkedControl()
        {
            var measurement = new StandInCharacteristic(BleConstants.BLE_CHAR_GLUCOSE_MEASUREMENT);
            var racp = new StandInCharacteristic(BleConstants.BLE_CHAR_GLUCOSE_RACP);
            // Type/location byte FA: type 10 (control solution) in the low nibble, location 15 (not available) in the high one.
            racp.OnWrite(Hex("0103"), (measurement, Hex("02 0100 E807030F081E00 5CA4 FA")), (racp, Hex("06000101")));
            using var meter = new BLEGlucometerManager { DeviceUUID = InRange("meter", new StandInService(BleConstants.BLE_SERVICE_GLUCOSE, measurement, racp)) };

            var result = await meter.GetObservationsFromDeviceAsync(0);

            Assert.Equal(BloodGlucoseMoment.Control, Assert.Single(result.DeviceObservations).BloodGlucoseMoment);
        }

        /// <summary>
        /// RACP answers with only its response and no records. The manager returns NoError and
        /// hands back the stored sequence 5 unchanged instead of resetting it to 0.
        /// </summary>
        [Fact]
        public async Task GlucometerWithNoNewRecordsKeepsTheStoredSequence()
        {
            var measurement = new StandInCharacteristic(BleConstants.BLE_CHAR_GLUCOSE_MEASUREMENT);
            var racp = new StandInCharacteristic(BleConstants.BLE_CHAR_GLUCOSE_RACP);
            racp.OnWrite(Hex("0103"), (racp, Hex("06000101")));
            using var meter = new BLEGlucometerManager { DeviceUUID = InRange("meter", new StandInService(BleConstants.BLE_SERVICE_GLUCOSE, measurement, racp)) };

            var result = await meter.GetObservationsFromDeviceAsync(5);

            Assert.Equal((DeviceErrorCodes.NoError, 5L), (result.ErrorCode, result.SequenceNumber));
        }

        /// <summary>A framed meter tag that answers the read of record 1 with the record bytes and the checksum byte 31.</summary>
        static void HoldFramedTag(string record, byte checksum)
        {
            // Must come before the DependencyService registration on the next line and before the
            // manager's lookup of INfcHelper.
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, NoPlatform>();
            var reader = new NfcHelper();
            // The MenariniGlucofixManager created afterwards gets this registered reader, which is
            // the one the tag is presented to.
            DependencyService.RegisterSingleton<INfcHelper>(reader);
            // The answer is 32 bytes long. The 00DD00 prefix and the record are copied from index
            // 0, which is 3 + 7 = 10 bytes for the 7-byte records used here. Bytes 10 to 30 stay
            // zero, and the last byte holds the checksum.
            var answer = new byte[32];
            Hex("00DD00" + record).CopyTo(answer, 0);
            answer[31] = checksum;
            // The tag returns this answer when the manager sends exactly the command bytes given
            // first.
            reader.PresentTag(new NfcTag(Hex("04112233445566")).Answer(Hex("02A22B100BAA10 0100 000000000000 11 1F"), answer));
        }

        /// <summary>
        /// The reading keeps the record's mg/dL value and unit; it is not converted to another
        /// unit.
        /// </summary>
        [Fact]
        public async Task NfcGlucometerRecordIsDecoded()
        {
            // Record 1 is 120 mg/dL of 2024-03-15 08:30 before a meal.
            HoldFramedTag("98320F79012014", 0x87);
            using var meter = new MenariniGlucofixManager();

            var result = await meter.GetObservationsFromDeviceAsync(1, 1, ObservationType.Glucose);

            Assert.Equal(DeviceErrorCodes.NoError, result.ErrorCode);
            var reading = Assert.Single(result.DeviceObservations);
            Assert.Equal((120.0, "mg/dL", BloodGlucoseMoment.BeforeMeal, SampleTime), (reading.ObservationValue, reading.ObservationUnit, reading.BloodGlucoseMoment, reading.ObservationLocalDateTime));
        }

        /// <summary>
        /// Both commands are written to the write characteristic, which cannot notify. Each answer
        /// arrives on the read characteristic, framed by the start and end bytes: BT09 gets the
        /// header and BT00 gets the reading. The sequence number is that reading's time in Unix
        /// seconds.
        /// </summary>
        [Fact]
        public async Task BloodPressureReadingIsDecoded()
        {
            var read = new StandInCharacteristic(BleConstants.BLE_CHAR_SFBP_READ);
            var write = new StandInCharacteristic(BleConstants.BLE_CHAR_SFBP_WRITE, canUpdate: false);
            byte[] start = Hex(SFBPCommands.BYTE_READING_START), end = Hex(SFBPCommands.BYTE_READING_END);
            // Header with base year 20 (0x14); reading 2024-03-15 8:30 AM, 125/82 mmHg, pulse 72.
            write.OnWrite(Encoding.UTF8.GetBytes(SFBPCommands.BYTE_COMMAND_BT09), (read, start), (read, Hex("0114000000000002")), (read, end))
                 .OnWrite(Encoding.UTF8.GetBytes(SFBPCommands.BYTE_COMMAND_BT00), (read, start), (read, Hex("430F081E10258248")), (read, end));
            using var monitor = new BloodPressureDeviceManager { DeviceUUID = InRange("SFBPBLE", new StandInService(BleConstants.BLE_SERVICE_SFBP_A6BT, read, write)) };

            var result = await monitor.GetObservationsFromDeviceAsync(0);

            Assert.Equal(DeviceErrorCodes.NoError, result.ErrorCode);
            var reading = Assert.Single(result.DeviceObservations);
            Assert.Equal((125.0, 82.0, 72.0, SampleTime), (reading.ObservationValue, reading.ObservationValue1, reading.ObservationValue2, reading.ObservationLocalDateTime));
            Assert.Equal(new DateTimeOffset(SampleTime).ToUnixTimeSeconds(), result.SequenceNumber);
        }

        /// <summary>
        /// The whole frame arrives in one notification: 4 header bytes plus a 37-byte (0x25)
        /// payload, 41 bytes in all, with the 28 summary bytes written as 56 zero hex digits. The
        /// assertion compares ObservationDateTime.DateTime, so only the clock time is checked, not
        /// the offset.
        /// </summary>
        [Fact]
        public async Task MicrolifeFrameInOnePacketIsDecoded()
        {
            var read = new StandInCharacteristic(BleConstants.BLE_CHAR_A6BT_READ);
            var write = new StandInCharacteristic(BleConstants.BLE_CHAR_A6BT_WRITE, canUpdate: false);
            // One 41-byte packet: header with payload length 37, command 0, 28 bytes of summary, then 2024-03-15 08:30, 125/82 mmHg, pulse 72.
            write.OnWrite(Hex("4DFF0008"), (read, Hex("4D FF 0025 00" + new string('0', 56) + "7D5248CF081E18 00")));
            using var monitor = new MicrolifeA6BTManager { DeviceUUID = InRange("A6 BT", new StandInService(BleConstants.BLE_SERVICE_SFBP_A6BT, read, write)), ReadTimeout = 2000 };

            var result = await monitor.GetObservationsFromDeviceAsync(0);

            Assert.Equal(DeviceErrorCodes.NoError, result.ErrorCode);
            var reading = Assert.Single(result.DeviceObservations);
            Assert.Equal((125.0, 82.0, 72.0, SampleTime), (reading.ObservationValue, reading.ObservationValue1, reading.ObservationValue2, reading.ObservationDateTime.DateTime));
        }

        /// <summary>
        /// OnWriteThenDisconnect sends the weight notification and then drops the link, and the
        /// read only finishes once the scale disconnects. The sequence number equals the UTC
        /// ObservationDateTime in Unix seconds.
        /// </summary>
        [Fact]
        public async Task ScaleWeightIsReadUntilTheScaleDisconnects()
        {
            var weight = new StandInCharacteristic(BleConstants.BLE_CHAR_MEDISANA_WEIGHT_READ);
            var command = new StandInCharacteristic(BleConstants.BLE_CHAR_MEDISANA_WEIGHT_WRITE, canUpdate: false);
            // 72.50 kg at 2024-03-15 08:30 UTC, in seconds since 2010.
            command.OnWriteThenDisconnect(new[] { MedisanaCommands.COMMAND_SYNC }, (weight, Hex("00 521C 0000 08CCB61A")));
            using var scale = new MedisanaDeviceManager { DeviceUUID = InRange("01319 scale", new StandInService(BleConstants.BLE_MEDISANA_SERVICE, weight, command)) };

            var result = await scale.GetObservationsFromDeviceAsync(0);

            Assert.Equal(DeviceErrorCodes.NoError, result.ErrorCode);
            var reading = Assert.Single(result.DeviceObservations);
            Assert.Equal((72.5, ObservationType.Weight, new DateTimeOffset(2024, 3, 15, 8, 30, 0, TimeSpan.Zero)), (reading.ObservationValue, reading.ObservationType, reading.ObservationDateTime));
            Assert.Equal(reading.ObservationDateTime.ToUnixTimeSeconds(), result.SequenceNumber);
        }

        /// <summary>
        /// MiBandManager.Instance is one shared object, so the DeviceUUID set here stays on it.
        /// Pairing takes two exchanges on the auth characteristic of BLE_SERVICE_MIBAND_2, and the
        /// fetch then runs on BLE_SERVICE_MIBAND's fetch and data characteristics. The heart rate
        /// 72 lands in ObservationValue2.
        /// </summary>
        [Fact]
        public async Task BandHeartRateIsReadAfterPairing()
        {
            var auth = new StandInCharacteristic(BleConstants.BLE_CHAR_MIBAND_AUTH);
            auth.OnWrite(MiBandCommands.BYTE_AUTH_KEY_REQ_COMMAND, (auth, Hex("100201 00112233445566778899AABBCCDDEEFF")))
                .OnWrite(MiBandCommands.BYTE_SEND_ENCRYPTED_KEY_COMMAND, (auth, Hex("100301")));
            var fetch = new StandInCharacteristic(BleConstants.BLE_CHAR_4_ACTIVITY_FETCH);
            var data = new StandInCharacteristic(BleConstants.BLE_CHAR_ACTIVITY_DATA);
            // Heart rate 72 at 2024-03-15 08:30 UTC in packet 0, then the end of the heart-rate fetch.
            fetch.OnWrite(new byte[] { 1, 2 }, (fetch, Hex("100101 00000000 E807030F00000000")))
                 .OnWrite(new[] { MiBandCommands.BYTE_FETCH_DATA_COMMAND }, (data, Hex("00 0807F465 00 48")), (fetch, MiBandCommands.BYTE_RESPONSE_HR_FINISH_SUCCESS));
            var band = MiBandManager.Instance;
            band.DeviceUUID = InRange("MI Band 3", new StandInService(BleConstants.BLE_SERVICE_MIBAND_2, auth), new StandInService(BleConstants.BLE_SERVICE_MIBAND, fetch, data));

            var result = await band.GetObservationsFromDeviceAsync(0, new DateTimeOffset(2024, 3, 15, 0, 0, 0, TimeSpan.Zero), ObservationType.HeartRate);

            Assert.Equal(DeviceErrorCodes.NoError, result.ErrorCode);
            var reading = Assert.Single(result.DeviceObservations);
            Assert.Equal((72.0, new DateTimeOffset(2024, 3, 15, 8, 30, 0, TimeSpan.Zero)), (reading.ObservationValue2, reading.ObservationDateTime));
        }

        /// <summary>
        /// The first half sets the clock through BleDevice, taken straight from the adapter, and
        /// compares clock.Value with the exact bytes written. The second half reuses HoldFramedTag
        /// with a record that cannot be read, and the 20-second Timeout bounds the manager's
        /// retries.
        /// </summary>
        [Fact(Timeout = 20000)]
        public async Task SundayIsWrittenAsSevenAndAnUnreadableNfcRecordEndsTheRead()
        {
            // Setting the clock to Sunday 2024-03-17 08:30 UTC writes day of week 7, a zero byte and offset 0.
            var clock = new StandInCharacteristic(BleConstants.BLE_CHAR_CURRENT_TIME);
            InRange("Contour plus one", new StandInService(BleConstants.BLE_SERVICE_CURRENT_TIME, clock));
            using var contour = new ContourPlusOneManager { BleDevice = Adapter.Devices.Single() };
            Assert.Equal(DeviceErrorCodes.NoError, (await contour.SetDeviceDateTimeAsync(new DateTimeOffset(2024, 3, 17, 8, 30, 0, TimeSpan.Zero))).ErrorCode);
            Assert.Equal(Hex("E807 03 11 08 1E 00 07 00 0000"), clock.Value);

            // Record 1 joins its value parts with a comma (2C), neither space nor dot: after 8 failed tries the read ends unfinished.
            HoldFramedTag("98320F79012C14", 0x93);
            using var meter = new MenariniGlucofixManager();

            var result = await meter.GetObservationsFromDeviceAsync(1, 1, ObservationType.Glucose);

            Assert.Equal(DeviceErrorCodes.PartialRead, result.ErrorCode);
            Assert.Empty(result.DeviceObservations);
        }

        [Fact]
        public async Task DeviceOutOfRangeIsNotFound()
        {
            // The random id is never added to the adapter, so the scan finds nothing. ScanTimeout
            // 200 keeps the wait before DeviceNotFound short.
            using var meter = new BLEGlucometerManager { DeviceUUID = Guid.NewGuid(), ScanTimeout = 200 };

            var result = await meter.GetObservationsFromDeviceAsync(0);

            Assert.Equal(DeviceErrorCodes.DeviceNotFound, result.ErrorCode);
        }

        /// <summary>Xamarin.Forms' DependencyService needs a platform only to list the assemblies.</summary>
        public class NoPlatform : DispatchProxy
        {
            /// <summary>
            /// Every call other than GetAssemblies returns null.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name == nameof(IPlatformServices.GetAssemblies) ? AppDomain.CurrentDomain.GetAssemblies() : null;
        }
    }
}
