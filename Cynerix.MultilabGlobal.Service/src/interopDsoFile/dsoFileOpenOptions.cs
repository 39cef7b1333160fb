/*
 * Options for _OleDocumentProperties.Open, where each nonzero value is a distinct single bit (1,
 * 2, 4, 8), so values can be combined.
 */
namespace interopDsoFile
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("58968145-CF00-4341-995F-2EE093F6ABA3", "interopDsoFile.dsoFileOpenOptions")]
    public enum dsoFileOpenOptions
    {
        dsoOptionDefault = 0,
        dsoOptionDontAutoCreate = 4,
        dsoOptionOnlyOpenOLEFiles = 1,
        dsoOptionOpenReadOnlyIfNoWriteAccess = 2,
        dsoOptionUseMBCStringsForNewSets = 8
    }
}
