using System;

namespace Foundation.Annotations
{
    /// <summary>
    ///     Indicates that the value of marked parameter will never be null after attribute call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
