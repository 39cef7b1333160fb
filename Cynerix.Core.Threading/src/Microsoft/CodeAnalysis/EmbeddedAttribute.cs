namespace Microsoft.CodeAnalysis;

/// <summary>
/// Indicates that code should be compiled into the assembly.
/// </summary>
#if !CYNERIX_CORE_CODEANALYSIS_PUBLIC_ACCESS
internal
#endif
sealed class EmbeddedAttribute : Attribute { }
