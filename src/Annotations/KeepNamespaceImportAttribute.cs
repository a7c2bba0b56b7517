using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
    /// <summary>
    ///     Prevents "unused namespace using" warning for types in specific namespace.
    /// </summary>
    [Conditional("DEBUG")]
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct,
        AllowMultiple = true)]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        /// <inheritdoc />
        /// <param name="namespaceType">Any type in namespace to keep import.</param>
        public KeepNamespaceImportAttribute(Type namespaceType)
        {
            // The attribute is dropped from metadata in non-DEBUG builds, but its typeof argument
            // is still compiled, so the namespace import counts as used.
            NamespaceType = namespaceType;
        }

        /// <summary>
        ///     Gets any type in namespace to keep import.
        /// </summary>
        public Type NamespaceType { get; }
    }
}
