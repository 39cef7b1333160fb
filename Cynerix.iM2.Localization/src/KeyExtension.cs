using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace Cynerix.iM2.Localization
{
    /// <summary>
    /// {l:Key Name} in XAML: the translated text of the key. Targets are remembered (weakly) so that
    /// LocalizationManager.UpdateValues can put in the texts of a new culture.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class KeyExtension : MarkupExtension
    {
        private static readonly List<Tuple<WeakReference, DependencyProperty, string>> Targets =
            new List<Tuple<WeakReference, DependencyProperty, string>>();

        public KeyExtension()
        {
        }

        public KeyExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            DependencyObject targetObject = target?.TargetObject as DependencyObject;
            DependencyProperty targetProperty = target?.TargetProperty as DependencyProperty;
            if (targetObject != null && targetProperty != null)
            {
                lock (Targets)
                {
                    Targets.Add(Tuple.Create(new WeakReference(targetObject), targetProperty, Key));
                }
            }

            return LocalizationManager.GetTranslatedText(Key);
        }

        internal static void UpdateTargets()
        {
            lock (Targets)
            {
                Targets.RemoveAll(t => !t.Item1.IsAlive);
                foreach (Tuple<WeakReference, DependencyProperty, string> t in Targets)
                {
                    DependencyObject targetObject = t.Item1.Target as DependencyObject;
                    if (targetObject == null)
                        continue;

                    SetText(targetObject, t.Item2, LocalizationManager.GetTranslatedText(t.Item3));
                }
            }
        }

        private static void SetText(DependencyObject targetObject, DependencyProperty property, string text)
        {
            targetObject.Dispatcher.Invoke(new Action(() => targetObject.SetValue(property, text)));
        }
    }
}
