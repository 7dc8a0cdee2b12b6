using System;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    /// <summary>
    /// A placeholder and what it resolves to; the resolution is stored formatted with "G".
    /// </summary>
    public interface IPlaceholderResolutionInfo
    {
        string Placeholder { get; }

        IFormattable ResolutionInfo { get; }
    }
}
