// Stand-in of the CYVIVAN.Nfc library (not served; the NFC reader is hardware): INfcHelper with the
// members CYVIVAN.DeviceManager uses, and NfcHelper, a reader that talks to the tag the caller holds
// to it (NfcTag: its id and the bytes it answers to each command). Register it for Xamarin.Forms'
// DependencyService as the platform project registers the real helper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CYVIVAN.Nfc.Interfaces;

namespace CYVIVAN.Nfc.Interfaces
{
    /// <summary>A tag in the reader's field.</summary>
    public interface INfcTag
    {
        byte[] Id { get; }
        byte[] Transceive(byte[] command);
    }
}

namespace CYVIVAN.Nfc
{
    public interface INfcHelper
    {
        event EventHandler NFCTagDetected;
        bool IsNfcSupported { get; }
        bool IsNfcOn { get; }
        bool IsConnected { get; }
        byte[] TagId { get; }
        void AttachHelperToActivity(bool shouldAttach);
        void TurnOnNfc();
        Task ConnectAsync();
        void CloseConnection();
        Task<byte[]> TransceiveAsync(byte[] command);
    }

    /// <summary>A tag that answers each known command with the bytes given for it; any other command gets no answer.</summary>
    public class NfcTag : INfcTag
    {
        readonly Dictionary<string, byte[]> _answers = new Dictionary<string, byte[]>();

        public NfcTag(byte[] id) { Id = id; }

        public byte[] Id { get; }

        public NfcTag Answer(byte[] command, byte[] answer)
        {
            _answers[BitConverter.ToString(command)] = answer;
            return this;
        }

        public byte[] Transceive(byte[] command)
        {
            if (_answers.TryGetValue(BitConverter.ToString(command), out var answer))
            {
                return answer;
            }
            throw new IOException("Tag was lost");
        }
    }

    public class NfcHelper : INfcHelper
    {
        INfcTag _tag;

        public event EventHandler NFCTagDetected;

        public bool IsNfcSupported { get; set; } = true;
        public bool IsNfcOn { get; set; } = true;
        public bool IsConnected { get; private set; }
        public byte[] TagId => _tag?.Id;

        /// <summary>Holds a tag to the reader (null takes it away).</summary>
        public void PresentTag(INfcTag tag)
        {
            _tag = tag;
            IsConnected = false;
            if (tag != null && IsNfcOn)
            {
                NFCTagDetected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The stand-in has no activity to attach to.</summary>
        public void AttachHelperToActivity(bool shouldAttach) { }

        public void TurnOnNfc() { IsNfcOn = true; }

        public Task ConnectAsync()
        {
            IsConnected = _tag != null && IsNfcOn;
            return Task.CompletedTask;
        }

        public void CloseConnection() { IsConnected = false; }

        public Task<byte[]> TransceiveAsync(byte[] command)
        {
            return IsConnected ? Task.FromResult(_tag.Transceive(command)) : Task.FromException<byte[]>(new IOException("Tag is not connected"));
        }
    }
}
