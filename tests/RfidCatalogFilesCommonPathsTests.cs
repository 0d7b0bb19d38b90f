/*
 * Checks that the catalog path prefix joined with the first listed catalog file name finds a file
 * written into the program's base directory, and fixes the list's order.
 */
namespace DALVERA.Common.Utilities.Tests;

public class RfidCatalogFilesCommonPathsTests
{
    [Fact]
    public void CatalogFilesAreFoundInTheProgramFolder()
    {
        string file = RfidCatalogFilesCommonPaths.CatalogManagerDataPathLocation + RfidCatalogFilesCommonPaths.RfidCatalogJsonFiles[0];
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, RfidCatalogFilesCommonPaths.IlluminationCatalogDataFileName), "{}");

        // This passes only if the prefix and the first list entry name the same file the write
        // above created.
        Assert.True(File.Exists(file));
        Assert.Equal(new[] { "IlluminationCatalogData.gen.json", "PneumaticsCatalogData.gen.json", "LaserCatalogData.gen.json", "LightHazardData.gen.json" },
                     RfidCatalogFilesCommonPaths.RfidCatalogJsonFiles);
    }
}
