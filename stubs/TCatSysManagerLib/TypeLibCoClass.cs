// Stand-in for the TcSysManager coclass of the hand-written TwinCAT interop (namespace TCatSysManagerTypeLib), which
// 023, 024, 031 and 032 create with `new TcSysManager()`; the interop holds only the interfaces.
namespace TCatSysManagerTypeLib
{
    public class TcSysManager : TCatSysManagerLib.TcSysManager
    {
    }
}
