/*
 * Keeps placeholder-resolution properties on library manager objects in step with their
 * placeholder libraries. Each registered provider maps an attribute type to a property factory and
 * to the placeholders it can resolve, and the first registration hooks ObjectModified. On each
 * modification of a library manager object, the handler walks its placeholder items and adds or
 * updates the property of the first provider listing each non-redirected placeholder. It then
 * strips resolutions for redirected or vanished placeholders and drops properties left empty. The
 * handler is detached while it runs so its own commits do not re-enter it, and Dispose detaches
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    [TypeGuid("{5FF2C66C-CA58-4F67-9030-2450497B0602}")]
    [SystemInterface("PELTELOR.ElreVia.LibraryDependencyInspection.ILibManCollectorPropertiesProvider")]
    public class LibManPropertiesProvider : ILibManCollectorPropertiesProvider, IDisposable
    {
        /// <summary>
        /// Keyed by attribute type, whose type GUID selects the property on the object; an empty
        /// dictionary means ObjectModified is not yet hooked.
        /// </summary>
        private readonly IDictionary<Type, ResolutionInfoAndHowToCreateIt> _dictResolution = new Dictionary<Type, ResolutionInfoAndHowToCreateIt>();

        #region ILibManCollectorPropertiesProvider Members

        public void RegisterPlaceholderProvider(ILibraryDependencyInspectionPlaceholderResolutionInfo placeholderResolutionInfo)
        {
            // Subscribes only on the first registration, so the handler is attached once however
            // many providers register.
            if (!_dictResolution.Any())
            {
                APEnvironment.ObjectMgr.ObjectModified += ObjectMgr_ObjectModified;
            }

            // A second registration for the same attribute type is ignored, keeping the first
            // factory and resolution list.
            if (!_dictResolution.ContainsKey(placeholderResolutionInfo.AttributeType))
            {
                _dictResolution.Add(placeholderResolutionInfo.AttributeType, new ResolutionInfoAndHowToCreateIt(placeholderResolutionInfo.PropertyCreator, placeholderResolutionInfo.PlaceholderResolutionInfos));
            }
        }
        #endregion

        private void ObjectMgr_ObjectModified(object sender, ObjectModifiedEventArgs e)
        {
            // Only objects that resolve to ILibManObject5 are adapted; anything else yields null
            // and is skipped.
            var lmo = Helper.Resolve<ILibManObject>(e.ProjectHandle, e.ObjectGuid) as ILibManObject5;
            //file changed? The library manager file can be restored by image pool
            //LibManPropertiesProvider always scans library manager file when he notices this changes
            if (lmo != null)
                AdaptObjectProperties(e.ProjectHandle, lmo, e.ObjectGuid);
        }

        private void AdaptObjectProperties(Int32 nProjHandle, ILibManObject5 lmo, Guid gdObj)
        {
            try
            {
                // Detached so that the commits made below do not re-enter this method; the finally
                // block reattaches it even if adaptation throws.
                APEnvironment.ObjectMgr.ObjectModified -= ObjectMgr_ObjectModified;

                // Language-model updates stay suppressed until both the additions and the cleanup
                // are done.
                using (new LMUpdateSuppression())
                {
                    var redirectedPlaceholders = lmo.PlaceholderRedirection.GetRedirectedPlaceholderNames();
                    var allLm = lmo.GetAllLibraries(true);
                    foreach (var plmi in allLm.OfType<IPlaceholderLibManItem>())
                    {
                        if (!redirectedPlaceholders.Contains(plmi.PlaceholderName))
                        {
                            //Is placeholder possible to resolve with implemented approach in this Plug-In?
                            foreach (var availableResolver in _dictResolution)
                            {
                                // Resolvers are tried in dictionary enumeration order, and the
                                // break gives each placeholder to the first resolver that lists
                                // it, so only one property receives it in this pass.
                                var resolution = availableResolver.Value.ResolutionInfos.FirstOrDefault(resInfo => String.Equals(resInfo.Placeholder, plmi.PlaceholderName));
                                if (resolution != null)
                                {
                                    AddOrAdaptProperty(nProjHandle, gdObj, plmi, availableResolver);
                                    break;
                                }
                            }
                        }
                    }

                    // Cleanup reads a fresh stub, taken after the additions above.
                    CleanUpProperties(redirectedPlaceholders, allLm, APEnvironment.ObjectMgr.GetMetaObjectStub(nProjHandle, gdObj));
                }
            }
            finally
            {
                APEnvironment.ObjectMgr.ObjectModified += ObjectMgr_ObjectModified;
            }
        }

        /// <summary>
        /// Brings one placeholder's resolution on the resolver's property up to date, with the case
        /// decided from the stub. An equal stored value returns without opening the object, and a
        /// different one sets remove. A property without an entry for the placeholder leaves both
        /// flags false and simply gets the value. A missing property is created and sets add.
        /// Example: stored "1.2" against a resolver value formatting to "1.3" removes "1.2", then
        /// sets "1.3".
        /// </summary>
        private static void AddOrAdaptProperty(Int32 nProjHandle, Guid gdLibManObj, IPlaceholderLibManItem plmi, KeyValuePair<Type, ResolutionInfoAndHowToCreateIt> availableResolver)
        {
            Boolean remove = false;
            Boolean add = false;
            var supportProperty = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjHandle, gdLibManObj)?.GetProperty(Helper.TypeGuid(availableResolver.Key)) as ILibraryDependencyInspectionProperty;
            if (supportProperty != null)
            {
                //property exists
                //does the resolution fit?
                if (supportProperty.PlaceholderResolution.TryGetValue(plmi.PlaceholderName, out var prevResult))
                {
                    //property fits, no need to add or adapt
                    if (string.Equals(prevResult, availableResolver.Value.ResolutionInfos.Single(resInfo => string.Equals(resInfo.Placeholder, plmi.PlaceholderName)).ResolutionInfo.ToString("G", null)))
                        return;
                    remove = true;
                }
            }
            else
            {
                //no property found
                supportProperty = availableResolver.Value.CreateFunc.Invoke();
                add = true;
            }

            // If the object cannot be opened for modification, nothing is written, including a
            // newly created property.
            var mo = APEnvironment.ObjectMgr.GetObjectToModify(nProjHandle, gdLibManObj);
            if (mo != null && mo.IsToModify)
            {
                using (new CommitWrapper(mo))
                {
                    if (add)
                    {
                        mo.AddProperty(supportProperty);
                    }
                    else
                    {
                        // Edits go to the modifiable object's own property instance rather than
                        // the one read from the stub, so it is looked up again; Guard fails if it
                        // is missing there.
                        supportProperty = mo.GetProperty(Helper.TypeGuid(availableResolver.Key)) as ILibraryDependencyInspectionProperty;
                        Guard.NotNull(supportProperty, "supportProperty");
                        if (remove)
                        {
                            supportProperty.RemoveResolution(plmi.PlaceholderName);
                        }
                    }

                    // Reached after adding, after removing an outdated value, or for a placeholder
                    // the property did not yet hold.
                    supportProperty.SetNewResolution(plmi.PlaceholderName, availableResolver.Value.ResolutionInfos.Single(resInfo => string.Equals(resInfo.Placeholder, plmi.PlaceholderName)).ResolutionInfo.ToString("G", null));
                }
            }
        }

        /// <summary>
        /// Collects removals while scanning the stub, then applies them to the modifiable object in
        /// one commit.
        /// </summary>
        private void CleanUpProperties(IEnumerable<string> redirectedPlaceholders, ILibManItem[] allLibManItems, IMetaObjectStub mos)
        {
            Guard.NotNull(mos, "mos");
            var tyToRemove = new List<Guid>();
            var resolutionsToRemove = new List<KeyValuePair<Guid, string>>();
            // First pass: redirected placeholders lose their resolution on every inspection
            // property, and a property whose dictionary is empty is queued for removal, even if it
            // was already empty.
            foreach (var stPlaceholder in redirectedPlaceholders)
            {
                foreach (var inspectionProperty in mos.Properties.OfType<ILibraryDependencyInspectionProperty>())
                {
                    if (inspectionProperty.PlaceholderResolution.ContainsKey(stPlaceholder))
                    {
                        inspectionProperty.RemoveResolution(stPlaceholder);
                        resolutionsToRemove.Add(new KeyValuePair<Guid, string>(Helper.TypeGuid(inspectionProperty.GetType()), stPlaceholder));
                    }

                    if (inspectionProperty.PlaceholderResolution.Count == 0 && !tyToRemove.Contains(Helper.TypeGuid(inspectionProperty.GetType())))
                    {
                        tyToRemove.Add(Helper.TypeGuid(inspectionProperty.GetType()));
                    }
                }
            }

            // Second pass: drops resolutions for placeholders that no library item carries any
            // more. Example: items with placeholders A and B and a property holding A and C lose
            // C; if C was its last entry, the property's type is queued too.
            foreach (var inspectionProperty in mos.Properties.OfType<ILibraryDependencyInspectionProperty>())
            {
                // Keys are copied so that removing resolutions inside the loop does not change the
                // collection being enumerated.
                var resolvedPlaceholders = new List<string>(inspectionProperty.PlaceholderResolution.Keys);

                if (resolvedPlaceholders.Any())
                    foreach (var stPlaceholder in resolvedPlaceholders)
                    {
                        if (!allLibManItems.Any(lmi => lmi is IPlaceholderLibManItem plmi && plmi.PlaceholderName == stPlaceholder))
                        {
                            inspectionProperty.RemoveResolution(stPlaceholder);
                            resolutionsToRemove.Add(new KeyValuePair<Guid, string>(Helper.TypeGuid(inspectionProperty.GetType()), stPlaceholder));
                            if (inspectionProperty.PlaceholderResolution.Count == 0 && !tyToRemove.Contains(Helper.TypeGuid(inspectionProperty.GetType())))
                            {
                                tyToRemove.Add(Helper.TypeGuid(inspectionProperty.GetType()));
                            }
                        }
                    }
            }

            // Object is opened for modification only when at least one resolution or property must
            // be removed; nothing changes if it cannot be opened.
            if (tyToRemove.Count != 0 || resolutionsToRemove.Count != 0)
            {
                var mo = APEnvironment.ObjectMgr.GetObjectToModify(mos.ProjectHandle, mos.ObjectGuid);
                if (mo != null && mo.IsToModify)
                {
                    using (new CommitWrapper(mo))
                    {
                        // Removals above changed only the stub's properties, which are not
                        // committed, so they are repeated on the modifiable object.
                        foreach (var res in resolutionsToRemove)
                        {
                            ((ILibraryDependencyInspectionProperty)mo.GetProperty(res.Key)).RemoveResolution(res.Value);
                        }

                        // Properties are removed after their resolutions, and tyToRemove holds
                        // each type GUID once.
                        foreach (var ty in tyToRemove)
                        {
                            mo.RemoveProperty(ty);
                        }
                    }
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // Detaches the handler so the provider stops adapting objects; registrations stay in
            // the dictionary.
            APEnvironment.ObjectMgr.ObjectModified -= ObjectMgr_ObjectModified;
        }
        #endregion
    }
}
