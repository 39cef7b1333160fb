/*
 * Empty model deriving from ModelBase, with no members of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelEquationEditor : Base.ModelBase
    {
    }
}
