using System.Runtime.InteropServices;

namespace DALVERA.Common.Utilities
{
    /// <summary>Controls the volume of the master device</summary>
    public class AudioEndpointVolume : IDisposable
    {
        public void Dispose()
        {
        }

        /// <summary>Gets/Sets the value of the master volume level as a scalar</summary>
        public float MasterVolumeLevelScalar
        {
            get  { Marshal.ThrowExceptionForHR(_AudioEndPointVolume!.GetMasterVolumeLevelScalar(out float result)); return result; }
            // Expects a scalar from 0.0 to 1.0. Guid.Empty passes no event context.
            set  { Marshal.ThrowExceptionForHR(_AudioEndPointVolume!.SetMasterVolumeLevelScalar(value, Guid.Empty));}
        }

        /// <summary>Gets/Sets the value of the master volume mute flag</summary>
        public bool Mute
        {
            get { Marshal.ThrowExceptionForHR(_AudioEndPointVolume!.GetMute(out bool mute)); return mute; }
            set { Marshal.ThrowExceptionForHR(_AudioEndPointVolume!.SetMute(value, Guid.Empty)); }
        }

        #region internal
        // Provides the volume control for the master device
        /// <summary>Constructor</summary>
        internal AudioEndpointVolume(IAudioEndpointVolume realEndpointVolume)
        {
            _AudioEndPointVolume = realEndpointVolume;

            // Get some basic info
            Marshal.ThrowExceptionForHR(_AudioEndPointVolume.QueryHardwareSupport(out _));
        }
        #endregion

        /// <summary>Destructor</summary>
        ~AudioEndpointVolume()
        {
            // Dispose does nothing, so the COM object is released only by the runtime.
            Dispose();
        }

        private readonly IAudioEndpointVolume? _AudioEndPointVolume;
    }

    /// <summary>Controls the volume of the device</summary>
    public class VolumeController
    {
        private static Guid IID_IAudioEndpointVolume = typeof(IAudioEndpointVolume).GUID;
        public static VolumeController Instance { get; }

        // Get the main volume control for the selected device.
        static VolumeController()
        {
            // Runs on first use of VolumeController; any COM failure here surfaces as a
            // TypeInitializationException.
            MMDeviceEnumerator DevEnum = new MMDeviceEnumerator();
            Instance = DevEnum.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
        }

        /// <summary>Gets/Sets the master volume as a percentage</summary>
        public float MasterVolume
        {
            get => _AudioEndpointVolume!.MasterVolumeLevelScalar * 100.0f;
            set
            {
                // Clamps to 0–100 before scaling; for example, 150 becomes 1.0 and -5 becomes 0.0.
                var volume = Math.Max(0.0f, Math.Min(value, 100.0f));
                this._AudioEndpointVolume!.MasterVolumeLevelScalar = volume / 100.0f;
            }
        }

        /// <summary>Constructor - activates the volume interface of the device</summary>
        internal VolumeController(IMMDevice realDevice)
        {
            _RealDevice = realDevice;
            GetAudioEndpointVolume();
        }

        /// <summary>
        /// This creates and activates an IAudioEndpointVolume interface for master volume control. The interface
        /// can be used by only one process, and another process can obtain the audio-endpoint-volume interface,
        /// but only after the first one has released the interface.
        /// </summary>
        private void GetAudioEndpointVolume()
        {
            // GUID of the interface we need
            // Get the Endpoint Volume control of the device
            Marshal.ThrowExceptionForHR(_RealDevice!.Activate(ref IID_IAudioEndpointVolume, CLSCTX.ALL, IntPtr.Zero, out object aepv));
            _AudioEndpointVolume = new AudioEndpointVolume((IAudioEndpointVolume)aepv);
        }

        private readonly IMMDevice? _RealDevice;
        private AudioEndpointVolume? _AudioEndpointVolume;
    }

