// Stand-in for the host program's library manager object: it holds placeholder libraries and the
// names of redirected placeholders, which the host adds, removes and redirects.
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LibManObject
{
    public interface ILibManItem
    {
    }

    public interface IPlaceholderLibManItem : ILibManItem
    {
        string PlaceholderName { get; }
    }

    public interface IPlaceholderRedirection
    {
        string[] GetRedirectedPlaceholderNames();
    }

    public interface ILibManObject : IObject
    {
        ILibManItem[] GetAllLibraries(bool bRecursive);
    }

    public interface ILibManObject5 : ILibManObject
    {
        IPlaceholderRedirection PlaceholderRedirection { get; }
    }

    internal class PlaceholderLibManItem : IPlaceholderLibManItem
    {
        internal PlaceholderLibManItem(string placeholderName)
        {
            PlaceholderName = placeholderName;
        }

        public string PlaceholderName { get; }
    }

    public class LibraryManager : ILibManObject5, IPlaceholderRedirection
    {
        private readonly List<ILibManItem> _libraries = new List<ILibManItem>();
        private readonly HashSet<string> _redirectedPlaceholders = new HashSet<string>();

        public IMetaObject MetaObject { get; set; }

        public IPlaceholderRedirection PlaceholderRedirection => this;

        public void AddPlaceholderLibrary(string placeholderName) => _libraries.Add(new PlaceholderLibManItem(placeholderName));

        public void RemovePlaceholderLibrary(string placeholderName) => _libraries.RemoveAll(lmi => lmi is IPlaceholderLibManItem plmi && plmi.PlaceholderName == placeholderName);

        public void RedirectPlaceholder(string placeholderName) => _redirectedPlaceholders.Add(placeholderName);

        /// <summary>
        /// The stand-in holds no nested libraries, so bRecursive changes nothing.
        /// </summary>
        public ILibManItem[] GetAllLibraries(bool bRecursive) => _libraries.ToArray();

        public string[] GetRedirectedPlaceholderNames() => _redirectedPlaceholders.ToArray();
    }
}
