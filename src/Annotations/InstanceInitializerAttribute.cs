using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
    /// <summary>
    ///     Indicates that the code should be instrumented to validate the correct initialization in constructors.
    ///     This attribute should only be applied to methods which make constructed object valid.
    /// </summary>
    [Conditional("DEBUG")]
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
    }
}
