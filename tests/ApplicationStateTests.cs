using DALVERA.Common.Utilities;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DALVERA.Common.Utilities.Tests;

public class ApplicationStateTests
{
    [Fact]
    public void SavedObjectsComeBackAfterCreateInstance_AndDeleteRemovesTheFile()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        ApplicationState.CreateInstance(folder);
        ApplicationState.Instance.RetrieveObjectState("Motor").SetProperty("Speed", 12);
        ApplicationState.Instance.RetrieveObjectState("Empty");
        // The ampersand and angle brackets check that the label is escaped on save and restored on
        // load.
        ApplicationState.Instance.RetrieveObjectState("Lamp").SetProperty("Label", "Front & <back>");
        ApplicationState.Instance.Save();

        string file = Assert.Single(Directory.GetFiles(folder, "*.AppState.xml"));
        // CreateInstance again reloads from the saved file instead of keeping the objects in
        // memory.
        ApplicationState.CreateInstance(folder);
        Assert.Equal(12, ApplicationState.Instance.RetrieveObjectState("Motor").GetProperty("Speed", 0));
        // "Lamp" follows an object with no properties, so it is read only if that object's end was handled.
        Assert.Equal("Front & <back>", ApplicationState.Instance.RetrieveObjectState("Lamp").GetProperty("Label", "none"));
        ApplicationState.Instance.Save();
        Assert.Contains("Name=\"Empty\"", File.ReadAllText(file));

        ApplicationState.Instance.Delete();
        Assert.False(File.Exists(file));
        ApplicationState.CreateInstance(folder);
        Assert.Equal(0, ApplicationState.Instance.RetrieveObjectState("Motor").GetProperty("Speed", 0));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void UnreadableFileLeavesTheStateEmpty()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        ApplicationState.CreateInstance(folder);
        ApplicationState.Instance.RetrieveObjectState("Motor").SetProperty("Speed", 3);
        ApplicationState.Instance.Save();
        // A truncated document with an unclosed element replaces the saved file.
        File.WriteAllText(Directory.GetFiles(folder)[0], "<ApplicationState><Object Name=\"Motor\">");

        ApplicationState.CreateInstance(folder);
        // Loading the broken file must not throw, and no value from it may survive, so the default
        // comes back.
        Assert.Equal(-1, ApplicationState.Instance.RetrieveObjectState("Motor").GetProperty("Speed", -1));
        Directory.Delete(folder, true);
    }
}
