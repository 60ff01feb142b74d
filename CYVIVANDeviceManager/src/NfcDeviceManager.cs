/*
 * Puts the platform NFC helper, resolved through Xamarin.Forms DependencyService, behind
 * IBaseDeviceManager. Connection state, NFC support and on/off status, connect and disconnect all
 * pass straight to the helper, and the helper's NFCTagDetected event is re-raised by this manager.
 * The constructor subscribes to that event and Dispose unsubscribes, so each instance should be
 * disposed to drop the helper's reference to it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using CYVIVAN.DeviceManager.Models;
using CYVIVAN.Nfc;
using Xamarin.Forms;

namespace CYVIVAN.DeviceManager
{
    public class NfcDeviceManager : IBaseDeviceManager, IDisposable
    {
        /// <summary>
        /// Get/set device id.
        /// </summary>
        public Guid DeviceUUID { get; set; }

        /// <summary>
        /// Returns a value indicating whether the device is connected.
        /// </summary>
        public bool IsDeviceConnected { get { return _nfcHelper.IsConnected; } }


        /// <summary>
        /// Occurs when [NFC tag detected].
        /// </summary>
        public event EventHandler NFCTagDetected;

        /// <summary>
        /// Initialised before the constructor body runs, which the subscription there depends on.
        /// DependencyService.Get returns null when no INfcHelper is registered, and the constructor
        /// then throws.
        /// </summary>
        protected CYVIVAN.Nfc.INfcHelper _nfcHelper = DependencyService.Get<INfcHelper>();

        public NfcDeviceManager()
        {
            _nfcHelper.NFCTagDetected += NfcHelper_NFCTagDetected;
        }

        public bool IsNfcSupported
        {
            get { return _nfcHelper.IsNfcSupported; }
        }
        public bool IsNfcOn
        {
            get { return _nfcHelper.IsNfcOn; }
        }
        public void AttachHelperToActivity(bool shouldAttach)
        {
            _nfcHelper.AttachHelperToActivity(shouldAttach);
        }
        public void TurnOnNfc()
        {
            _nfcHelper.TurnOnNfc();
        }

        public Task ConnectToDeviceAsync(CancellationToken cancellationToken)
        {
            return _nfcHelper.ConnectAsync();
        }

        /// <summary>
        /// CloseConnection runs on a thread-pool thread, and the returned task completes when it
        /// returns.
        /// </summary>
        public Task DisconnectFromDeviceAsync()
        {
            return Task.Run(() =>
            {
                _nfcHelper.CloseConnection();
            });
        }

        // Left to the manager of each meter, as in BleDeviceManager.
        public virtual Task<BaseDTO> GetSerialNumberAsync()
        {
            throw new NotImplementedException();
        }

        public virtual Task<BaseDTO> GetDeviceDateTimeAsync(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public virtual Task<BaseDTO> SetDeviceDateTimeAsync(DateTimeOffset dateTime)
        {
            throw new NotImplementedException();
        }

        public virtual Task<BaseDTO> SyncDeviceDateTimeAsync()
        {
            throw new NotImplementedException();
        }

        public virtual Task<DeviceObservationDTO> GetObservationsFromDeviceAsync(long lastReadingSequenceNo, int noOfRecords = -1, ObservationType observationType = ObservationType.All)
        {
            throw new NotImplementedException();
        }

        public virtual Task<DeviceObservationDTO> GetObservationsFromDeviceAsync(long lastReadingSequenceNo, DateTimeOffset lastReadingDataTime, ObservationType observationType = ObservationType.All)
        {
            throw new NotImplementedException();
        }

        public virtual Task<BaseDTO> UpdateDeviceFirmware()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Passes the helper's sender through, not this manager.
        /// </summary>
        private void NfcHelper_NFCTagDetected(object sender, EventArgs e)
        {
            NFCTagDetected?.Invoke(sender, e);
        }

        /// <summary>
        /// Only detaches the event. An open connection stays open until DisconnectFromDeviceAsync
        /// is called.
        /// </summary>
        public void Dispose()
        {
            _nfcHelper.NFCTagDetected -= NfcHelper_NFCTagDetected;
        }
    }
}
