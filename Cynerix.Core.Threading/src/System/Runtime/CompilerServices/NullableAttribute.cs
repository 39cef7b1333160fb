namespace System.Runtime.CompilerServices;

/// <summary>Carries the nullability annotations of a type reference emitted by the compiler.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
#if !CYNERIX_CORE_NULLABLECONTEXT_PUBLIC_ACCESS
internal
#endif
sealed class NullableAttribute : Attribute
{
    /// <summary>The nullability flags.</summary>
    public readonly byte[] NullableFlags;

    /// <summary>Initializes a new instance of the <see cref="NullableAttribute" /> class with a single nullability flag.</summary>
    /// <param name="Flag">The nullability flag.</param>
    public NullableAttribute(byte Flag) => NullableFlags = new[] { Flag };

    /// <summary>Initializes a new instance of the <see cref="NullableAttribute" /> class with the specified nullability flags.</summary>
    /// <param name="NullableFlags">The nullability flags.</param>
    public NullableAttribute(byte[] NullableFlags) => this.NullableFlags = NullableFlags;
}
