using System.Management;
using System.Runtime.InteropServices;

namespace DALVERA.Common.Utilities
{
    /// <summary>
    /// Observes USB drive activity.
    /// <para>
    /// This class utilizes a <cref>ManagementEventWatcher</cref> on a Windows
    /// Management Instrumentation scope. On observation of the USB activity,
    /// our interested controls are re-initialized to reflect the USB presence
    /// within the system.
    /// </para>
    /// </summary>
    public class UsbDeviceObserver : IDisposable
    {
        /// <summary>
        /// A raw input device type to obtain a device count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputDevice
        {
            /// <summary>
            /// A handle to the raw input device.
            /// This can be NULL if the device is controlling or being sunk.
            /// </summary>
            public readonly IntPtr DeviceHandle;

            /// <summary>
            /// Obtains the raw input device type to determine the number of devices connected to your computer.
            /// </summary>
            public readonly RawInputDeviceType Type;
        }

        /// <summary>
        /// A RAW HID input device.
        /// </summary>
        private enum RawInputDeviceType : uint
        {
            /// <summary>
            /// A raw input on mouse input.
            /// </summary>
            Mouse = 0,

            /// <summary>
            /// A raw input on keyboard input.
            /// </summary>
            Keyboard = 1,

            /// <summary>
            /// A raw input on other input devices that are not mouse or keyboard input.
            /// </summary>
            HID = 2
        }

        /// <summary>
        /// GetRawInputDeviceInfo commands types.
        /// </summary>
        private enum RidiCommand : uint
        {
            /// <summary>
            /// Get the size of the preparsed data.
            /// </summary>
            PreparseData = 0x20000005,

            /// <summary>
            /// Gets the device name in either ASCII or Unicode.
            /// </summary>
            DeviceName = 0x20000007,

            /// <summary>
            /// Gets a pointer to an RID_DEVICE_INFO structure.
            /// </summary>
            DeviceInfo = 0x2000000b
        }

        /// <summary>
        /// Read raw input device data.
        /// </summary>
        public static class InputDeviceStatus
        {
            /// <summary>
            /// The device name header length (the \\?\ string).
            /// </summary>
            private const int DeviceNameHeaderLength = 4;

            /// <summary>
            /// The singleton lock instance.
            /// </summary>
            private static readonly object _lock = new object();

            /// <summary>
            /// Retrieves information about the raw input for the device.
            /// </summary>
            /// <param name="device">A handle to the raw input device.</param>
            /// <param name="command">A handle to the raw input device.</param>
            /// <param name="data">A pointer to a structure that has the type specified by the command. Please refer to the documentation of this property for details.</param>
            /// <param name="size">A pointer to the size, in bytes, of the data in pData.</param>
            /// <returns>
            /// If successful, this function returns a non-negative number indicating
            /// the number of bytes copied to the buffer pointed to by pData.
            /// If data is not large enough to hold the information,
            /// this function returns
            /// -1.
            /// </returns>
            [DllImport("user32.dll")]
            private static extern uint GetRawInputDeviceInfo(
                int device,
                RidiCommand command,
                IntPtr data,
                ref uint size);

            /// <summary>
            /// Retrieves the raw input from the specified device.
            /// </summary>
            /// <param name="deviceList">An array of RAWINPUTDEVICELIST structures for storing the list of raw input devices.</param>
            /// <param name="deviceCount">The number of devices.</param>
            /// <param name="size">The size, in bytes, of the RAWINPUTDEVICELIST structure.</param>
            /// <returns>
            /// If the function is successful, the return value is the number of devices 
            /// stored in the buffer pointed to by pRawInputDeviceList.
            /// </returns>
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            private static extern uint GetRawInputDeviceList(
                IntPtr deviceList,
                ref uint deviceCount,
                uint size);

            /// <summary>
            /// Retrieves the keyboard count device.
            /// </summary>
            /// <returns>The keyboard count.</returns>
            public static uint GetKeyboardCount()
            {
                // Serializes the native device queries; the C# lock is reentrant, so
                // IsKeyboardPresent can call this while holding it.
                lock(_lock)
                {
                    return GetDeviceCount(RawInputDeviceType.Keyboard);
                }
            }

            /// <summary>
            /// Determines whether a keyboard is present.
            /// </summary>
            /// <returns>True if present, otherwise false.</returns>
            public static bool IsKeyboardPresent()
            {
                lock(_lock)
                {
                    return 0 != GetKeyboardCount();
                }
            }

