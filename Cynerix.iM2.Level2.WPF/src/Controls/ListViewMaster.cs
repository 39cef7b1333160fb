/*
 * A lookless WPF control that exposes three dependency properties, AcceptText, Title and Content,
 * for its template to bind to. The static constructor points the default style key at the
 * control's own type, so WPF looks up the style keyed by ListViewMaster instead of Control's. The
 * class holds no logic of its own, so all layout and behaviour come from that style.
 */
namespace Cynerix.iM2.Level2.WPF.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class ListViewMaster : Control
    {
        #region --- Properties ---

        /// <summary>
        /// Plain CLR wrapper over AcceptTextProperty; bindings and styles call SetValue on the
        /// dependency property directly, so code placed in this setter would not run for them.
        /// </summary>
        public string AcceptText
        {
            get { return (string)GetValue(AcceptTextProperty); }
            set { SetValue(AcceptTextProperty, value); }

        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }

        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Each property is registered with empty metadata, so it defaults to null and has no
        /// change callback or coercion.
        /// </summary>
        public static readonly DependencyProperty AcceptTextProperty = DependencyProperty.Register("AcceptText", typeof(string), typeof(ListViewMaster), new UIPropertyMetadata());
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(ListViewMaster), new UIPropertyMetadata());
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ListViewMaster), new UIPropertyMetadata());
        #endregion --- Properties ---

        #region --- Constructors ---

        /// <summary>
        /// Without this override the control would keep Control's default style key and render no
        /// template of its own.
        /// </summary>
        static ListViewMaster()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListViewMaster), new FrameworkPropertyMetadata(typeof(ListViewMaster)));
        }

        #endregion ListViewMaster()
    }
}
