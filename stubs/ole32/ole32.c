/* Stand-in for Windows' Ole32.dll CoRegisterMessageFilter, which Mono on Linux lacks (MessageFilterHandler.MessageFilter
   P/Invokes it; Mono maps "Ole32.dll" here through the <dllmap> in the program's exe.config). There is no COM server
   here whose busy calls a message filter would retry, so the registration is accepted (S_OK) and no earlier filter
   is reported. Built into libole32stub.so by ole32.targets. */
int CoRegisterMessageFilter(void *newFilter, void **oldFilter)
{
    (void)newFilter;
    if (oldFilter)
        *oldFilter = 0;
    return 0;
}
