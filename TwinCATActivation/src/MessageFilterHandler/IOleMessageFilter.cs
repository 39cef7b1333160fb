/*
 * Declares the standard COM message filter interface so MessageFilter can be passed to
 * CoRegisterMessageFilter. PreserveSig returns each int result as a raw value instead of turning
 * it into an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace MessageFilterHandler
{
    [ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IOleMessageFilter
    {
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
