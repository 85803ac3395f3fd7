using System;

namespace QuavoRix
{
    /// <summary>
    /// Marks a parameter, field, property or return value that is never null (an annotation for
    /// code analysis; it has no effect at run time).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.ReturnValue | AttributeTargets.Method)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
