namespace DALVERA.Common.AppConfig
{
    /// <summary>Folders used by the product's programs</summary>
    public static class ProductPaths
    {
        /// <summary>The folder of the running program's executable, without a trailing separator</summary>
        public static string ProgramExecutableDataJsonFilesFolder
        {
            get => Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
        }
    }
}
