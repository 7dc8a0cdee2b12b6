using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    /// <summary>
    /// Object property of a library manager holding the resolution text of each placeholder.
    /// </summary>
    public interface ILibraryDependencyInspectionProperty : IObjectProperty
    {
        IReadOnlyDictionary<string, string> PlaceholderResolution { get; }

        void RemoveResolution(string placeholder);

        void SetNewResolution(string placeholder, string resolution);
    }
}
