/*
 * Gives static access to the object manager and the engine through one lazily built DependencyBag.
 * The bag's constructor asks the component model to inject shared single-instance providers into
 * its attributed properties. Each property read then goes through the bag to that provider's
 * Value.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    internal static class APEnvironment
    {
        #region Static
        /// <summary>
        /// Lazy delays injection until the first property read. Its default thread-safe mode builds
        /// the bag only once, even when several threads make that first read together.
        /// </summary>
        private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

        #endregion
        #region Properties
        public static IObjectManager ObjectMgr => s_bag.Value.ObjectMgrProvider.Value;

        public static IEngine Engine => s_bag.Value.EngineProvider.Value;
        #endregion
    }

    internal class DependencyBag : IDependencyInjectable
    {
        #region Ctor
        public DependencyBag()
        {
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }
        #endregion
        #region Properties
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager13> ObjectMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }
        #endregion
        #region Methods
        public void InjectionComplete()
        {
        }
        #endregion
    }
}
