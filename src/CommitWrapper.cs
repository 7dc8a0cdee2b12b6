/*
 * Scopes an edit of an object that is already open for modification. Construction rejects a null
 * object, or one whose meta object is not marked for modification. Dispose hands the meta object
 * back through SetObject with the Commit flag, which starts as true.
 */
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    internal class CommitWrapper: IDisposable
    {
        public CommitWrapper(IObject o)
        {
            if (o == null)
                throw new ArgumentNullException("o");

            if (o.MetaObject == null || !APEnvironment.ObjectMgr.IsObjectToModify(o.MetaObject))
                throw new ArgumentException("CommitWrapper");

            m_mo = o.MetaObject;

            Commit = true;
        }


        public CommitWrapper(IMetaObject mo)
            : this(mo.Object)
        {

        }

        /// <summary>
        /// Set to false before disposal to pass false to SetObject instead.
        /// </summary>
        internal Boolean Commit { get; set; }

        #region IDisposable Members
        private readonly IMetaObject m_mo;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            APEnvironment.ObjectMgr.SetObject(m_mo, Commit, null);
        }
        #endregion
    }
}
