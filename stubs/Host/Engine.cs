// Stand-in for the host program's engine: only what the plug-in calls, plus tracking whether
// language model updates are suppressed.
namespace PELTELOR.ElreVia.Core
{
    public interface IEngine
    {
    }

    public interface IEngine5 : IEngine
    {
        void BeginSuppressUpdateLanguageModel();

        void EndSuppressUpdateLanguageModel();

        bool IsUpdateLanguageModelSuppressed { get; }
    }

    /// <summary>
    /// Counts nested suppressions; updates are suppressed while any is open.
    /// </summary>
    public class Engine : IEngine5
    {
        private int _suppressions;

        public void BeginSuppressUpdateLanguageModel() => _suppressions++;

        public void EndSuppressUpdateLanguageModel() => _suppressions--;

        public bool IsUpdateLanguageModelSuppressed => _suppressions > 0;
    }
}
