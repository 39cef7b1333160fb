/*
 * WinForms TabControl used as a workspace: each page added is docked to fill and hooked to Enter
 * and Leave, which ask ControlManager to activate or deactivate the page and toggle its visibility
 * or cloak state. Show and Hide select or deselect the tab that contains a given control, found by
 * walking the control's parent chain. Activate and Deactivate forward to the selected tab through
 * OnActivate and OnDeactivate, then update IsActivated and raise ActivationChanged.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

using System.Diagnostics.CodeAnalysis;

namespace DeployAgent.Utils.Windows.Forms
{
	/// <summary>
	/// Provides a TabControl with IControlVisualizer and ISmartPart implementations.
	/// </summary>
	public class TabWorkspace : TabControl, IControlVisualizer, ISmartPart
	{
		/// <summary>
		/// While true, the next tabPage_Enter skips the activate request once and clears the flag.
		/// </summary>
		private bool m_editing;
		private bool m_activated;

		private System.ComponentModel.IContainer components;

		public TabWorkspace() : base()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Deactivating first sends a deactivate request for the selected tab and raises
				// ActivationChanged while handlers are still attached.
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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ControlAdded += new ControlEventHandler(TabWorkspace_ControlAdded);
			this.ControlRemoved += new ControlEventHandler(TabWorkspace_ControlRemoved);
		}

		#region Event Handling

		/// <summary>
		/// Reverses the ControlAdded setup so a removed page no longer reacts to focus changes.
		/// </summary>
		private void TabWorkspace_ControlRemoved(object sender, ControlEventArgs e)
		{
			TabPage tabPage = GetTabPage(e.Control);
			if (tabPage != null)
			{
				tabPage.Dock = DockStyle.None;
				ControlManager.RequestDeactivate(tabPage);
				tabPage.Enter -= new EventHandler(tabPage_Enter);
				tabPage.Leave -= new EventHandler(tabPage_Leave);
			}
		}

		private void TabWorkspace_ControlAdded(object sender, ControlEventArgs e)
		{
			TabPage tabPage = GetTabPage(e.Control);
			if (tabPage != null)
			{
				tabPage.Dock = DockStyle.Fill;
				// New pages start deactivated and are activated only when entered.
				ControlManager.RequestDeactivate(tabPage);
				tabPage.Enter += new EventHandler(tabPage_Enter);
				tabPage.Leave += new EventHandler(tabPage_Leave);
			}
		}

		private void tabPage_Leave(object sender, EventArgs e)
		{
			TabPage tabPage = sender as TabPage;

			if (tabPage != null)
			{
				ControlManager.RequestDeactivate(tabPage);

				// On leave, a cloakable page that is not yet cloaked is only cloaked and keeps its
				// visibility; any other page is hidden.
				if ((tabPage is ICloackablePart) && (!(tabPage as ICloackablePart).Cloack))
				{
					(tabPage as ICloackablePart).Cloack = true;
					return;
				}

				if (tabPage.Visible)
				{
					tabPage.Visible = false;
				}
			}
		}

		private void tabPage_Enter(object sender, EventArgs e)
		{
			TabPage tabPage = sender as TabPage;

			if (tabPage != null)
			{
				if (!m_editing)
				{
					ControlManager.RequestActivate(tabPage);
				}
				else
				{
					m_editing = false;
				}

				// On enter, a cloaked page is only uncloaked; otherwise a hidden page is made
				// visible again, which is how a page hidden on leave reappears.
				if ((tabPage is ICloackablePart) && (tabPage as ICloackablePart).Cloack)
				{
					(tabPage as ICloackablePart).Cloack = false;
					return;
				}

				if (!tabPage.Visible)
				{
					tabPage.Visible = true;
				}
			}
		}

		/// <summary>
		/// Returns the page that is the control itself or one of its ancestors by walking Parent
		/// from the control once per page, or null for a control outside every page.
		/// </summary>
		private TabPage GetTabPage(Control value)
		{
			Control temp = null;

			foreach (TabPage page in TabPages)
			{
				temp = value;

				while (temp != null)
				{
					if (page == temp)
					{
						return page;
					}
					temp = temp.Parent;
				}
			}

			return null;
		}

		#endregion // Event Handling

		/// <summary>
		/// The control that is currently selected
		/// Setting this line does the work of IControlVisualizer.Show(control)
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			MessageId = "System.NullReferenceException")]
		public new TabPage SelectedTab
		{
			[DebuggerHidden]
			get
			{
				try
				{
					return base.SelectedTab;
				}
				catch (NullReferenceException)
				{
					// Getting SelectedTab may throw this exception. This is a bug.
					return null;
				}
			}
			set
			{
				base.SelectedTab = value;
			}
		}

		/// <summary>
		/// Marks the control as visible, but does not necessarily select it.
		/// </summary>
		public void Show(Control control)
		{
			// A null control is ignored; a control that is not inside any page throws
			// ArgumentException.
			if (control != null)
			{
				TabPage tabPage = GetTabPage(control);
				if (tabPage == null)
				{
					throw new ArgumentException("control " + control.Name + " is not a child of " + this.Name);
				}
				if (SelectedTab != tabPage)
				{
					SelectedTab = tabPage;
				}
			}
		}

		/// <summary>
		/// Marks a tabpage as invisible.
		/// If the user then selects the tab, it becomes visible again.
		/// </summary>
		public void Hide(Control control)
		{
			if (control != null)
			{
				TabPage tabPage = GetTabPage(control);
				if (tabPage == null)
				{
					throw new ArgumentException("control " + control.Name + " is not a child of " + this.Name);
				}
				// The selection is cleared only when the control's page is the selected one;
				// otherwise nothing changes.
				if (SelectedTab == tabPage)
				{
					SelectedTab = null;
				}
			}
		}

		/// <summary>
		/// Both hooks return true here, so Activate and Deactivate always update m_activated; an
		/// override can return false to prevent the change.
		/// </summary>
		protected virtual bool OnActivate()
		{
			if (SelectedTab != null)
			{
				ControlManager.RequestActivate(SelectedTab);
			}
			return true;
		}

		protected virtual bool OnDeactivate()
		{
			if (SelectedTab != null)
			{
				ControlManager.RequestDeactivate(SelectedTab);
			}
			return true;
		}

		[DebuggerHidden]
		public bool IsActivated
		{
			get { return m_activated; }
		}

		public void Activate()
		{
			if (OnActivate())
			{
				m_activated = true;
				RaiseActivationChanged(EventArgs.Empty);
			}
		}

		public void Deactivate()
		{
			if (OnDeactivate())
			{
				m_activated = false;
				RaiseActivationChanged(EventArgs.Empty);
			}
		}

		#region Events

		public event EventHandler ActivationChanged;

		protected virtual void RaiseActivationChanged(EventArgs e)
		{
			if (ActivationChanged != null)
			{
				ActivationChanged(this, e);
			}
		}

		#endregion
	}
}
