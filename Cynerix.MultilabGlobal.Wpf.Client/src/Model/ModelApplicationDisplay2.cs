/*
 * Edits a chart display configuration and mirrors every change onto a Winforms chart control. The
 * constructor keeps the passed configuration as ApplicationDisplayConfigurationOriginal and puts
 * its Clone() result in ApplicationDisplayConfiguration. It sets Chart last, which triggers
 * InitializeChart to rebuild all axes from that clone. After that, each axis setter writes to the
 * clone, raises a change notification and pushes the value straight to the chart, so the clone and
 * the chart stay in step. The read-only Minimum, Maximum and Default properties pass bounds
 * through from the clone, and the range attributes on the value properties name them by string.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
	/// <summary>
	/// Need ModelApplicationDisplay2 instead of ModelApplicationDisplay because model on window stays due
	/// to dialog opening then.
	/// </summary>
	public class ModelApplicationDisplay2 : ModelBase
	{
		#region Members
		/// <summary>
		/// Chart control that every axis setter below draws on; assign it through the Chart
		/// property so that its axes get built.
		/// </summary>
		private Cynerix.MultilabGlobal.Winforms.Controls.Chart _chart = null;

		private ApplicationDetails _applicationDetails = null;
		/// <summary>
		/// Working copy that every bound property reads and writes.
		/// </summary>
		private ApplicationDisplayConfiguration _applicationDisplayConfiguration = null;
		/// <summary>
		/// Reference to the configuration handed to the constructor; edits made through this model
		/// go to the clone in _applicationDisplayConfiguration instead.
		/// </summary>
		private ApplicationDisplayConfiguration _applicationDisplayConfigurationOriginal = null;

		/// <summary>
		/// The X labels are kept here, not in the configuration; InitializeChart fills both with
		/// translated text and overwrites any earlier value.
		/// </summary>
		private string _xMaxLabel = null;
		private string _xMinLabel = null;

		/// <summary>
		/// Right axis for lance
		/// </summary>
		private Winforms.Controls.Chart.Axis _lanceAxis = null;
		#endregion 

		#region Properties
		/// <summary>
		/// InitializeChart runs before the notification, so listeners see a chart whose axes are
		/// already built; because it reads ApplicationDisplayConfiguration, that property must be
		/// set first, as the constructor does.
		/// </summary>
		public Cynerix.MultilabGlobal.Winforms.Controls.Chart Chart
		{
			get { return _chart; }
			set
			{
				if (_chart != value)
				{
					_chart = value;
					InitializeChart();
					OnPropertyChanged("Chart");
				}
			}
		}

		public ApplicationDetails ApplicationDetails
		{
			get { return _applicationDetails; }
			set
			{
				if (_applicationDetails != value)
				{
					_applicationDetails = value;
					OnPropertyChanged("ApplicationDetails");
				}
			}
		}

		public ApplicationDisplayConfiguration ApplicationDisplayConfiguration
		{
			get { return _applicationDisplayConfiguration; }
			set
			{
				if (_applicationDisplayConfiguration != value)
				{
					_applicationDisplayConfiguration = value;
					OnPropertyChanged("ApplicationDisplayConfiguration");
				}
			}
		}

		public ApplicationDisplayConfiguration ApplicationDisplayConfigurationOriginal
		{
			get { return _applicationDisplayConfigurationOriginal; }
			set
			{
				if (_applicationDisplayConfigurationOriginal != value)
				{
					_applicationDisplayConfigurationOriginal = value;
					OnPropertyChanged("ApplicationDisplayConfigurationOriginal");
				}
			}
		}

		/// <summary>
		/// Besides the flag, this switches chart drawing of the right axis; enabling restores the
		/// axis colour from RightYColor, disabling paints it Transparent while RightYColor in the
		/// configuration stays unchanged.
		/// </summary>
		public bool RightYUsed
		{
			get { return this.ApplicationDisplayConfiguration.RightYUsed; }
			set
			{
				if (this.ApplicationDisplayConfiguration.RightYUsed != value)
				{
					this.ApplicationDisplayConfiguration.RightYUsed = value;
					OnPropertyChanged("RightYUsed");

					_chart.DrawYAxisRight = value;
					_chart.RightYAxisColor = value ? this.RightYColor : System.Drawing.Color.Transparent;
				}
			}
		}

		/// <summary>
		/// Same pattern as RightYUsed for the left axis: the drawing flag follows the value and the
		/// colour switches between LeftYColor and Transparent.
		/// </summary>
		public bool LeftYUsed
		{
			get { return this.ApplicationDisplayConfiguration.LeftYUsed; }
			set
			{
				if (ApplicationDisplayConfiguration.LeftYUsed != value)
				{
					ApplicationDisplayConfiguration.LeftYUsed = value;
					OnPropertyChanged("LeftYUsed");

					_chart.DrawYAxisLeft = value;
					_chart.LeftYAxisColor = value ? this.LeftYColor : System.Drawing.Color.Transparent;
				}
			}
		}

		/// <summary>
		/// Only the configuration flag and the notification change here; the lance axis colour is
		/// derived from this flag inside InitializeChart alone, so the chart reflects a change only
		/// once it is rebuilt.
		/// </summary>
		public bool RightYLanceUsed
		{
			get { return this.ApplicationDisplayConfiguration.LanceAxisSupport; }
			set
			{
				if (ApplicationDisplayConfiguration.LanceAxisSupport != value)
				{
					ApplicationDisplayConfiguration.LanceAxisSupport = value;
					OnPropertyChanged("RightYLanceUsed");
				}
			}
		}

		/// <summary>
		/// Colour setters store the value in the clone and apply it to the matching chart axis at
		/// once.
		/// </summary>
		public System.Drawing.Color XColor
		{
			get { return this.ApplicationDisplayConfiguration.XColor; }
			set
			{
				if (this.ApplicationDisplayConfiguration.XColor != value)
				{
					this.ApplicationDisplayConfiguration.XColor = value;
					OnPropertyChanged("XColor");

					_chart.XAxisColor = value;
				}
			}
		}

		public System.Drawing.Color RightYColor
		{
			get { return this.ApplicationDisplayConfiguration.RightYColor; }
			set
			{
				if (this.ApplicationDisplayConfiguration.RightYColor != value)
				{
					this.ApplicationDisplayConfiguration.RightYColor = value;
					OnPropertyChanged("RightYColor");

					_chart.RightYAxisColor = value;
				}
			}
		}

		public System.Drawing.Color LeftYColor
		{
			get { return this.ApplicationDisplayConfiguration.LeftYColor; }
			set
			{
				if (this.ApplicationDisplayConfiguration.LeftYColor != value)
				{
					this.ApplicationDisplayConfiguration.LeftYColor = value;
					OnPropertyChanged("LeftYColor");

					_chart.LeftYAxisColor = value;
				}
			}
		}

		/// <summary>
		/// Not backed by the configuration; setting it only raises a notification and never touches
		/// the chart.
		/// </summary>
		public string XMaxLabel
		{
			get { return _xMaxLabel; }
			set
			{
				if (_xMaxLabel != value)
				{
					_xMaxLabel = value;
					OnPropertyChanged("XMaxLabel");
				}
			}
		}

		public string XMinLabel
		{
			get { return _xMinLabel; }
			set
			{
				if (_xMinLabel != value)
				{
					_xMinLabel = value;
					OnPropertyChanged("XMinLabel");
				}
			}
		}

		/// <summary>
		/// Y label strings live in the configuration and their setters only notify; InitializeChart
		/// passes LeftYMaxLabel and RightYMaxLabel to AddAxis when it builds the axes.
		/// </summary>
		public string RightYMaxLabel
		{
			get { return this.ApplicationDisplayConfiguration.RightYMaxLabel; }
			set
			{
				if (this.ApplicationDisplayConfiguration.RightYMaxLabel != value)
				{
					this.ApplicationDisplayConfiguration.RightYMaxLabel = value;
					OnPropertyChanged("RightYMaxLabel");
				}
			}
		}

		public string RightYMinLabel
		{
			get { return this.ApplicationDisplayConfiguration.RightYMinLabel; }
			set
			{
				if (this.ApplicationDisplayConfiguration.RightYMinLabel != value)
				{
					this.ApplicationDisplayConfiguration.RightYMinLabel = value;
					OnPropertyChanged("RightYMinLabel");
				}
			}
		}

		public string LeftYMaxLabel
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMaxLabel; }
			set
			{
				if (this.ApplicationDisplayConfiguration.LeftYMaxLabel != value)
				{
					this.ApplicationDisplayConfiguration.LeftYMaxLabel = value;
					OnPropertyChanged("LeftYMaxLabel");
				}
			}
		}

		public string LeftYMinLabel
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMinLabel; }
			set
			{
				if (this.ApplicationDisplayConfiguration.LeftYMinLabel != value)
				{
					this.ApplicationDisplayConfiguration.LeftYMinLabel = value;
					OnPropertyChanged("LeftYMinLabel");
				}
			}
		}


		/// <summary>
		/// The strings in both attributes must match the property names XMinValue, XMaxValueMinimum
		/// and XMaxValueMaximum, so rename them together. The setter stores any value: with
		/// XMinValue 20, setting 10 still writes 10 to the clone and to XAxisMaxLevel, and
		/// notifying both properties makes bindings re-check the relation on each.
		/// </summary>
		[IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "XMinValue")]
		[IsInRange("XMaxValueMinimum", "XMaxValueMaximum")]
		public double XMaxValue
		{
			get { return this.ApplicationDisplayConfiguration.XMaxValue; }
			set
			{
				if (this.ApplicationDisplayConfiguration.XMaxValue != value)
				{
					this.ApplicationDisplayConfiguration.XMaxValue = value;
					OnPropertyChanged("XMaxValue");
					//Because of the IsValidRelation
					OnPropertyChanged("XMinValue");

					_chart.XAxisMaxLevel = value;
				}
			}
		}

		/// <summary>
		/// Mirror of XMaxValue for the lower bound; the value goes to XAxisMinLevel on the chart.
		/// </summary>
		[IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "XMaxValue")]
		[IsInRange("XMinValueMinimum", "XMinValueMaximum")]
		public double XMinValue
		{
			get { return this.ApplicationDisplayConfiguration.XMinValue; }
			set
			{
				if (this.ApplicationDisplayConfiguration.XMinValue != value)
				{
					this.ApplicationDisplayConfiguration.XMinValue = value;
					OnPropertyChanged("XMinValue");
					//Because of the IsValidRelation
					OnPropertyChanged("XMaxValue");

					_chart.XAxisMinLevel = value;
				}
			}
		}

		/// <summary>
		/// Right Y bounds follow the same pattern and write RightYAxisMaxLevel on the chart.
		/// </summary>
		[IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "RightYMinValue")]
		[IsInRange("RightYMaxValueMinimum", "RightYMaxValueMaximum")]
		public double RightYMaxValue
		{
			get { return this.ApplicationDisplayConfiguration.RightYMaxValue; }
			set
			{
				if (this.ApplicationDisplayConfiguration.RightYMaxValue != value)
				{
					this.ApplicationDisplayConfiguration.RightYMaxValue = value;
					OnPropertyChanged("RightYMaxValue");
					//Because of the IsValidRelation
					OnPropertyChanged("RightYMinValue");

					_chart.RightYAxisMaxLevel = value;
				}
			}
		}

		[IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "RightYMaxValue")]
		[IsInRange("RightYMinValueMinimum", "RightYMinValueMaximum")]
		public double RightYMinValue
		{
			get { return this.ApplicationDisplayConfiguration.RightYMinValue; }
			set
			{
				if (this.ApplicationDisplayConfiguration.RightYMinValue != value)
				{
					this.ApplicationDisplayConfiguration.RightYMinValue = value;
					OnPropertyChanged("RightYMinValue");
					//Because of the IsValidRelation
					OnPropertyChanged("RightYMaxValue");

					_chart.RightYAxisMinLevel = value;
				}
			}
		}

		/// <summary>
		/// The lance bounds carry only a range attribute, yet each setter still notifies its
		/// partner; the value goes to _lanceAxis, which InitializeChart assigns.
		/// </summary>
		[IsInRange("RightYMaxValueLanceMinimum", "RightYMaxValueLanceMaximum")]
		public double RightYMaxValueLance
		{
			get { return this.ApplicationDisplayConfiguration.RightYMaxValueLance; }
			set
			{
				if (this.ApplicationDisplayConfiguration.RightYMaxValueLance != value)
				{
					this.ApplicationDisplayConfiguration.RightYMaxValueLance = value;
					OnPropertyChanged("RightYMaxValueLance");
					OnPropertyChanged("RightYMinValueLance");

					_lanceAxis.MaxLevel = value;
				}
			}
		}

		[IsInRange("RightYMinValueLanceMinimum", "RightYMinValueLanceMaximum")]
		public double RightYMinValueLance
		{
			get { return this.ApplicationDisplayConfiguration.RightYMinValueLance; }
			set
			{
				if (this.ApplicationDisplayConfiguration.RightYMinValueLance != value)
				{
					this.ApplicationDisplayConfiguration.RightYMinValueLance = value;
					OnPropertyChanged("RightYMinValueLance");
					OnPropertyChanged("RightYMaxValueLance");

					_lanceAxis.MinLevel = value;
				}
			}
		}

		/// <summary>
		/// Left Y bounds follow the same pattern and write LeftYAxisMaxLevel on the chart.
		/// </summary>
		[IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "LeftYMinValue")]
		[IsInRange("LeftYMaxValueMinimum", "LeftYMaxValueMaximum")]
		public double LeftYMaxValue
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMaxValue; }
			set
			{
				if (this.ApplicationDisplayConfiguration.LeftYMaxValue != value)
				{
					this.ApplicationDisplayConfiguration.LeftYMaxValue = value;
					OnPropertyChanged("LeftYMaxValue");
					//Because of the IsValidRelation
					OnPropertyChanged("LeftYMinValue");

					_chart.LeftYAxisMaxLevel = value;
				}
			}
		}

		[IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "LeftYMaxValue")]
		[IsInRange("LeftYMinValueMinimum", "LeftYMinValueMaximum")]
		public double LeftYMinValue
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMinValue; }
			set
			{
				if (this.ApplicationDisplayConfiguration.LeftYMinValue != value)
				{
					this.ApplicationDisplayConfiguration.LeftYMinValue = value;
					OnPropertyChanged("LeftYMinValue");
					//Because of the IsValidRelation
					OnPropertyChanged("LeftYMaxValue");

					_chart.LeftYAxisMinLevel = value;
				}
			}
		}

		/// <summary>
		/// Read-only bounds read live from the clone; the IsInRange attributes above refer to these
		/// properties by name.
		/// </summary>
		public double LeftYMinValueMinimum
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMinValueMinimum; }
		}

		public double LeftYMaxValueMinimum
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMaxValueMinimum; }
		}

		public double RightYMinValueMinimum
		{
			get { return this.ApplicationDisplayConfiguration.RightYMinValueMinimum; }
		}
		public double RightYMinValueLanceMinimum
		{
			get { return this.ApplicationDisplayConfiguration.RightYMinValueLanceMinimum; }
		}

		public double RightYMaxValueMinimum
		{
			get { return this.ApplicationDisplayConfiguration.RightYMaxValueMinimum; }
		}
		public double RightYMaxValueLanceMinimum
		{
			get { return this.ApplicationDisplayConfiguration.RightYMaxValueLanceMinimum; }
		}
		public double XMinValueMinimum
		{
			get { return this.ApplicationDisplayConfiguration.XMinValueMinimum; }
		}

		public double XMaxValueMinimum
		{
			get { return this.ApplicationDisplayConfiguration.XMaxValueMinimum; }
		}

		#region Min-Max for Y-Axis

		public double LeftYMinValueMaximum
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMinValueMaximum; }
		}

		public double LeftYMaxValueMaximum
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMaxValueMaximum; }
		}

		public double RightYMinValueMaximum
		{
			get { return this.ApplicationDisplayConfiguration.RightYMinValueMaximum; }
		}
		public double RightYMinValueLanceMaximum
		{
			get { return this.ApplicationDisplayConfiguration.RightYMinValueLanceMaximum; }
		}

		public double RightYMaxValueMaximum
		{
			get { return this.ApplicationDisplayConfiguration.RightYMaxValueMaximum; }
		}
		public double RightYMaxValueLanceMaximum
		{
			get { return this.ApplicationDisplayConfiguration.RightYMaxValueLanceMaximum; }
		}
		#endregion

		#region Min-Max for X-Axis

		public double XMinValueMaximum
		{
			get { return this.ApplicationDisplayConfiguration.XMinValueMaximum; }
		}

		public double XMaxValueMaximum
		{
			get { return this.ApplicationDisplayConfiguration.XMaxValueMaximum; }
		}
		#endregion

		#region Defaults Boundaries Y-Axis
		/// <summary>
		/// Nullable default bounds passed through unchanged from the clone.
		/// </summary>
		public double? LeftYMinValueDefault
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMinValueDefault; }
		}

		public double? LeftYMaxValueDefault
		{
			get { return this.ApplicationDisplayConfiguration.LeftYMaxValueDefault; }
		}

		public double? RightYMinValueDefault
		{
			get { return this.ApplicationDisplayConfiguration.RightYMinValueDefault; }
		}

		public double? RightYMaxValueDefault
		{
			get { return this.ApplicationDisplayConfiguration.RightYMaxValueDefault; }
		}
		public double? RightYMaxValueLanceDefault => this.ApplicationDisplayConfiguration.RightYMaxValueLanceDefault;
		public double? RightYMinValueLanceDefault => this.ApplicationDisplayConfiguration.RightYMinValueLanceDefault;
		#endregion

		#region Defaults Boundaries X-Axis
		public double? XMinValueDefault
		{
			get { return this.ApplicationDisplayConfiguration.XMinValueDefault; }
		}

		public double? XMaxValueDefault
		{
			get { return this.ApplicationDisplayConfiguration.XMaxValueDefault; }
		}
		#endregion


		#endregion

		#region Constructor
		/// <summary>
		/// With RightYUsed false and RightYMaxValue 50, the passed object ends up with
		/// RightYMaxValue 1 and RightYMaxValueMaximum 1. This is done on the caller's object
		/// itself, before cloning.
		/// </summary>
		public ModelApplicationDisplay2(ApplicationDetails applicationDetails, ApplicationDisplayConfiguration applicationDisplayConfiguration, Winforms.Controls.Chart chart)
		{
			//force update of Axis
			if (!applicationDisplayConfiguration.RightYUsed)
			{
				applicationDisplayConfiguration.RightYMaxValue = 1;
				applicationDisplayConfiguration.RightYMaxValueMaximum = 1;
			}

			ApplicationDisplayConfigurationOriginal = applicationDisplayConfiguration;
			// Clone() returns an object, hence the cast; every setter of this model writes to this
			// clone.
			ApplicationDisplayConfiguration = (ApplicationDisplayConfiguration)this.ApplicationDisplayConfigurationOriginal.Clone();
			ApplicationDetails = applicationDetails;

			// Set last because the Chart setter runs InitializeChart, which reads the
			// configuration assigned above.
			Chart = chart;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Rebuilds the whole chart from the working configuration; because it clears all axes
		/// first, calling it again replaces them and reassigns _lanceAxis.
		/// </summary>
		public void InitializeChart()
		{
			this.XMinLabel = LocalizationManager.GetTranslatedText("Tempmin");
			this.XMaxLabel = LocalizationManager.GetTranslatedText("Tempmax");

			// Every chart change below happens inside this BatchUpdater scope, which is disposed
			// when the block exits, also on an exception.
			using (new Winforms.Controls.Chart.BatchUpdater(_chart))
			{
				_chart.ClearAxes();

				_chart.DrawGrid = true;
				_chart.DrawUnits = true;

				// Axes get ids 0 (left), 1 (right) and 2 (lance, also right-aligned), each with
				// format "0.0" and a starting range 0 to 10 that the level assignments below
				// overwrite.
				_chart.AddAxis(0, Winforms.Controls.Chart.Alignment.Left, "y left", this.ApplicationDisplayConfiguration.LeftYMaxLabel, "0.0", 0, 10);
				_chart.AddAxis(1, Winforms.Controls.Chart.Alignment.Right, "y right", this.ApplicationDisplayConfiguration.RightYMaxLabel, "0.0", 0, 10);

				// Binds the chart's left and right Y axis properties to the two axes just added.
				_chart.LeftYAxis = _chart.GetAxis(0);
				_chart.RightYAxis = _chart.GetAxis(1);

				// AxisRight2 = 2 below refers to this same axis id.
				_lanceAxis = _chart.AddAxis(2, Winforms.Controls.Chart.Alignment.Right, "y right", "", "0.0", 0, 10);

				// FindResource throws if the ColorForeground key is missing; the WPF colour is
				// copied channel by channel, and FromArgb with three values makes it fully opaque,
				// dropping the resource's alpha.
				var textColor = (System.Windows.Media.Color)Application.Current.FindResource("ColorForeground");
				System.Drawing.Color systemColorTextColor = System.Drawing.Color.FromArgb(textColor.R, textColor.G, textColor.B);
				_lanceAxis.Color = systemColorTextColor;

				_chart.AxisRight2 = 2;

				// All axis colours are set first; the checks at the end then paint unused axes
				// Transparent, so this order decides which colour wins.
				_chart.XAxisColor = this.XColor;
				_chart.LeftYAxisColor = this.LeftYColor;
				_chart.RightYAxisColor = this.RightYColor;

				_chart.XAxisMinLevel = this.XMinValue;
				_chart.XAxisMaxLevel = this.XMaxValue;

				_chart.LeftYAxisMaxLevel = this.LeftYMaxValue;
				_chart.LeftYAxisMinLevel = this.LeftYMinValue;

				_chart.RightYAxisMaxLevel = this.RightYMaxValue;
				_chart.RightYAxisMinLevel = this.RightYMinValue;

				_lanceAxis.MinLevel = this.RightYMinValueLance;
				_lanceAxis.MaxLevel = this.RightYMaxValueLance;


				// With LeftYUsed false, for example, the left axis keeps its levels but gets a
				// Transparent colour, overriding LeftYColor set above.
				if (!this.RightYUsed)
					_chart.RightYAxisColor = System.Drawing.Color.Transparent;
				if (!this.LeftYUsed)
					_chart.LeftYAxisColor = System.Drawing.Color.Transparent;
				if (!RightYLanceUsed)
					_lanceAxis.Color = System.Drawing.Color.Transparent;
			}
		}
		#endregion
	}
}
