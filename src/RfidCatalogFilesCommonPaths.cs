using System.Collections.ObjectModel;
using DALVERA.Common.AppConfig;

namespace DALVERA.Common.Utilities
{
    //Location of Catalog files to be used by CatalogUpdate programs
    public static class RfidCatalogFilesCommonPaths
    {
        public static string CatalogManagerDataPathLocation
        {
            // location where applications look for these files is the application exe folder
            get => ProductPaths.ProgramExecutableDataJsonFilesFolder+Path.DirectorySeparatorChar;
        }

        public static ReadOnlyCollection<string> RfidCatalogJsonFiles
        {
            get => _rfidCatalogJsonFiles;
        }

        /// <summary>
        /// The order of this list is the order callers see; the names are consts and stay fixed at
        /// compile time.
        /// </summary>
        private static readonly ReadOnlyCollection<string> _rfidCatalogJsonFiles =
        new ReadOnlyCollection<string>(new[] {
            IlluminationCatalogDataFileName,
            PneumaticsCatalogDataFileName,
            LaserCatalogDataFileName,
            LightHazardDataFileName
		});

        // Catalog Database file names

        public const string IlluminationCatalogDataFileName = "IlluminationCatalogData.gen.json";
        public const string PneumaticsCatalogDataFileName = "PneumaticsCatalogData.gen.json";
        public const string LaserCatalogDataFileName = "LaserCatalogData.gen.json";
        public const string LightHazardDataFileName = "LightHazardData.gen.json";
    }
}
