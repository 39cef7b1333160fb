// Stands in, for the interop files of 033 built here, for System.Runtime.InteropServices.TypeIdentifierAttribute.
// That attribute marks types embedded into a program (no-PIA): an assembly referencing this one could not see them.
// Declared in the interop's own namespace, this attribute takes its place, so the interop is an ordinary assembly.
using System;

namespace interopDsoFile
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute()
        {
        }

        public TypeIdentifierAttribute(string scope, string identifier)
        {
        }
    }
}
