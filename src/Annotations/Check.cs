using System;

namespace Foundation.Annotations
{
    /// <summary>
    ///     Argument checks; each returns the checked value, so it can be called as
    ///     <c>Check.NotNull(value, name)</c> or <c>value.NotNull(name)</c>.
    /// </summary>
    internal static class Check
    {
        public static T NotNull<T>([ValidatedNotNull] this T value, string parameterName)
            where T : class
        {
            ArgumentNullException.ThrowIfNull(value, parameterName);
            return value;
        }

        public static string NotEmpty([ValidatedNotNull] this string value, string parameterName)
        {
            ArgumentException.ThrowIfNullOrEmpty(value, parameterName);
            return value;
        }
    }
}
