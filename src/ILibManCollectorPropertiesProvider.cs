namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    /// <summary>
    /// Lets other plug-ins register how placeholders of library managers are resolved.
    /// </summary>
    public interface ILibManCollectorPropertiesProvider
    {
        void RegisterPlaceholderProvider(ILibraryDependencyInspectionPlaceholderResolutionInfo placeholderResolutionInfo);
    }
}
