// Stand-in for a plug-in that calls the provider: its inspection property and its registration,
// built from the placeholder names and resolution values it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LibraryDependencyInspection;

namespace CallingPlugin
{
    [TypeGuid("{0B3E2C41-7D58-4A6F-9E12-5C8A1D4F6B23}")]
    public class InspectionProperty : ILibraryDependencyInspectionProperty, ICloneable
    {
        private readonly Dictionary<string, string> _resolutions = new Dictionary<string, string>();

        public IReadOnlyDictionary<string, string> PlaceholderResolution => _resolutions;

        public void RemoveResolution(string placeholder) => _resolutions.Remove(placeholder);

        public void SetNewResolution(string placeholder, string resolution) => _resolutions.Add(placeholder, resolution);

        public object Clone()
        {
            var copy = new InspectionProperty();
            foreach (var kv in _resolutions)
                copy.SetNewResolution(kv.Key, kv.Value);
            return copy;
        }
    }

    public record PlaceholderResolutionInfo(string Placeholder, IFormattable ResolutionInfo) : IPlaceholderResolutionInfo;

    /// <summary>
    /// Resolutions are read from the given dictionary at each enumeration, so the caller's later
    /// changes to it are seen.
    /// </summary>
    public class InspectionRegistration : ILibraryDependencyInspectionPlaceholderResolutionInfo
    {
        private readonly IDictionary<string, IFormattable> _resolutions;

        public InspectionRegistration(IDictionary<string, IFormattable> resolutions)
        {
            _resolutions = resolutions;
        }

        public Type AttributeType => typeof(InspectionProperty);

        public Func<ILibraryDependencyInspectionProperty> PropertyCreator => () => new InspectionProperty();

        public IEnumerable<IPlaceholderResolutionInfo> PlaceholderResolutionInfos => _resolutions.Select(kv => new PlaceholderResolutionInfo(kv.Key, kv.Value));
    }
}
