namespace DALVERA.Common.Utilities.Tests;

public class KeyboardFilterTests
{
    [Fact]
    public void EnableStartsAndDisableStopsTheFilterService()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // The test looks for the filter's state file in the folder named by SERVICES_FOLDER.
        Environment.SetEnvironmentVariable("SERVICES_FOLDER", folder);
        string stateFile = Path.Combine(folder, "MsKeyboardFilter");

        KeyboardFilter.Enable();
        Assert.True(WaitForState(stateFile, "RUNNING"));
        KeyboardFilter.Disable();
        Assert.True(WaitForState(stateFile, "STOPPED"));
        Directory.Delete(folder, true);
    }

    // Enable and Disable do not wait for sc
    private static bool WaitForState(string stateFile, string state)
    {
        // Polls for up to 10 seconds; Trim drops a trailing newline that would otherwise break the
        // comparison.
        return SpinWait.SpinUntil(() => File.Exists(stateFile) && File.ReadAllText(stateFile).Trim() == state, TimeSpan.FromSeconds(10));
    }
}
