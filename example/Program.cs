using System.Text;
using DALVERA.Common.Utilities;

// Usage: Example FOLDER [TEXT...]
// Counts its runs in FOLDER/Example.AppState.xml and prints the RfidCrc16Ccitt of the other arguments.
ApplicationState.CreateInstance(args.Length > 0 ? args[0] : "");
ObjectState runs = ApplicationState.Instance.RetrieveObjectState("Example");
int count = runs.GetProperty("RunCount", 0) + 1;
runs.SetProperty("RunCount", count);
ApplicationState.Instance.Save();
Console.WriteLine(count);

if(args.Length > 1)
{
    byte[] text = Encoding.ASCII.GetBytes(string.Join(" ", args[1..]));
    Console.WriteLine($"RfidCrc16Ccitt: 0x{Crc16.RfidCrc16Ccitt(text):X4}");
}
