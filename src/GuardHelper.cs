using System;

namespace PELTELOR.ElreVia.LibraryDependencyInspection
{
    public sealed class ValidatedNotNullAttribute : Attribute { }

    public static class Guard
    {
        // Every one of these methods informs FxCop where a value has been validated
        public static void NotNull<T>([ValidatedNotNull] this T value, string name) where T : class { if (value == null) throw new ArgumentNullException(name); }
    }
}
