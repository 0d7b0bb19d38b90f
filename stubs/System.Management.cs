// Stand-in for the WMI event watching of System.Management, compiled into the library off Windows only.
// A watcher polls the disk-drive list every WithinInterval, the entries of the folder that DISK_DRIVES_FOLDER
// names (default: /sys/block), and raises EventArrived when a drive comes or goes. The scope and the
// query text are kept but not interpreted.
namespace System.Management
{
    /// <summary>Options of the connection to a management scope</summary>
    internal class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    /// <summary>A management namespace such as root\CIMV2</summary>
    internal class ManagementScope
    {
        public ManagementScope(string path) => Path = path;

        public string Path { get; }
        public ConnectionOptions Options { get; } = new ConnectionOptions();
    }

    /// <summary>A WQL event query; only WithinInterval is used, as the polling interval</summary>
    internal class WqlEventQuery
    {
        public string EventClassName { get; set; } = string.Empty;
        public string Condition { get; set; } = string.Empty;
        public TimeSpan WithinInterval { get; set; } = TimeSpan.FromSeconds(1);
    }

    /// <summary>Data of an arrived event</summary>
    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs()
        {
        }
    }

    internal delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>Raises EventArrived when the disk-drive list changes</summary>
    internal class ManagementEventWatcher : IDisposable
    {
        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
        {
            _query = query;
        }

        public event EventArrivedEventHandler? EventArrived;

        public void Start()
        {
            Stop();
            _folder = Environment.GetEnvironmentVariable("DISK_DRIVES_FOLDER") ?? "/sys/block";
            _drives = ListDrives();
            _timer = new Timer(_ => Poll(), null, _query.WithinInterval, _query.WithinInterval);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public void Dispose() => Stop();

        private void Poll()
        {
            lock(_pollLock)
            {
                HashSet<string> drives = ListDrives();
                if(drives.SetEquals(_drives))
                    return;
                _drives = drives;
            }
            EventArrived?.Invoke(this, new EventArrivedEventArgs());
        }

        private HashSet<string> ListDrives()
        {
            return Directory.Exists(_folder) ? new HashSet<string>(Directory.GetFileSystemEntries(_folder)) : new HashSet<string>();
        }

        private readonly WqlEventQuery _query;
        private readonly object _pollLock = new object();
        private string _folder = string.Empty;
        private HashSet<string> _drives = new HashSet<string>();
        private Timer? _timer;
    }
}
