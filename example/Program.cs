/*
 * Runs the host's side as a console walk-through. It registers the object manager and engine as
 * single instances, then creates the provider and registers one InspectionRegistration backed by a
 * dictionary that Main keeps changing. It adds a library manager at the root of project 1 and
 * makes a series of commits through Commit, each printing the inspection properties from a fresh
 * stub. The registration enumerates the shared dictionary again each time it is read, so editing
 * it between commits is visible to later commits.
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

namespace Example
{
    /// <summary>
    /// Does the host's part: registers the object manager and engine, creates the provider, lets a
    /// calling plug-in register, and edits a library manager as a user would.
    /// </summary>
    internal static class Program
    {
        private const int ProjectHandle = 1;
        private static readonly ObjectManager s_objectMgr = new ObjectManager();
        private static readonly LibraryManager s_libMan = new LibraryManager();
        private static Guid s_libManGuid;

        private static void Main()
        {
            // ComponentModel only injects instances already in its list. A type with no match gets
            // a provider whose Value is null, so these registrations come before the provider is
            // created.
            ComponentModel.Singleton.RegisterSingleInstance(s_objectMgr);
            ComponentModel.Singleton.RegisterSingleInstance(new Engine());

            var provider = new LibManPropertiesProvider();
            var resolutions = new Dictionary<string, IFormattable> { ["Common"] = new Version(3, 5, 19, 0), ["Utilities"] = new Version(1, 2, 0, 0) };
            provider.RegisterPlaceholderProvider(new InspectionRegistration(resolutions));
            Console.WriteLine("Registered resolutions: " + string.Join(", ", resolutions.Select(kv => kv.Key + " -> " + kv.Value)));

            // No object has Guid.Empty, so Find returns null, no parent records this object, and
            // it sits at the root. The MetaObject constructor also sets s_libMan.MetaObject.
            s_libManGuid = s_objectMgr.AddObject(ProjectHandle, Guid.Empty, s_libMan);
            // Motion has no key in resolutions. The tests expect such a placeholder, like C there,
            // to get no entry.
            Commit("Added placeholder libraries Common, Utilities, Motion", () =>
            {
                s_libMan.AddPlaceholderLibrary("Common");
                s_libMan.AddPlaceholderLibrary("Utilities");
                s_libMan.AddPlaceholderLibrary("Motion");
            });
            resolutions["Common"] = new Version(3, 5, 20, 0);
            // The change is empty, but the commit still raises ObjectModified. That gives the
            // provider a chance to read the edited dictionary.
            Commit("Changed the registered resolution of Common to 3.5.20.0", () => { });
            Commit("Redirected Utilities", () => s_libMan.RedirectPlaceholder("Utilities"));
            Commit("Removed the placeholder library Common", () => s_libMan.RemovePlaceholderLibrary("Common"));

            provider.Dispose();
            Commit("Disposed the provider, added Common again", () => s_libMan.AddPlaceholderLibrary("Common"));
        }

        /// <summary>
        /// Opens the library manager, changes it and commits, then prints its inspection
        /// properties as the object manager holds them.
        /// </summary>
        private static void Commit(string step, Action change)
        {
            // This returns the stored MetaObject itself with IsToModify set, not a copy. The
            // change therefore acts on the live library manager.
            var mo = s_objectMgr.GetObjectToModify(ProjectHandle, s_libManGuid);
            change();
            // With commit true, ObjectModified runs synchronously, so every handler has finished
            // before the printout below.
            s_objectMgr.SetObject(mo, true, null);

            Console.WriteLine(step + ":");
            // The stub is a snapshot that clones each property through ICloneable, so a property
            // class without ICloneable would throw here.
            var properties = s_objectMgr.GetMetaObjectStub(ProjectHandle, s_libManGuid).Properties.OfType<ILibraryDependencyInspectionProperty>().ToList();
            if (properties.Count == 0)
                Console.WriteLine("  no inspection properties");
            foreach (var property in properties)
                Console.WriteLine("  " + property.GetType().Name + ": " + string.Join(", ", property.PlaceholderResolution.Select(kv => kv.Key + " -> " + kv.Value)));
        }
    }
}
