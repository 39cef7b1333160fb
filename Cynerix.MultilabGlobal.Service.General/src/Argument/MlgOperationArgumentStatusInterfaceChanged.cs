/*
 * Argument carrying one StatusInterface snapshot, with no place attached.
 */
using Cynerix.MultilabGlobal.Service.General.Status;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentStatusInterfaceChanged : MlgOperationArgumentBase
    {
        public StatusInterface Status { get; set; }
    }
}