            /// <summary>
            /// Gets the device count for a given raw input device type.
            /// </summary>
            /// <param name="deviceType">The raw input device type.</param>
            /// <returns>The device count.</returns>
            private static uint GetDeviceCount(RawInputDeviceType deviceType)
            {
                uint count = 0;

                RawInputDevice[]? rawInputDevices = GetAllRawInputDevices();

                if(rawInputDevices is not null)
                {
                    foreach(RawInputDevice rawInputDevice in rawInputDevices)
                    {
                        // Matches the actual device type
                        if(rawInputDevice.Type == deviceType)
                        {
                            // Gets the device name
                            // NOTE: You can use result from GetRawInputDeviceInfo function in RIDI_DEVICENAME case in order to retrieve the device name.
                            //       You can also use result from GetRawInputDeviceInfo function in RIDI_DEVICEINFO case in order to retrieve the device info
                            //       such as the VID and PID of the device along with the device type.
                            string rawInputDeviceName = GetDeviceName((int)rawInputDevice.DeviceHandle);

                            // Skips the "\\?\" prefix and counts only names that then start with
                            // "hid", in any letter case.
                            if(rawInputDeviceName.Length > DeviceNameHeaderLength + "hid".Length)
                            {
                                rawInputDeviceName = rawInputDeviceName[DeviceNameHeaderLength..];

                                if(rawInputDeviceName.ToLower().StartsWith("hid"))
                                {
                                    // Unique piece of information from the device name given that the HID device name is VID and PID piece aware,
                                    // and this stands for whether it is a keyboard, mouse, other input devices.
                                    ++count;
                                }
                            }
                        }
                    }
                }

                return count;
            }

            /// <summary>
            /// Gets the device name.
            /// GetRawInputDeviceInfo command must be RIDI_DEVICENAME for this function to work as expected.
            /// </summary>
            /// <param name="deviceHandle">The device handle.</param>
            /// <returns>The device name.</returns>
            private static string GetDeviceName(int deviceHandle)
            {
                uint result = 0;
                uint dwSize = 0;

                // Gets the size of the device name first of all
                result = GetRawInputDeviceInfo(deviceHandle, RidiCommand.DeviceName, IntPtr.Zero, ref dwSize);

                if(0 != result)
                {
                    return string.Empty;
                }

                // Allocates device name
                var pData = Marshal.AllocHGlobal((int)dwSize);
                void free() => Marshal.FreeHGlobal(pData);//deallocate

                // Gets device name
                result = GetRawInputDeviceInfo(deviceHandle, RidiCommand.DeviceName, pData, ref dwSize);

                // In this call a return of 0 means nothing was copied, so it is treated as
                // failure, the opposite of the size query.
                if(0 == result)
                {
                    free();
                    return string.Empty;
                }

                // NOTE: The value might look like: \\?\HID#VID_045E&PID_07A5&MI_00#8&27b4d76c&0&0000#{378de44c-56ef-11d1-bc8c-00a0c91405dd}.
                string deviceName = Marshal.PtrToStringAnsi(pData)!;
                free();
                return deviceName;
            }

            /// <summary>
            /// Gets all raw input list devices. This method fetches all USB Keyboard and USB Mouse connections to the host machine.
            /// </summary>
            /// <returns>
            /// An array of RAW input devices list.
            /// </returns>
            private static RawInputDevice[]? GetAllRawInputDevices()
            {
                uint result = 0;
                uint deviceCount = 0;
                uint dwSize = (uint)Marshal.SizeOf(typeof(RawInputDevice));

                // Gets the number of raw input devices first of all
                result = GetRawInputDeviceList(IntPtr.Zero, ref deviceCount, dwSize);

                // The size query returns 0 on success; a count of 0 means there is nothing to
                // list.
                if((0 != result) || (0 == deviceCount))
                {
                    return null;
                }

                // Loop collects input devices
                RawInputDevice[] rawInputDeviceList = new RawInputDevice[deviceCount];
                IntPtr pRawInputDeviceList = Marshal.AllocHGlobal((int)(dwSize * deviceCount));
                void free() => Marshal.FreeHGlobal(pRawInputDeviceList);//deallocate

                // Gets the raw input device list
                result = GetRawInputDeviceList(pRawInputDeviceList, ref deviceCount, dwSize);

                // The device count can change between the two calls; a mismatch returns null and
                // the count becomes zero.
                if(result != deviceCount)
                {
                    free();
                    return null;
                }

                // Enumerates the raw input device list
                for(long i = 0; i < deviceCount; ++i)
                {
                    // Pointer arithmetic follows the process bitness so addresses do not overflow.
                    if(Environment.Is64BitProcess)
                    {
                        rawInputDeviceList[i] = (RawInputDevice)Marshal.PtrToStructure(
                            new IntPtr(pRawInputDeviceList.ToInt64() + (dwSize * i)),
                            typeof(RawInputDevice))!;
                    }
                    else
                    {
                        rawInputDeviceList[i] = (RawInputDevice)Marshal.PtrToStructure(
                            new IntPtr(pRawInputDeviceList.ToInt32() + (dwSize * i)),
                            typeof(RawInputDevice))!;
                    }
                }

                // Deallocates the memory portion
                free();
                return rawInputDeviceList;
            }
        }

