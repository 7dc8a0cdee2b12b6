// Stand-in for the host program's component model: injects the single instances that the host
// registered into properties marked [InjectSingleInstance].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PELTELOR.ElreVia.Core.ComponentModel
{
    public interface IDependencyInjectable
    {
        void InjectionComplete();
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectSingleInstanceAttribute : Attribute
    {
        public bool Shared { get; set; }
    }

    public interface ISharedSingleInstanceProvider<T>
    {
        T Value { get; }
    }

    public class ComponentModel
    {
        private readonly List<object> _singleInstances = new List<object>();

        public static ComponentModel Singleton { get; } = new ComponentModel();

        /// <summary>
        /// The host registers its single instances (object manager, engine) before plug-ins use them.
        /// </summary>
        public void RegisterSingleInstance(object instance) => _singleInstances.Add(instance);

        /// <summary>
        /// Sets each [InjectSingleInstance] property of type ISharedSingleInstanceProvider&lt;T&gt; to a
        /// provider of the registered instance that is a T, then calls InjectionComplete.
        /// </summary>
        public void InjectDependencies(object o, Type type)
        {
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (property.GetCustomAttribute<InjectSingleInstanceAttribute>() == null)
                    continue;
                var t = property.PropertyType.GetGenericArguments()[0];
                var instance = _singleInstances.FirstOrDefault(t.IsInstanceOfType);
                property.SetValue(o, Activator.CreateInstance(typeof(SingleInstanceProvider<>).MakeGenericType(t), instance));
            }
            (o as IDependencyInjectable)?.InjectionComplete();
        }

        private class SingleInstanceProvider<T> : ISharedSingleInstanceProvider<T>
        {
            public SingleInstanceProvider(T value)
            {
                Value = value;
            }

            public T Value { get; }
        }
    }
}
