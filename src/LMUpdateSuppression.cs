/*
 * Suspends language-model updates for the lifetime of a using block: the constructor begins
 * suppression when the engine implements IEngine5, and Dispose ends it.
 */
using System;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    internal class LMUpdateSuppression: IDisposable
    {
        private readonly IEngine5 _engine5;

        #region ctor

        internal LMUpdateSuppression()
        {
            _engine5 = APEnvironment.Engine as IEngine5;
            if (_engine5 != null)
            {
                _engine5.BeginSuppressUpdateLanguageModel();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // Ends suppression only if it is still active, so nothing is ended when the engine
            // lacks IEngine5 or suppression was already lifted.
            if (_engine5 != null && _engine5.IsUpdateLanguageModelSuppressed)
                _engine5.EndSuppressUpdateLanguageModel();
        }
        #endregion
    }
}
