/*
 * Base class for view models. It raises PropertyChanged with names taken from lambda expressions,
 * counts every raised notification as an unsaved change, mirrors the application's
 * HasHardwareErrors flag and captures a synchronization context. The constructor first calls the
 * virtual InitializeViewModel, which subscribes to App.Current.PropertyChanged. Dispose removes
 * that subscription and drops all PropertyChanged and Closed listeners.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.View;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base
{
    /// <summary>
    /// Basic class for viewmodels
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        #region Private Fields

        private string _viewTitle;
        private bool _hasValidationErrors;
        private Places _selectedPlace;

        private bool _hasHardwareErrors = false;
        private bool _hasChanges;
        private string _viewTitleDetail;
        #endregion
        #region Public Properties

        /// <summary>
        /// Set by every notification raised through OnPropertyChanged, including those for
        /// ViewTitle or HasHardwareErrors. Only AcceptChanges clears it.
        /// </summary>
        public bool HasChanges
        {
            get { return _hasChanges; }
        }
        /// <summary>
        /// Place of the current action 
        /// </summary>
        public Places SelectedPlace
        {
            get
            {
                return _selectedPlace;
            }
            set
            {
                // Notifies only when the value actually changes, unlike HasValidationErrors and
                // ViewTitle, which notify on every set.
                if (_selectedPlace != value)
                {
                    _selectedPlace = value;
                    OnPropertyChanged(() => this.SelectedPlace);
                }

            }
        }
        /// <summary>
        /// Indicator for validation errors inside the viewmodel
        /// </summary>
        public virtual bool HasValidationErrors
        {
            get
            {
                return _hasValidationErrors;
            }
            set
            {
                _hasValidationErrors = value;
                OnPropertyChanged(() => this.HasValidationErrors);
            }
        }

        /// <summary>
        /// Viewmodel owner (another viewmodel)
        /// </summary>
        public object OwnerModel { get; set; }
        /// <summary>
        /// Title of the view
        /// </summary>
        public string ViewTitle
        {
            get
            {
                return _viewTitle;
            }
            set
            {
                _viewTitle = value;
                OnPropertyChanged(() => this.ViewTitle);
                OnPropertyChanged(() => this.ShowViewTitleDetail);
            }
        }
        /// <summary>
        /// Detail of the title of the view
        /// </summary>
        public string ViewTitleDetail
        {
            get
            {
                return _viewTitleDetail;
            }
            set
            {
                _viewTitleDetail = value;
                OnPropertyChanged(() => this.ViewTitleDetail);
                OnPropertyChanged(() => this.ShowViewTitleDetail);
            }
        }
        /// <summary>
        /// Derived from ViewTitle by a case-insensitive match on "home" or "specific", so the title
        /// setters raise a notification for it as well.
        /// </summary>
        public bool ShowViewTitleDetail
        {
            get
            {
                return ((ViewTitle != null) && ((ViewTitle.ToUpper() == "HOME") || (ViewTitle.ToUpper() == "SPECIFIC")));
            }
        }
        /// <summary>
        /// Context of the thread that constructed the view model; code can post to it to run work
        /// on that thread.
        /// </summary>
        public SynchronizationContext Context
        {
            get { return _context; }
        }
        public bool HasHardwareErrors
        {
            get { return _hasHardwareErrors; }
            set
            {
                if (_hasHardwareErrors != value)
                {
                    _hasHardwareErrors = value;
                    OnPropertyChanged(() => HasHardwareErrors);
                }
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// PropertyChangedEvent
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Onclosed event
        /// </summary>
        public ClosedEventHandler Closed;
        /// <summary>
        /// Event handler delegate
        /// </summary>
        /// <param name="dialogResult"></param>
        public delegate void ClosedEventHandler(bool dialogResult);

        #endregion

        #region Constructor

        private SynchronizationContext _context = null;
        /// <summary>
        /// Normal constructor
        /// </summary>
        public ViewModelBase()
        {
            // InitializeViewModel runs first, so overrides run before the derived constructors and
            // still see _context as null.
            this.InitializeViewModel();

            // When the thread has no current context, falls back to a
            // DispatcherSynchronizationContext for the current thread's dispatcher.
            this._context = SynchronizationContext.Current ?? new System.Windows.Threading.DispatcherSynchronizationContext();
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~ViewModelBase()
        {
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Registers the model raises PropertyChanged event
        /// </summary>
        /// <param name="propertyName"></param>
        [Obsolete("Use the overloaded method with an Expression")]
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Marks a change even when nobody listens, so a property set through its setter in
            // InitializeViewModel already makes HasChanges true.
            _hasChanges = true;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Registers the model raises PropertyChanged event by getting the corresponding PropertyName
        /// </summary>
        /// <param name="expression"></param>
        protected virtual void OnPropertyChanged(Expression<Func<object>> expression)
        {
            // If no non-empty name can be resolved from the expression, nothing is raised and
            // HasChanges is left as it is.
            string propertyName = TextUtils.GetPropertyname(expression);
            if (!string.IsNullOrEmpty(propertyName))
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Marks the current state as saved, so only later notifications count as changes.
        /// </summary>
        public void AcceptChanges()
        {
            this._hasChanges = false;
        }

        /// <summary>
        /// Initialize the viewmodel with startup settings
        /// </summary>
        protected virtual void InitializeViewModel()
        {
            // Exceptions are swallowed so that a failure here never stops construction; the view
            // model may then not track hardware errors.
            try
            {
                if (App.Current != null)
                {
                    HasHardwareErrors = App.Current.HasHardwareErrors;

                    App.Current.PropertyChanged += new PropertyChangedEventHandler(Current_PropertyChanged);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Matches the application's property by its name as a string.
        /// </summary>
        void Current_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasHardwareErrors")
            {
                HasHardwareErrors = App.Current.HasHardwareErrors;
            }
        }

        public virtual void Dispose()
        {
            if (App.Current != null)
            {
                App.Current.PropertyChanged -= Current_PropertyChanged;
            }

            // Clearing both delegates releases every subscriber, so nothing raised after Dispose
            // reaches anyone.
            Closed = null;
            PropertyChanged = null;
        }
        #endregion
    }
}
