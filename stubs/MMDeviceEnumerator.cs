// Stand-in for the Windows Core Audio COM class MMDeviceEnumerator, compiled into the library off Windows
// only. It serves a plain in-memory audio device with one render and one capture endpoint, each with its
// id and its own volume, kept for the life of the process. It fails with the HRESULTs that Windows gives
// for an unknown id, a wrong interface or a volume out of range; the slots that nothing calls throw.
namespace DALVERA.Common.Utilities
{
    /// <summary>The in-memory audio device enumerator</summary>
    internal class _MMDeviceEnumerator : IMMDeviceEnumerator
    {
        public const string RenderEndpointId  = "{0.0.0.00000000}.{render}";
        public const string CaptureEndpointId = "{0.0.1.00000000}.{capture}";

        public int EnumAudioEndpoints(EDataFlow dataFlow, EDeviceState dwStateMask, out IMMDeviceCollection ppDevices)
        {
            // Both endpoints are active
            ppDevices = new EndpointCollection(s_endpoints.Where(endpoint =>
                (dataFlow == EDataFlow.eAll || endpoint.DataFlow == dataFlow) && dwStateMask.HasFlag(EDeviceState.DEVICE_STATE_ACTIVE)).ToArray());
            return S_OK;
        }

        public int GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role, out IMMDevice ppEndpoint)
        {
            // The one endpoint of each flow is the default for every role; eAll has no default
            ppEndpoint = s_endpoints.FirstOrDefault(endpoint => endpoint.DataFlow == dataFlow)!;
            return ppEndpoint is null ? E_INVALIDARG : S_OK;
        }

        public int GetDevice(string pwstrId, out IMMDevice ppDevice)
        {
            ppDevice = s_endpoints.FirstOrDefault(endpoint => endpoint.Id == pwstrId)!;
            return ppDevice is null ? E_NOTFOUND : S_OK;
        }

        /// <summary>A list of endpoints</summary>
        private sealed class EndpointCollection : IMMDeviceCollection
        {
            public EndpointCollection(Endpoint[] endpoints) => _endpoints = endpoints;

            public int GetCount(out uint pcDevices)
            {
                pcDevices = (uint)_endpoints.Length;
                return S_OK;
            }

            public int Item(uint nDevice, out IMMDevice ppDevice)
            {
                ppDevice = nDevice < _endpoints.Length ? _endpoints[nDevice] : null!;
                return ppDevice is null ? E_INVALIDARG : S_OK;
            }

            private readonly Endpoint[] _endpoints;
        }

        /// <summary>An endpoint device, which activates as its own volume control</summary>
        private sealed class Endpoint : IMMDevice, IAudioEndpointVolume
        {
            public Endpoint(string id, EDataFlow dataFlow)
            {
                Id = id;
                DataFlow = dataFlow;
            }

            public string Id { get; }
            public EDataFlow DataFlow { get; }

            public int Activate(ref Guid iid, CLSCTX dwClsCtx, IntPtr pActivationParams, out object ppInterface)
            {
                ppInterface = iid == typeof(IAudioEndpointVolume).GUID ? this : null!;
                return ppInterface is null ? E_NOINTERFACE : S_OK;
            }

            public int GetMasterVolumeLevelScalar(out float pfLevel)
            {
                pfLevel = _level;
                return S_OK;
            }

            public int SetMasterVolumeLevelScalar(float fLevel, Guid pguidEventContext)
            {
                if(fLevel < 0.0f || fLevel > 1.0f)
                    return E_INVALIDARG;
                _level = fLevel;
                return S_OK;
            }

            public int GetMute(out bool pbMute)
            {
                pbMute = _mute;
                return S_OK;
            }

            public int SetMute(bool bMute, Guid pguidEventContext)
            {
                _mute = bMute;
                return S_OK;
            }

            public int QueryHardwareSupport(out uint pdwHardwareSupportMask)
            {
                // The volume is kept in software only
                pdwHardwareSupportMask = 0;
                return S_OK;
            }

            public int RegisterControlChangeNotify(IntPtr pNotify) => throw new NotSupportedException();
            public int UnregisterControlChangeNotify(IntPtr pNotify) => throw new NotSupportedException();
            public int GetChannelCount(out uint pnChannelCount) => throw new NotSupportedException();
            public int SetMasterVolumeLevel(float fLevelDB, Guid pguidEventContext) => throw new NotSupportedException();
            public int GetMasterVolumeLevel(out float pfLevelDB) => throw new NotSupportedException();
            public int SetChannelVolumeLevel(uint nChannel, float fLevelDB, Guid pguidEventContext) => throw new NotSupportedException();
            public int SetChannelVolumeLevelScalar(uint nChannel, float fLevel, Guid pguidEventContext) => throw new NotSupportedException();
            public int GetChannelVolumeLevel(uint nChannel, out float pfLevelDB) => throw new NotSupportedException();
            public int GetChannelVolumeLevelScalar(uint nChannel, out float pfLevel) => throw new NotSupportedException();
            public int GetVolumeStepInfo(out uint pnStep, out uint pnStepCount) => throw new NotSupportedException();
            public int VolumeStepUp(Guid pguidEventContext) => throw new NotSupportedException();
            public int VolumeStepDown(Guid pguidEventContext) => throw new NotSupportedException();

            private float _level = 0.5f;
            private bool _mute;
        }

        private const int S_OK          = 0;
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private const int E_INVALIDARG  = unchecked((int)0x80070057);
        private const int E_NOTFOUND    = unchecked((int)0x80070490); // HRESULT_FROM_WIN32(ERROR_NOT_FOUND)

        private static readonly Endpoint[] s_endpoints =
        {
            new Endpoint(RenderEndpointId, EDataFlow.eRender),
            new Endpoint(CaptureEndpointId, EDataFlow.eCapture)
        };
    }
}