        // ---------- Functions.

        /// <summary>
        /// Initializes a new instance of the <cref>UsbDeviceObserver</cref> class.
        /// </summary>
        public UsbDeviceObserver()
        {
            _isDisposed = false;
            _insertionEventWatcher = null;
            _removalEventWatcher = null;
            // Starts watching in the constructor; a failure is swallowed, leaving the event never
            // raised.
            ObserveUsbDriveActivity();
        }
        public static UsbDeviceObserver Instance { get; set; } = null!;

        /// <summary>
        /// Gets the first removable drive name.
        /// </summary>
        public string? DriveName { get => GetDriveName(); }

        /// <summary>
        /// Gets the list of all removable drive names.
        /// </summary>
        public List<string>? AllRemovableDriveNames { get => GetAllRemovableDriveNames(); }

        /// <summary>
        /// Raised when USB drive activity is observed.
        /// </summary>
        public event EventHandler<EventArgs>? UsbDriveActivity;

        /// <summary>
        /// Finalizes an instance of the <cref>UsbDeviceObserver</cref> class.
        /// </summary>
        ~UsbDeviceObserver()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose the resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Return true if keyboard is present, false otherwise.
        /// This will return false when no keyboard is connected to the host machine.
        /// </summary>
        /// <returns>True if present, false otherwise.</returns>
        public virtual bool IsKeyboardPresent()
        {
            return InputDeviceStatus.IsKeyboardPresent();
        }

        /// <summary>
        /// Dispose the resources.
        /// </summary>
        /// <param name="isDisposing">Specifies whether this has manual dispose call.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            if(!_isDisposed)
            {
                if(isDisposing)
                {
                    // Dispose non-managed resources.
                    if(_insertionEventWatcher is not null)
                    {
                        _insertionEventWatcher.Stop();
                        _insertionEventWatcher.Dispose();
                    }

                    // Dispose non-managed resources.
                    if(_removalEventWatcher is not null)
                    {
                        _removalEventWatcher.Stop();
                        _removalEventWatcher.Dispose();
                    }
                }

                _isDisposed = true;
            }
        }

        /// <summary>
        /// Obtains the first removable drive name.
        /// </summary>
        /// <returns>Returns the first removable drive name.</returns>
        protected virtual string GetDriveName()
        {
            // Returns an empty string, not null, when no removable drive is ready.
            return GetAllRemovableDriveNames()!.FirstOrDefault(string.Empty);
        }

        /// <summary>
        /// Obtains the list of all removable drive names.
        /// </summary>
        /// <returns>Returns the list of all removable drive names.</returns>
        protected virtual List<string>? GetAllRemovableDriveNames()
        {
            List<string> drives = new();

            // Remove non removable drives
            IEnumerable<DriveInfo> allDrives = DriveInfo.GetDrives().Where(
                s => (s.DriveType == DriveType.Removable) && s.IsReady);

            foreach(DriveInfo drive in allDrives)
            {
                drives.Add(drive.Name);
            }

            return drives;
        }

        /// <summary>
        /// Observes the USB drive activity.
        /// </summary>
        protected virtual void ObserveUsbDriveActivity()
        {
            try
            {
                ManagementScope usbDeviceObservationScope = new ManagementScope("root\\CIMV2");
                usbDeviceObservationScope.Options.EnablePrivileges = true;

                WqlEventQuery insertEvent = new WqlEventQuery
                {
                    EventClassName = "__InstanceOperationEvent",
                    Condition = "TargetInstance ISA 'Win32_DiskDrive'",
                    WithinInterval = new TimeSpan(0, 0, 1)
                };

                _insertionEventWatcher = new ManagementEventWatcher(usbDeviceObservationScope, insertEvent);
                _insertionEventWatcher.EventArrived += new EventArrivedEventHandler(OnUsbDriveActivity);
                _insertionEventWatcher.Start();
            }
            catch(Exception)
            {
                // Life goes on, do nothing
            }
        }

        /// <summary>
        /// Handles the USB drive activity event.
        /// </summary>
        /// <param name="sender">USB object instance.</param>
        /// <param name="args">Not used.</param>
        protected virtual void OnUsbDriveActivity(object sender, EventArrivedEventArgs args)
        {
            // Raised on a WMI thread, so handlers that touch UI must marshal to the UI thread
            // themselves.
            RaiseUsbDriveActivity();
        }

        /// <summary>
        /// Raises the USB drive activity event.
        /// </summary>
        protected virtual void RaiseUsbDriveActivity()
        {
            UsbDriveActivity?.Invoke(this, new EventArgs());
        }

        private ManagementEventWatcher? _insertionEventWatcher;
        private bool _isDisposed;
        private readonly ManagementEventWatcher? _removalEventWatcher;
    }
}
