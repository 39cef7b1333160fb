/*
 * Carries no data beyond what MlgOperationArgumentBase provides.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentScanEthercat : MlgOperationArgumentBase
    {
    }
}
