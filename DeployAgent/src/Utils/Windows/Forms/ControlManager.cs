using System.Windows.Forms;

namespace DeployAgent.Utils.Windows.Forms
{
	public sealed class ControlManager
	{
		private ControlManager()
		{
		}

		#region Public Methods

		/// <summary>
		/// Shows the control up through every workspace first. It then activates the outermost
		/// smart part around it, or, without one, the smart parts found below it.
		/// </summary>
		public static void RequestActivateTopMost(Control control)
		{
			if (control != null)
			{
                ControlManager.RequestShow(control);
				ISmartPart rootSmartPart = ControlManager.GetRootSmartPart(control);
				if (rootSmartPart != null)
				{
					rootSmartPart.Activate();
				}
				else
				{
                    ControlManager.RequestActivate(control);
				}
			}
		}

		/// <summary>
		/// Descent stops at the first ISmartPart on each branch; the children of a smart part are
		/// not visited.
		/// </summary>
		public static void RequestActivate(Control control)
		{
			if (control != null)
			{
				// if the control is a smart part, then activate it
				if (control is ISmartPart)
				{
					(control as ISmartPart).Activate();
				}
				// otherwise go through the children
				else
				{
					foreach (Control child in control.Controls)
					{
                        ControlManager.RequestActivate(child);
					}
				}
			}
		}

		/// <summary>
		/// Inside a workspace, the workspace shows the control and the call repeats for the
		/// workspace itself, so every enclosing workspace is shown. The control's own Cloack or
		/// Visible is left as is in that case.
		/// </summary>
		public static void RequestShow(Control control)
		{
			if (control != null)
			{
				IControlVisualizer visualizer = ControlManager.GetWorkspace(control);
				if (visualizer != null)
				{
					visualizer.Show(control);
                    ControlManager.RequestShow(visualizer as Control);
				}
                else if (control is ICloackablePart && (control as ICloackablePart).Cloack == true) {
                    (control as ICloackablePart).Cloack = false;
                }
				else if (control.Visible != true)
				{
					control.Visible = true;
				}
			}
		}

		/// <summary>
		/// Unlike RequestShow, this acts only at the nearest level and does not walk up through
		/// enclosing workspaces.
		/// </summary>
		public static void RequestHide(Control control)
		{
			if (control != null)
			{
				IControlVisualizer visualizer = ControlManager.GetWorkspace(control);
				if (visualizer != null)
				{
					visualizer.Hide(control);
				}
                else if (control is ICloackablePart && (control as ICloackablePart).Cloack == false)
                {
                    (control as ICloackablePart).Cloack = true;
                }
                else if (control.Visible != false)
                {
					control.Visible = false;
				}
			}
		}

		// Removes focus from control
		public static void RequestDeactivate(Control control)
		{
			if (control != null)
			{
                // if the control is a smart part, then deactivate it
                if (control is ISmartPart)
                {
                    (control as ISmartPart).Deactivate(); ;
                }
                // otherwise go through the children toremoves focus from
                else
                {
                    foreach (Control child in control.Controls)
                    {
                        ControlManager.RequestDeactivate(child);
                    }
                }
			}
		}

		public static IControlVisualizer GetWorkspace(Control control)
		{
			if (control != null)
			{
				// The search starts at the parent, so a control that is itself an
				// IControlVisualizer is not returned for itself.
				Control parent = control;
				while ((parent = parent.Parent) != null)
				{
					if (parent is IControlVisualizer)
					{
						return parent as IControlVisualizer;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the outermost ISmartPart among the control and its ancestors, or null if none. A
		/// smart part higher up always replaces a lower one.
		/// </summary>
		public static ISmartPart GetRootSmartPart(Control control)
		{
			if (control != null)
			{
				ISmartPart rootSmartPart = null;

				if (control is ISmartPart)
				{
					rootSmartPart = control as ISmartPart;
				}

				ISmartPart parentSmartPart = ControlManager.GetRootSmartPart(control.Parent);
				if (parentSmartPart != null)
				{
					rootSmartPart = parentSmartPart;
				}

				return rootSmartPart;
			}
			return null;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Récupère le control enfant direct de target qui est parent de value.
		/// Utile pour récupérer l'enfant qui va recevoir le focus.
		/// </summary>
		/// <param name="target">Parent direct</param>
		/// <param name="value">Control sur lequel on veut le focus</param>
		/// <returns></returns>
		public static Control GetChild(Control target, Control value)
		{
			Control child = null;

			if (target != null && value != null)
			{
				foreach (Control control in target.Controls)
				{
					child = value;
					while (child != null)
					{
						// Si control est un parent de value
						if (control == child)
						{
							return control;
						}

						child = child.Parent;
					}
				}
			}

			return null;
		}
		#endregion
	}
}
