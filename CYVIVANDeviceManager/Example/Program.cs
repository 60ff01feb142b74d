// Example of the device library: a blood pressure monitor and a glucose meter are stand-in devices
// (stubs/Libraries/Plugin.BLE) that answer with the bytes given on the command line; the managers
// find them by name, run their protocols on them and the decoded readings are printed.
// Usage: dotnet run --project CYVIVANDeviceManager/Example [BP-READING-HEX] [GLUCOSE-MEASUREMENT-HEX]
using System;
using System.Linq;
using System.Text;
using CYVIVAN.DeviceManager;
using Plugin.BLE;

var bpReading = Convert.FromHexString(args.Length > 0 ? args[0] : "430F081E10258248");
var glucoseMeasurement = Convert.FromHexString(args.Length > 1 ? args[1] : "120100E807030F081E005CA411");
var adapter = (StandInAdapter)CrossBluetoothLE.Current.Adapter;

// The monitor answers BT:9 with its header, then BT:0 with the stored reading, each between markers.
var bpRead = new StandInCharacteristic(BleConstants.BLE_CHAR_SFBP_READ);
var bpWrite = new StandInCharacteristic(BleConstants.BLE_CHAR_SFBP_WRITE, canUpdate: false);
byte[] start = Convert.FromHexString(SFBPCommands.BYTE_READING_START), end = Convert.FromHexString(SFBPCommands.BYTE_READING_END);
bpWrite.OnWrite(Encoding.UTF8.GetBytes(SFBPCommands.BYTE_COMMAND_BT09), (bpRead, start), (bpRead, Convert.FromHexString("0114000000000002")), (bpRead, end))
       .OnWrite(Encoding.UTF8.GetBytes(SFBPCommands.BYTE_COMMAND_BT00), (bpRead, start), (bpRead, bpReading), (bpRead, end));
adapter.Devices.Add(new StandInDevice("SFBPBLE", Guid.NewGuid(), new StandInService(BleConstants.BLE_SERVICE_SFBP_A6BT, bpRead, bpWrite)));

// The meter answers the stored-records request with the measurement, then the request's success.
var measurement = new StandInCharacteristic(BleConstants.BLE_CHAR_GLUCOSE_MEASUREMENT);
var racp = new StandInCharacteristic(BleConstants.BLE_CHAR_GLUCOSE_RACP);
racp.OnWrite(GlucoseDeviceCommands.BYTE_COMMAND_GET_STORED_RECORDS.Take(2).ToArray(), (measurement, glucoseMeasurement), (racp, new byte[] { 0x06, 0x00, 0x01, 0x01 }));
adapter.Devices.Add(new StandInDevice("Contour plus one", Guid.NewGuid(), new StandInService(BleConstants.BLE_SERVICE_GLUCOSE, measurement, racp)));

using (var bp = new BloodPressureDeviceManager())
{
    bp.BleDevice = (await bp.ScanDevicesAsync(ExternalDeviceName.SFBPBLE, 300, true)).Devices.First();
    var result = await bp.GetObservationsFromDeviceAsync(0);
    Console.WriteLine($"Blood pressure monitor '{bp.BleDevice?.Name}': {result.ErrorCode}");
    foreach (var reading in result.DeviceObservations ?? new())
    {
        Console.WriteLine($"  {reading.ObservationLocalDateTime:yyyy-MM-dd HH:mm}  {reading.ObservationValue}/{reading.ObservationValue1} mmHg, pulse {reading.ObservationValue2}/min");
    }
}

using (var meter = new ContourPlusOneManager())
{
    meter.BleDevice = (await meter.ScanDevicesAsync(ExternalDeviceName.Contour, 300)).Devices.First();
    var result = await meter.GetObservationsFromDeviceAsync(0);
    Console.WriteLine($"Glucose meter '{meter.BleDevice?.Name}': {result.ErrorCode}, last sequence {result.SequenceNumber}");
    foreach (var reading in result.DeviceObservations ?? new())
    {
        Console.WriteLine($"  {reading.ObservationLocalDateTime:yyyy-MM-dd HH:mm}  {reading.ObservationValue} mmol/L ({reading.BloodGlucoseMoment})");
    }
}
