namespace System.Runtime.CompilerServices;

/// <summary>
/// Marks a parameter which must refer to a readable location (ref readonly parameter).
/// </summary>
#if !CYNERIX_CORE_CODEANALYSIS_PUBLIC_ACCESS
    internal
#endif
    sealed class RequiresLocationAttribute : Attribute { }