    /// <summary>Represents a collection of audio endpoint devices</summary>
    public class MMDeviceCollection
    {
        /// <summary>Gets the number of devices in the collection</summary>
        public int Count
        {
            get
            {
                Marshal.ThrowExceptionForHR(_MMDeviceCollection!.GetCount(out uint result));

                return (int)result;
            }
        }

        /// <summary>Get an indexer for the collection</summary>
        /// <param name="index">The id of the given device</param>
        /// <returns>A device wrapper object</returns>
        public VolumeController this[int index]
        {
            get
            {
                Marshal.ThrowExceptionForHR(_MMDeviceCollection!.Item((uint)index, out IMMDevice? device));

                return new VolumeController(device!);
            }
        }

        #region internal
        /// <summary>Constructor</summary>
        internal MMDeviceCollection(IMMDeviceCollection parent)
        {
            _MMDeviceCollection = parent;
        }
        #endregion

        private readonly IMMDeviceCollection _MMDeviceCollection;
    }

    /// <summary>Audio device enumerator</summary>
    public class MMDeviceEnumerator
    {
        /// <summary>Constructor</summary>
        /// <exception cref="NotSupportedException"> Thrown if the target platform is not Vista or newer.</exception>
        public MMDeviceEnumerator()
        {
            // Major version 6 corresponds to Vista, where this audio API first appeared.
            if(Environment.OSVersion.Version.Major < 6)
                throw new NotSupportedException("This functionality is only supported on Windows Vista or newer.");
        }

        /// <summary>Gets a collection of audio endpoint devices that meet the specified criteria</summary>
        /// <param name="dataFlow">Audio stream type to enumerate (capture, render, or both)</param>
        /// <param name="dwStateMask">Bitmask specifying which devices to include in the list</param>
        /// <returns>Collection of audio endpoint devices that meet the specified criteria</returns>
        /// <exception cref="System.Runtime.InteropServices.COMException">If some COM-specific error occurred</exception>
        public MMDeviceCollection EnumerateAudioEndPoints(EDataFlow dataFlow, EDeviceState dwStateMask)
        {
            IMMDeviceCollection? mmDevices;
            Marshal.ThrowExceptionForHR(_realEnumerator!.EnumAudioEndpoints(dataFlow, dwStateMask, out mmDevices));

            return new MMDeviceCollection(mmDevices!);
        }

        /// <summary>Get the audio endpoint device that has been designated as the default device for a specified role</summary>
        /// <param name="dataFlow">Audio stream type of the endpoint</param>
        /// <param name="role">Device role</param>
        /// <returns>Audio endpoint device that has been designated as the default device for the specified role</returns>
        public VolumeController GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role)
        {
            IMMDevice? device;
            Marshal.ThrowExceptionForHR(_realEnumerator!.GetDefaultAudioEndpoint(dataFlow, role, out device));

            return new VolumeController(device!);
        }

        /// <summary>Get an endpoint device that is identified by an endpoint ID string</summary>
        /// <param name="ID">Enpoint ID string</param>
        /// <returns>Endpoint device for the specified endpoint ID</returns>
        public VolumeController GetDevice(string ID)
        {
            IMMDevice? device;
            Marshal.ThrowExceptionForHR(_realEnumerator!.GetDevice(ID, out device));

            return new VolumeController(device!);
        }

        /// <summary>
        /// Created when the field initializes; if the cast fails, the field is null and later calls
        /// throw NullReferenceException.
        /// </summary>
        private readonly IMMDeviceEnumerator? _realEnumerator = (new _MMDeviceEnumerator()) as IMMDeviceEnumerator;
    }

    /// <summary>Provides information about an exception in the Master Device Controller</summary>
    public class MasterVolumeException : System.Exception
    {
        /// <summary>Constructor</summary>
        public MasterVolumeException(string? message, int returnCode) : base(message)
        {
            ReturnCode = returnCode;
        }

        public int ReturnCode { get; }
    }
}
