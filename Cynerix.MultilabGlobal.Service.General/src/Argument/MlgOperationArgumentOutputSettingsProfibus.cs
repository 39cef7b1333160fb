/*
 * Profibus variant that adds nothing to the inherited output settings; only the type itself
 * differs.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentOutputSettingsProfibus : MlgOperationArgumentOutputSettings
    { }
}
