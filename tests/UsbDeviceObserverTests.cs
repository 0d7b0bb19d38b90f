/*
 * Drives UsbDeviceObserver through environment variables. DISK_DRIVES_FOLDER points it at a
 * temporary folder whose new subfolders should raise drive activity, and RAW_INPUT_DEVICES points
 * it at a text file in the kernel input-device list format that feeds the keyboard count. The
 * first test checks that activity is raised only until disposal. The second checks that only USB
 * keyboards are counted, through both the static status helper and an instance.
 */
using System.Runtime.InteropServices;

namespace DALVERA.Common.Utilities.Tests;

public class UsbDeviceObserverTests
{
    [Fact]
    public void DriveActivityIsRaisedUntilDisposed()
    {
        string drives = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("DISK_DRIVES_FOLDER", drives);
        int activities = 0;
        UsbDeviceObserver observer = new UsbDeviceObserver();
        observer.UsbDriveActivity += (sender, args) => Interlocked.Increment(ref activities);

        Directory.CreateDirectory(Path.Combine(drives, "sdb"));
        // The handler may run on another thread, so the count uses Interlocked, volatile reads and
        // a five-second spin wait.
        Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref activities) > 0, TimeSpan.FromSeconds(5)));
        Assert.Equal(observer.AllRemovableDriveNames!.FirstOrDefault(string.Empty), observer.DriveName);

        observer.Dispose();
        int afterDispose = Volatile.Read(ref activities);
        Directory.CreateDirectory(Path.Combine(drives, "sdc"));
        // The wait gives late activity for sdc time to be counted before the comparison.
        Thread.Sleep(2500);
        Assert.Equal(afterDispose, Volatile.Read(ref activities));
        Directory.Delete(drives, true);
    }

    [Fact]
    public void OnlyUsbKeyboardsCount()
    {
        string devices = Path.GetTempFileName();
        File.WriteAllText(devices,
            "I: Bus=0003 Vendor=046d Product=c31c Version=0110\nN: Name=\"USB Keyboard\"\nH: Handlers=sysrq kbd leds event3\n\n" +
            "I: Bus=0011 Vendor=0001 Product=0001 Version=ab41\nN: Name=\"AT Translated Set 2 keyboard\"\nH: Handlers=sysrq kbd event0\n\n" +
            "I: Bus=0003 Vendor=046d Product=c077 Version=0111\nN: Name=\"USB Optical Mouse\"\nH: Handlers=mouse0 event4\n");
        // .NET's own environment does not reach native code on Linux
        setenv("RAW_INPUT_DEVICES", devices, 1);

        // Only the first entry has both Bus=0003, the USB bus type, and a kbd handler. The AT
        // keyboard is on another bus, and the mouse has no kbd handler.
        Assert.Equal(1u, UsbDeviceObserver.InputDeviceStatus.GetKeyboardCount());
        Assert.True(UsbDeviceObserver.InputDeviceStatus.IsKeyboardPresent());
        // With the file emptied, the instance created next should find no keyboard.
        File.WriteAllText(devices, "");
        using UsbDeviceObserver observer = new UsbDeviceObserver();
        Assert.False(observer.IsKeyboardPresent());
        File.Delete(devices);
    }

    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);
}
