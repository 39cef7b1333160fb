/*
 * Keeps several child controls stacked in one space and shows one at a time. Each added child is
 * docked to fill, deactivated and hidden. Show and the Selected property switch the visible child
 * and deactivate the previous one, and Selected also asks ControlManager to activate the new one.
 * Children that implement ICloackablePart are cloaked and uncloaked instead of having Visible
 * changed. Activate and Deactivate pass the workspace's own activation on to the selected child,
 * set m_activated and raise ActivationChanged.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace DeployAgent.Utils.Windows.Forms
{
    public class DeckWorkspace : UserControl, IControlVisualizer, ISmartPart
    {
        public DeckWorkspace()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Deactivate runs before the handlers are cleared, so subscribers still get one
                // last ActivationChanged. Swapping these steps would drop that notification.
                Deactivate();

                ActivationChanged = null;

                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }

            base.Dispose(disposing);
        }

        #region Designer Code

        private IContainer components;

#pragma warning disable IDE1006 // Naming Styles
        private void InitializeComponent()
#pragma warning restore IDE1006 // Naming Styles
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlAdded += this.DeckWorkspace_ControlAdded;
            this.ControlRemoved += this.DeckWorkspace_ControlRemoved;
        }

        /// <summary>
        /// A removed child is undocked and deactivated. If it was the shown child, the selection is
        /// cleared so m_selected does not keep a control that has left the workspace.
        /// </summary>
        private void DeckWorkspace_ControlRemoved(object sender, ControlEventArgs e)
        {
            Control child = e.Control;
            if (child != null)
            {
                child.Dock = DockStyle.None;
                ControlManager.RequestDeactivate(child);

                if (m_selected == child)
                {
                    m_selected = null;
                }
            }
        }

        /// <summary>
        /// New children start hidden and inactive, so adding a control does not change which child
        /// is shown.
        /// </summary>
        private void DeckWorkspace_ControlAdded(object sender, ControlEventArgs e)
        {
            Control child = ControlManager.GetChild(this, e.Control);
            if (child != null)
            {
                child.Dock = DockStyle.Fill;
                ControlManager.RequestDeactivate(child);

                Hide(child);
            }
        }

        #endregion

        #region Properties
        private Control m_selected;
        public Control Selected
        {
            [DebuggerHidden]
            get { return m_selected; }
            // Show switches the visible child but does not activate it, so the setter requests
            // activation for whatever Show left in m_selected.
            set 
            {
                var child = ControlManager.GetChild(this, value);
                Show(child);
                ControlManager.RequestActivate(m_selected);
            }
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Null hides the current child and leaves nothing selected. A control that GetChild cannot
        /// map to a child throws ArgumentException, and choosing the child already shown does
        /// nothing.
        /// </summary>
        public void Show(System.Windows.Forms.Control control)
        {
            var child = ControlManager.GetChild(this, control);
            if (control != null && child == null)
            {
                throw new System.ArgumentException("control " + control.Name + " is not a child of " + this.Name);
            }

            if (m_selected != child)
            {
                if (m_selected != null)
                {
                    // Hide clears m_selected when given the selected child, so it is deactivated
                    // first while it is still referenced.
                    ControlManager.RequestDeactivate(m_selected);
                    Hide(m_selected);
                }

                m_selected = child;
                if (m_selected != null)
                {
                    m_selected.BringToFront();
                    // A cloaked part is only uncloaked, and Visible is set only for parts that
                    // were not cloaked.
                    if (m_selected is ICloackablePart && (m_selected as ICloackablePart).Cloack)
                    {
                        (m_selected as ICloackablePart).Cloack = false;
                        return;
                    }
                    if (!m_selected.Visible)
                    {
                        m_selected.Visible = true;
                    }
                }
            }
        }

        public void Hide(System.Windows.Forms.Control control)
        {
            if (control != null)
            {
                var child = ControlManager.GetChild(this, control);

                if (child == null)
                {
                    throw new System.ArgumentException("control " + control.Name + " is not a child of " + this.Name);
                }

                if (m_selected == child)
                {
                    m_selected = null;
                }

                child.SendToBack();
                // An uncloaked ICloackablePart is cloaked instead of hidden. A part that is
                // already cloaked falls through and has Visible cleared.
                if (child is ICloackablePart && !(child as ICloackablePart).Cloack)
                {
                    (child as ICloackablePart).Cloack = true;
                    return;
                }
                if (child.Visible)
                {
                    child.Visible = false;
                }
            }
        }

        /// <summary>
        /// An override that returns false vetoes the change, and Activate then leaves m_activated
        /// and the event alone.
        /// </summary>
        protected virtual bool OnActivate()
        {
            if (m_selected != null)
            {
                ControlManager.RequestActivate(m_selected);
            }
            return true;
        }

        protected virtual bool OnDeactivate()
        {
            if (m_selected != null)
            {
                ControlManager.RequestDeactivate(m_selected);
            }

            return true;
        }
        #endregion

        #region IControlVisualizer Members
        private bool m_activated;
        #region ISmartPart Properties
        [DebuggerHidden]
        public bool IsActivated
        {
            get
            {
                return m_activated;
            }
        }
        #endregion

        #region ISmartPart Methods
        public void Activate()
        {
            if (OnActivate())
            {
                m_activated = true;
                RaiseActivationChanged(System.EventArgs.Empty);
            }
        }

        public void Deactivate()
        {
            if (OnDeactivate())
            {
                m_activated = false;
                RaiseActivationChanged(System.EventArgs.Empty);
            }
        }
        #endregion

        #region ISmartPart Events
        public event System.EventHandler ActivationChanged;
        #endregion

        #region ISmartPart Protected Methods
        protected virtual void RaiseActivationChanged(System.EventArgs e)
        {
            // Copying the delegate first keeps a handler removed after the null check from causing
            // a null call.
            var handler = ActivationChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
        #endregion
    }
}
