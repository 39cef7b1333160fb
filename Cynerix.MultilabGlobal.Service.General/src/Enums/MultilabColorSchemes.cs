/*
 * Color schemes: dark is 0 and so the default, light 1.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum MultilabColorSchemes
    {
        ColorSchemeDark,
        ColorSchemeLight
    }
}
