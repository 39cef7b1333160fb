/*
 * Empty model that only inherits the base context capture and initialization.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.iM2.Localization;


namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelValuePropertyEditor : ModelBase
    {

    }
}
