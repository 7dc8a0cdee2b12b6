// Stand-in for the host program's component attributes.
using System;

namespace PELTELOR.ElreVia.Core.Components
{
    /// <summary>
    /// Identifies a class, e.g. the type of an object property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string guid)
        {
            Guid = Guid.Parse(guid);
        }

        public Guid Guid { get; }

        public static TypeGuidAttribute FromType(Type t) => (TypeGuidAttribute)GetCustomAttribute(t, typeof(TypeGuidAttribute));
    }

    /// <summary>
    /// Names the interface under which the host offers a component to other plug-ins.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SystemInterfaceAttribute : Attribute
    {
        public SystemInterfaceAttribute(string interfaceName)
        {
        }
    }
}
