/*
 * Tests the provider against the in-memory object manager and engine. Each test creates its own
 * provider from an InspectionRegistration, edits its own library manager through Commit as the
 * host does, and then reads the resolutions from a snapshot stub. The tests check the registered
 * values written on the first commit, update suppression during the provider's commits, that a
 * second registration for one type is ignored, and that replaced, redirected and removed entries
 * are handled. They also check that nothing changes after Dispose, and that objects other than
 * library managers are left alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallingPlugin;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.LibraryDependencyInspection;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The provider's environment is fixed once per process, so all tests share one object manager
    /// and engine, run in this one class (not in parallel), and each uses its own project handle.
    /// </summary>
    public class LibManPropertiesProviderTests
    {
        private static readonly ObjectManager s_objectMgr = new ObjectManager();
        private static readonly Engine s_engine = new Engine();
        private static int s_lastProjectHandle;

        /// <summary>
        /// xUnit creates a new class instance for each test. This initializer therefore gives every
        /// test the next project handle (1, 2, 3, …), so tests never see each other's objects.
        /// </summary>
        private readonly int _proj = ++s_lastProjectHandle;
        private readonly LibraryManager _libMan = new LibraryManager();
        private readonly Guid _libManGuid;

        /// <summary>
        /// The static constructor runs before any instance exists, so both single instances are
        /// registered before any provider is created.
        /// </summary>
        static LibManPropertiesProviderTests()
        {
            ComponentModel.Singleton.RegisterSingleInstance(s_objectMgr);
            ComponentModel.Singleton.RegisterSingleInstance(s_engine);
        }

        public LibManPropertiesProviderTests()
        {
            _libManGuid = s_objectMgr.AddObject(_proj, Guid.Empty, _libMan);
        }

        private static LibManPropertiesProvider Provider(Dictionary<string, IFormattable> resolutions)
        {
            var provider = new LibManPropertiesProvider();
            provider.RegisterPlaceholderProvider(new InspectionRegistration(resolutions));
            return provider;
        }

        /// <summary>
        /// Opens the library manager, changes it and commits, as the host does.
        /// </summary>
        private void Commit(Action change)
        {
            var mo = s_objectMgr.GetObjectToModify(_proj, _libManGuid);
            change();
            s_objectMgr.SetObject(mo, true, null);
        }

        /// <summary>
        /// SingleOrDefault throws if the object holds more than one property. It gives null when
        /// the object holds none, which the removal test relies on.
        /// </summary>
        private IReadOnlyDictionary<string, string> Resolutions() => (s_objectMgr.GetMetaObjectStub(_proj, _libManGuid).Properties.SingleOrDefault() as ILibraryDependencyInspectionProperty)?.PlaceholderResolution;

        [Fact]
        public void FirstCommitAddsRegisteredResolutionsWithUpdatesSuppressed()
        {
            var suppressed = new List<bool>();
            // This records the suppression state at every ObjectModified event, whether the host
            // or the provider raised it.
            EventHandler<ObjectModifiedEventArgs> record = (s, e) => suppressed.Add(s_engine.IsUpdateLanguageModelSuppressed);
            using var provider = Provider(new() { ["A"] = new Version(1, 0), ["B"] = new Version(2, 1) });
            // This subscribes only after the provider exists. Handlers run in subscription order,
            // and the expected list puts the host's commit last.
            s_objectMgr.ObjectModified += record;
            Commit(() => { _libMan.AddPlaceholderLibrary("A"); _libMan.AddPlaceholderLibrary("B"); _libMan.AddPlaceholderLibrary("C"); });
            s_objectMgr.ObjectModified -= record;

            // Version(1, 0) is expected as "1.0" and Version(2, 1) as "2.1". C is missing because
            // it was never registered.
            Assert.Equal(new Dictionary<string, string> { ["A"] = "1.0", ["B"] = "2.1" }, Resolutions());
            // The provider's commits for A and B come first, then the host's own.
            Assert.Equal(new[] { true, true, false }, suppressed);
            // Each begin must have been matched by an end, bringing the count back to zero.
            Assert.False(s_engine.IsUpdateLanguageModelSuppressed);
        }

        [Fact]
        public void SecondRegistrationForTheSameTypeIsIgnored()
        {
            using var provider = Provider(new() { ["A"] = new Version(1, 0) });
            // The second registration names the same AttributeType, InspectionProperty. The
            // expected result keeps only the first registration's A at 1.0 and has no B.
            provider.RegisterPlaceholderProvider(new InspectionRegistration(new Dictionary<string, IFormattable> { ["A"] = new Version(9, 0), ["B"] = new Version(9, 0) }));
            Commit(() => { _libMan.AddPlaceholderLibrary("A"); _libMan.AddPlaceholderLibrary("B"); });

            Assert.Equal(new Dictionary<string, string> { ["A"] = "1.0" }, Resolutions());
        }

        [Fact]
        public void ChangedResolutionReplacesTheValueAndAnUnchangedOneOpensNothing()
        {
            var resolutions = new Dictionary<string, IFormattable> { ["A"] = new Version(1, 0) };
            var modified = 0;
            EventHandler<ObjectModifiedEventArgs> count = (s, e) => modified++;
            using var provider = Provider(resolutions);
            Commit(() => _libMan.AddPlaceholderLibrary("A"));
            s_objectMgr.ObjectModified += count;
            Commit(() => { });
            s_objectMgr.ObjectModified -= count;
            resolutions["A"] = new Version(1, 1);
            Commit(() => { });

            // Only the empty commit is counted. A count of 1 means that commit raised only its own
            // event, with no extra commit while the value was unchanged.
            Assert.Equal(1, modified);
            // SetNewResolution uses Dictionary.Add, which throws on an existing key. The expected
            // "1.1" therefore cannot come from adding on top of "1.0".
            Assert.Equal(new Dictionary<string, string> { ["A"] = "1.1" }, Resolutions());
        }

        [Fact]
        public void RedirectedAndRemovedPlaceholdersLoseTheirResolutionAndAnEmptyPropertyIsRemoved()
        {
            using var provider = Provider(new() { ["A"] = new Version(1, 0), ["B"] = new Version(2, 0), ["C"] = new Version(3, 0) });
            Commit(() => { _libMan.AddPlaceholderLibrary("A"); _libMan.AddPlaceholderLibrary("B"); _libMan.AddPlaceholderLibrary("C"); });
            // Library A still exists, but once it is redirected it is expected to lose its
            // resolution.
            Commit(() => _libMan.RedirectPlaceholder("A"));
            Assert.Equal(new Dictionary<string, string> { ["B"] = "2.0", ["C"] = "3.0" }, Resolutions());

            Commit(() => _libMan.RemovePlaceholderLibrary("B"));
            Assert.Equal(new Dictionary<string, string> { ["C"] = "3.0" }, Resolutions());

            Commit(() => _libMan.RemovePlaceholderLibrary("C"));
            // Null here means the snapshot holds no property at all: the emptied property is
            // expected to be removed, not left empty.
            Assert.Null(Resolutions());
        }

        [Fact]
        public void AfterDisposeACommitLeavesThePropertiesAsTheyWere()
        {
            // This provider is not in a using statement, so it can be disposed midway through the
            // test.
            var provider = Provider(new() { ["A"] = new Version(1, 0), ["B"] = new Version(2, 0) });
            Commit(() => _libMan.AddPlaceholderLibrary("A"));
            provider.Dispose();
            Commit(() => { _libMan.RemovePlaceholderLibrary("A"); _libMan.AddPlaceholderLibrary("B"); });

            // A keeps "1.0" although its library was removed, and B gets no entry although it is
            // registered.
            Assert.Equal(new Dictionary<string, string> { ["A"] = "1.0" }, Resolutions());
        }

        [Fact]
        public void GuardNotNullThrowsNamingTheParameterAndPassesAValue()
        {
            // A null value is expected to throw ArgumentNullException naming the given parameter,
            // and a non-null value to pass without throwing.
            Assert.Equal("value", Assert.Throws<ArgumentNullException>(() => Guard.NotNull<string>(null, "value")).ParamName);
            Guard.NotNull("x", "value");
        }

        private class PlainObject : IObject
        {
            public IMetaObject MetaObject { get; set; }
        }

        [Fact]
        public void AModifiedObjectThatIsNotALibraryManagerIsLeftAlone()
        {
            using var provider = Provider(new() { ["A"] = new Version(1, 0) });
            // The object is placed under the library manager, so AddObject also records it as a
            // sub-object there.
            var gd = s_objectMgr.AddObject(_proj, _libManGuid, new PlainObject());
            s_objectMgr.SetObject(s_objectMgr.GetObjectToModify(_proj, gd), true, null);

            // The committed object is not a library manager, so it is expected to gain no
            // property.
            Assert.Empty(s_objectMgr.GetMetaObjectStub(_proj, gd).Properties);
        }
    }
}
