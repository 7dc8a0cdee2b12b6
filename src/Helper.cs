/*
 * Walks a project's object tree through the object manager and matches objects by whether a stub's
 * ObjectType is assignable to a wanted interface. Stubs are read first, so only matching objects
 * are loaded for reading. Parent links lead up to an enclosing application, and sub-object lists
 * lead down. Whole-project scans list applications and find a top-level library manager.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    internal static class Helper
    {
        #region Methods
        internal static Guid FindParentApplication(int nProj, Guid gd)
        {
            var info = APEnvironment.ObjectMgr.GetMetaObjectStub(nProj, gd);
            // Only ancestors are tested, never the starting object, so passing an application's
            // guid yields an enclosing application or Guid.Empty. The loop ends at a stub with an
            // empty parent guid.
            while (info.ParentObjectGuid != Guid.Empty)
            {
                info = APEnvironment.ObjectMgr.GetMetaObjectStub(nProj, info.ParentObjectGuid);
                if (typeof(IApplicationObject).IsAssignableFrom(info.ObjectType))
                {
                    return info.ObjectGuid;
                }
            }
            return Guid.Empty;
        }

        internal static IEnumerable<T> FindSubObjectsOfType<T>(int nProj, Guid gdParent) where T : class
        {
            var info = APEnvironment.ObjectMgr.GetMetaObjectStub(nProj, gdParent);
            foreach (var subguid in info.SubObjectGuids)
            {
                var subInfo = APEnvironment.ObjectMgr.GetMetaObjectStub(nProj, subguid);
                if (typeof(T).IsAssignableFrom(subInfo.ObjectType))
                {
                    var obj = APEnvironment.ObjectMgr.GetObjectToRead(nProj, subInfo.ObjectGuid);
                    // The pattern match skips a null read result and any loaded object that is not
                    // a T, even when its stub type matched.
                    if (obj?.Object is T t)
                        yield return t;
                }
            }
        }

        internal static Guid TypeGuid(Type t) => TypeGuidAttribute.FromType(t).Guid;

        internal static T Resolve<T>(int nProj, Guid gdObj)
        {
            var obj = APEnvironment.ObjectMgr.GetObjectToRead(nProj, gdObj);
            // Yields default(T), which is null for interface types, when the loaded object's
            // runtime type is not assignable to T.
            if (typeof(T).IsAssignableFrom(obj.Object.GetType()))
                return (T)obj.Object;
            return default(T);
        }

        internal static ILibManObject GetPoolLibMan(int nProj)
        {
            foreach (var guid in APEnvironment.ObjectMgr.GetAllObjects(nProj))
            {
                var stub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProj, guid);
                // Only a top-level object counts. The first match in GetAllObjects order is
                // returned, and null if none exists.
                if (stub.ParentObjectGuid == Guid.Empty && typeof(ILibManObject).IsAssignableFrom(stub.ObjectType))
                {
                    return Resolve<ILibManObject>(nProj, guid);
                }
            }
            return null;
        }

        internal static IEnumerable<Guid> GetAllApplications(int nProj)
        {
            foreach (var guid in APEnvironment.ObjectMgr.GetAllObjects(nProj))
            {
                var stub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProj, guid);
                if (typeof(IApplicationObject).IsAssignableFrom(stub.ObjectType))
                {
                    yield return guid;
                }
            }
        }
        #endregion
    }
}
