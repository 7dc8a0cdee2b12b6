/*
 * Pairs a factory for an ILibraryDependencyInspectionProperty with its placeholder resolution
 * infos. Both are set once in the constructor and are readable only within the assembly. The
 * sequence is stored as the reference passed in.
 */
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    internal class ResolutionInfoAndHowToCreateIt
    {
        #region Ctor
        internal ResolutionInfoAndHowToCreateIt(Func<ILibraryDependencyInspectionProperty> createFunc, IEnumerable<IPlaceholderResolutionInfo> resolutionInfos)
        {
            CreateFunc = createFunc;
            ResolutionInfos = resolutionInfos;
        }
        #endregion

        #region Properties
        internal Func<ILibraryDependencyInspectionProperty> CreateFunc { get; private set; }

        internal IEnumerable<IPlaceholderResolutionInfo> ResolutionInfos { get; private set; }
        #endregion
    }
}
