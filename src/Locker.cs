/*
 * A plain on/off flag meant for using blocks: Create returns an inactive instance, Activate
 * switches it on and returns the same instance, and Dispose switches it off again.
 */
using System;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    internal class Locker: IDisposable
    {
        private Boolean _isActive;
        internal Boolean IsActive { get { return _isActive; } }
        private Locker()
        {
            _isActive = false;
        }

        public static Locker Create()
        {
            return new Locker();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            _isActive = false;
        }
        #endregion

        /// <summary>
        /// Returns this so a caller can write using (locker.Activate()) and have the flag reset
        /// when the block ends.
        /// </summary>
        public Locker Activate()
        {
            _isActive = true;
            return this;
        }
    }
}
