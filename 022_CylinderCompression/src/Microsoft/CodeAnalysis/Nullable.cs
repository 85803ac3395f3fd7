/*
 * Declares internal attribute types under the standard namespaces for nullable annotations and
 * ref-safety rules, each holding only the values passed to its constructor.
 */
namespace Microsoft.CodeAnalysis
{
#pragma warning disable 0436
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }

}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single flag is wrapped in a one-element array so readers of NullableFlags always see
        /// an array.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            this.NullableFlags = new byte[]
            {
                flag
            };
        }

        public NullableAttribute(byte[] flags)
        {
            // The caller's array is kept itself, not copied, so later changes to it show here.
            this.NullableFlags = flags;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte flag)
        {
            this.Flag = flag;
        }
    }

 

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }

#pragma warning restore 0436
}
