namespace System.Runtime.CompilerServices;

/// <summary>Indicates that the specified module contains code that was compiled with a version of the C# compiler that supports certain ref safety rules.</summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
#if !CYNERIX_CORE_REFSAFETYRULES_PUBLIC_ACCESS
internal
#endif
sealed class RefSafetyRulesAttribute : Attribute
{
    /// <summary>The version of the ref safety rules.</summary>
    public readonly int Version;

    /// <summary>Initializes a new instance of the <see cref="RefSafetyRulesAttribute" /> class with the specified version.</summary>
    /// <param name="version">The version of the safety rules.</param>
    public RefSafetyRulesAttribute(int version) => Version = version;
}
