/*
 * Mutable record tying a target Type to a reflected MethodInfo, with a name and a description.
 */
using System;
using System.Reflection;

internal class MethodBinding
{
    internal Type TargetType { get; set; }

    internal MethodInfo Method { get; set; }

    internal string Name { get; set; }

    internal string Description { get; set; }
}
