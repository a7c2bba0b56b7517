using System;

namespace Foundation.Annotations
{
    /// <summary>
    ///     Force build system to include a reference to assembly even if there is no apparent dependency
    ///     from the point of language.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Assembly,
        AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        /// <inheritdoc />
        /// <param name="forcedType">Dummy type to force reference of assembly containing the type.</param>
        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            // Only the assembly that holds this type matters. Naming the type in the attribute's
            // typeof argument is what makes the compiler keep that assembly reference.
            ForcedType = forcedType;
        }

        /// <summary>
        ///     Gets dummy type to force reference of assembly containing this type.
        /// </summary>
        public Type ForcedType { get; }
    }
}
