/*
 * Exposes hardware test results, user warnings and a sorted list of hardware components for
 * display, passing test runs and lookups straight through to Utils. SetHardwareComponents wraps
 * and orders components before publishing them. InitializeModel registers a weakly bound delegate
 * with the Place1 measurement callback handler. When warnings change there, the whole warning list
 * is reloaded from Utils into UserWarnings, and the finalizer removes that same stored delegate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Converters;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using HardwareComponent = Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponent;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelHardwareCheck : ModelBase
    {
        /// <summary>
        /// Not assigned anywhere in this class; it changes only through LastCheck.
        /// </summary>
        private DateTime _lastCheck;

        public HardwareTestResults GetLatestHardwareTestResults()
        {
            return Utils.GetLatestHardwareTestResults();
        }

        public List<UserWarning> GetLatestUserWarnings()
        {
            return Utils.GetAllUserWarnings();
        }

        public HardwareTestResults ExecuteHardwareTest()
        {
            return Utils.ExecuteHardwareTest();
        }

        ObservableCollection<HardwareComponentWrapper> _hardwareComponents = null;
        ObservableCollection<UserWarning> _userWarnings = null;
        /// <summary>
        /// Kept so that the finalizer can remove the exact delegate instance that was added. It
        /// stays null until InitializeModel runs.
        /// </summary>
        MlgClientMultiLabGlobal.UserWarningsHasChanged _userWarningsChangedHandler = null;

        private static MlgClientMultiLabGlobal.UserWarningsHasChanged CreateWeakUserWarningsHandler(ModelHardwareCheck model)
        {
            // The delegate captures only a WeakReference, so the callback handler holding it does
            // not keep the model alive. Once the model is collected, calls to the delegate do
            // nothing.
            WeakReference weakModel = new WeakReference(model);
            return data =>
            {
                ModelHardwareCheck target = weakModel.Target as ModelHardwareCheck;
                if (target != null)
                {
                    target.ModelHardwareCheck_UserWarningsChangedEventHandler(data);
                }
            };
        }

        public void SetHardwareComponents(IEnumerable<HardwareComponent> components)
        {
            List<HardwareComponentWrapper> buffer = new List<HardwareComponentWrapper>();

            components.ToList().ForEach(
                component => buffer.Add(new HardwareComponentWrapper() { Component = component }));

            HardwareComponentTypeConverter converter = new HardwareComponentTypeConverter();
            // Wrappers are ordered by the converter's text for their component type, using
            // culture-sensitive string.CompareTo. For example, if two types convert to "B" and
            // "A", the "A" wrapper comes first. List.Sort is not stable, so components of the same
            // type may swap places.
            buffer.Sort(
                    (x, y) =>
                        converter.Convert(
                            x.Component.HardwareComponentType,
                            null,
                            null,
                            null).ToString().CompareTo(
                        converter.Convert(
                            y.Component.HardwareComponentType,
                            null,
                            null,
                            null).ToString()));
            
            // Replacing the whole collection in one assignment gives bindings a single
            // HardwareComponents notification.
            this.HardwareComponents = new ObservableCollection<HardwareComponentWrapper>(buffer);
        }
        public ObservableCollection<HardwareComponentWrapper> HardwareComponents 
        {
            get { return _hardwareComponents; }
            set
            {
                this._hardwareComponents = value;
                OnPropertyChanged("HardwareComponents");
            }
        }

        public ObservableCollection<UserWarning> UserWarnings
        {
            get { return _userWarnings; }
            set
            {
                this._userWarnings = value;
                OnPropertyChanged("UserWarnings");
            }
        }

        public DateTime LastCheck
        {
            get { return _lastCheck; }
            set
            {
                this._lastCheck = value;
                OnPropertyChanged("LastCheck");
            }
        }

        protected override void InitializeModel()
        {
            base.InitializeModel();
            _userWarningsChangedHandler = CreateWeakUserWarningsHandler(this);
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Places.Place1, true).UserWarningsChangedEventHandler += _userWarningsChangedHandler;
        }

        ~ModelHardwareCheck()
        {
            if (_userWarningsChangedHandler != null)
            {
                MeasurementCallbackHandlerFactory.Instance.GetHandler(Places.Place1, true).UserWarningsChangedEventHandler -= _userWarningsChangedHandler;
            }
        }

        void ModelHardwareCheck_UserWarningsChangedEventHandler(List<UserWarning> data)
        {
            // The data argument is not used. The full warning list is fetched from Utils again and
            // replaces UserWarnings as a new collection.
            this.UserWarnings =  new ObservableCollection<UserWarning>(Utils.GetAllUserWarnings());
        }
    }
}
