namespace System.Runtime.CompilerServices;

/// <summary>Carries the default nullability of the annotated scope emitted by the compiler.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
#if !CYNERIX_CORE_NULLABLECONTEXT_PUBLIC_ACCESS
internal
#endif
sealed class NullableContextAttribute : Attribute
{
    /// <summary>The default nullability flag.</summary>
    public readonly byte Flag;

    /// <summary>Initializes a new instance of the <see cref="NullableContextAttribute" /> class with the specified nullability flag.</summary>
    /// <param name="Flag">The default nullability flag.</param>
    public NullableContextAttribute(byte Flag) => this.Flag = Flag;
}
