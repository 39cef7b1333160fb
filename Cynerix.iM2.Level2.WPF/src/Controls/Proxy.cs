/*
 * Invisible element that relays a value from its In property to its Out property for bindings.
 * Setting In copies the value to Out only when Out carries a binding. When Out takes a non-local
 * value that differs from In, Out is queued to be reset to In, so In prevails.
 */
namespace Cynerix.iM2.Level2.WPF.Controls
{
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Threading;
    public class Proxy : FrameworkElement
    {
        public static readonly DependencyProperty InProperty;
        public static readonly DependencyProperty OutProperty;
        public Proxy()
        {
            // Hidden so the element is never drawn; it exists only to host bindings.
            this.Visibility = Visibility.Hidden;
        }
        static Proxy()
        {
            var inPropertyMetadata = new FrameworkPropertyMetadata((p, args) =>
            {
                // Without a binding on Out the copy is skipped, so an unbound Out never receives a
                // local value from In.
                if (BindingOperations.GetBinding(p, Proxy.OutProperty) != null)
                {
                    (p as Proxy).Out = args.NewValue;
                }
            })
            {
                BindsTwoWayByDefault = false,
#pragma warning disable CS0612
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
#pragma warning restore CS0612
            };
            Proxy.InProperty = DependencyProperty.Register(
                nameof(Proxy.In),
                typeof(object),
                typeof(Proxy),
                inPropertyMetadata
            );
            var outPropertyMetadata = new FrameworkPropertyMetadata((p, args) =>
            {
                // Values whose base source is Local are kept as they are; only values from other
                // sources are checked against In.
                if (DependencyPropertyHelper.GetValueSource(p, args.Property).BaseValueSource != BaseValueSource.Local)
                {
                    var proxy = p as Proxy;
                    var declared = proxy.In;
                    // Reference comparison: equal value types boxed separately still count as
                    // different.
                    if (args.NewValue != declared)
                    {
                        // Deferred at DataBind priority instead of being set inside this change
                        // callback; the lambda reads In when it runs, not when it is queued.
                        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.DataBind, new System.Action(() => { proxy.Out = proxy.In; }));
                    }
                }
            })
            {
                BindsTwoWayByDefault = true,
#pragma warning disable CS0612
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
#pragma warning restore CS0612
            };
            Proxy.OutProperty = DependencyProperty.Register(
                nameof(Proxy.Out),
                typeof(object),
                typeof(Proxy),
                outPropertyMetadata
            );
        }
        public object In
        {
            get { return this.GetValue(Proxy.InProperty); }
            set { this.SetValue(Proxy.InProperty, value); }
        }
        public object Out
        {
            get { return this.GetValue(Proxy.OutProperty); }
            set { this.SetValue(Proxy.OutProperty, value); }
        }
    }
}
