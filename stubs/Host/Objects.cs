// Stand-in for the host program's object model: an in-memory object manager holding the objects
// of each project with their parent, children and properties. Only what the plug-in calls, plus
// AddObject by which the host fills a project.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    /// <summary>
    /// An object property; the object holds at most one per class, found by the class's TypeGuid.
    /// </summary>
    public interface IObjectProperty
    {
    }

    public interface IObject
    {
        IMetaObject MetaObject { get; set; }
    }

    public interface IMetaObject
    {
        IObject Object { get; }

        bool IsToModify { get; }

        void AddProperty(IObjectProperty property);

        IObjectProperty GetProperty(Guid typeGuid);

        void RemoveProperty(Guid typeGuid);
    }

    public interface IMetaObjectStub
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        Guid ParentObjectGuid { get; }

        Type ObjectType { get; }

        Guid[] SubObjectGuids { get; }

        IObjectProperty[] Properties { get; }

        IObjectProperty GetProperty(Guid typeGuid);
    }

    public class ObjectModifiedEventArgs : EventArgs
    {
        public ObjectModifiedEventArgs(int projectHandle, Guid objectGuid)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }

        public Guid ObjectGuid { get; }
    }

    public interface IObjectManager
    {
        event EventHandler<ObjectModifiedEventArgs> ObjectModified;

        IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);

        IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);

        IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid);

        void SetObject(IMetaObject metaObject, bool commit, object tag);

        bool IsObjectToModify(IMetaObject metaObject);

        Guid[] GetAllObjects(int nProjectHandle);
    }

    public interface IObjectManager13 : IObjectManager
    {
    }

    /// <summary>
    /// One object with its place in the project and its properties; the object to read and the
    /// object to modify are this same instance, a stub is a snapshot of it.
    /// </summary>
    internal class MetaObject : IMetaObject, IMetaObjectStub
    {
        private readonly List<IObjectProperty> _properties = new List<IObjectProperty>();
        private readonly List<Guid> _subObjectGuids = new List<Guid>();

        internal MetaObject(int projectHandle, Guid objectGuid, Guid parentObjectGuid, IObject obj)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
            ParentObjectGuid = parentObjectGuid;
            Object = obj;
            obj.MetaObject = this;
        }

        /// <summary>
        /// The snapshot holds copies of the properties, which must be ICloneable, so changes to
        /// them are not committed.
        /// </summary>
        private MetaObject(MetaObject original)
        {
            ProjectHandle = original.ProjectHandle;
            ObjectGuid = original.ObjectGuid;
            ParentObjectGuid = original.ParentObjectGuid;
            Object = original.Object;
            _subObjectGuids.AddRange(original._subObjectGuids);
            _properties.AddRange(original._properties.Select(p => (IObjectProperty)((ICloneable)p).Clone()));
        }

        public int ProjectHandle { get; }

        public Guid ObjectGuid { get; }

        public Guid ParentObjectGuid { get; }

        public IObject Object { get; }

        public Type ObjectType => Object.GetType();

        public Guid[] SubObjectGuids => _subObjectGuids.ToArray();

        public IObjectProperty[] Properties => _properties.ToArray();

        public bool IsToModify { get; internal set; }

        public void AddProperty(IObjectProperty property) => _properties.Add(property);

        public IObjectProperty GetProperty(Guid typeGuid) => _properties.FirstOrDefault(p => TypeGuidAttribute.FromType(p.GetType()).Guid == typeGuid);

        public void RemoveProperty(Guid typeGuid) => _properties.Remove(GetProperty(typeGuid));

        internal void AddSubObject(Guid objectGuid) => _subObjectGuids.Add(objectGuid);

        internal MetaObject Snapshot() => new MetaObject(this);
    }

    public class ObjectManager : IObjectManager13
    {
        private readonly List<MetaObject> _objects = new List<MetaObject>();

        public event EventHandler<ObjectModifiedEventArgs> ObjectModified;

        /// <summary>
        /// Adds an object to the project below the given parent (Guid.Empty: at the root) and
        /// returns its new guid.
        /// </summary>
        public Guid AddObject(int nProjectHandle, Guid parentObjectGuid, IObject obj)
        {
            var mo = new MetaObject(nProjectHandle, Guid.NewGuid(), parentObjectGuid, obj);
            Find(nProjectHandle, parentObjectGuid)?.AddSubObject(mo.ObjectGuid);
            _objects.Add(mo);
            return mo.ObjectGuid;
        }

        public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid) => Find(nProjectHandle, objectGuid)?.Snapshot();

        public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid) => Find(nProjectHandle, objectGuid);

        public IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid)
        {
            var mo = Find(nProjectHandle, objectGuid);
            if (mo != null)
                mo.IsToModify = true;
            return mo;
        }

        /// <summary>
        /// Ends the modification; a commit raises ObjectModified for the object at once.
        /// </summary>
        public void SetObject(IMetaObject metaObject, bool commit, object tag)
        {
            var mo = (MetaObject)metaObject;
            mo.IsToModify = false;
            if (commit)
                ObjectModified?.Invoke(this, new ObjectModifiedEventArgs(mo.ProjectHandle, mo.ObjectGuid));
        }

        public bool IsObjectToModify(IMetaObject metaObject) => metaObject.IsToModify;

        public Guid[] GetAllObjects(int nProjectHandle) => _objects.Where(o => o.ProjectHandle == nProjectHandle).Select(o => o.ObjectGuid).ToArray();

        private MetaObject Find(int nProjectHandle, Guid objectGuid) => _objects.FirstOrDefault(o => o.ProjectHandle == nProjectHandle && o.ObjectGuid == objectGuid);
    }
}
