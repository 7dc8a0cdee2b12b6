using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    /// <summary>
    /// One registration: the property type, how to create it, and the placeholders it resolves.
    /// </summary>
    public interface ILibraryDependencyInspectionPlaceholderResolutionInfo
    {
        Type AttributeType { get; }

        Func<ILibraryDependencyInspectionProperty> PropertyCreator { get; }

        IEnumerable<IPlaceholderResolutionInfo> PlaceholderResolutionInfos { get; }
    }
}
