using System;
using System.Collections.Generic;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using HardwareComponentType = Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponentType;
using HardwareTestResults = Cynerix.MultilabGlobal.Service.General.DataEntities.HardwareTestResults;
using Mlg = Cynerix.iM2.Logging;
using Data = Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Diagnostics;

using System.Threading;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components
{
    /// <summary>
    /// Manages the hardware components and executes the hardware test.
    /// </summary>
    public class HardwareManager : IDisposable
    {
        private List<HardwareComponent> _components;

        /// <summary>
        /// Gets the components.
        /// </summary>
        /// <value>The components.</value>
        public List<HardwareComponent> Components
        {
            get { return _components; }
        }

        /// <summary>
        /// Gets or sets the last refreshed.
        /// </summary>
        /// <value>
        /// The last refreshed.
        /// </value>
        public DateTime LastRefreshed { get; set; }

        /// <summary>
        /// Gets a value indicating whether [test is executing].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [test is executing]; otherwise, <c>false</c>.
        /// </value>
        public bool TestIsExecuting { get; private set; }

        /// <summary>
        /// The component refreshed event.
        /// </summary>
        public event Action<HardwareComponent> ComponentRefreshed;

        /// <summary>
        /// The test executed event.
        /// </summary>
        public event EventHandler TestExecuted;

        /// <summary>
        /// The test executing event.
        /// </summary>
        public event EventHandler TestExecuting;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareManager"/> class.
        /// </summary>
        public HardwareManager(List<HardwareComponent> components)
        {
            if (components == null)
            {
                throw new ArgumentNullException("components");
            }

            _components = new List<HardwareComponent>();
            components.ForEach((component) =>
            {
                // Every component is stored in its specific form; results and error lists hand out
                // CastToGeneric copies instead.
                _components.Add(component.CastToSpecific());
            });
        }


        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Creates the specified instrument type.
        /// Attention: the constructor has to have a paremeterless cosntructor!
        /// </summary>
        /// <param name="instrumentType">Type of the instrument.</param>
        /// <returns></returns>
        public static HardwareManager Create(InstrumentType instrumentType)
        {
            var components = new List<HardwareComponent>();

            // just create an instance of all possible hardwarecomponents ...
            foreach (var type in HardwareComponent._directives.Keys)
            {
                // Activator.CreateInstance needs a public parameterless constructor on each
                // directive type, or Create throws.
                HardwareComponent component = (HardwareComponent)Activator.CreateInstance(HardwareComponent._directives[type]);
                // The type is assigned before the ThermoStirrer check, because that check reads
                // it.
                component.HardwareComponentType = type;

                // skip on thermo stirrer ...
                if (component.HardwareComponentType == HardwareComponentType.ThermoStirrer && instrumentType == InstrumentType.MCI)
                {
                    continue;
                }

                components.Add(component);
            }

            return new HardwareManager(components);
        }

        /// <summary>
        /// Tests the hardware.
        /// </summary>
        public HardwareTestResults ExecuteTest(Data.SettingsDetails settings)
        {
            var results = new HardwareTestResults();
            results.Components = new List<HardwareComponent>();

            // Locks on the instance so that concurrent tests and Dispose are serialized. Any
            // outside code that locks the same manager will block tests.
            lock (this)
            {
                TestIsExecuting = true;
                RaiseTestExecuting();

                try
                {
                    // reset internal counts of the components ...
                    MlgLogger.Instance.WriteLogEntryAssync("Hardware manager: refreshing hardware status ...", Mlg.CategorySource.UIApplication, TraceEventType.Information, Mlg.PriorityFilter.Pri_1_TechnicalEvents);

                    _components.ForEach((c) =>
                    {
                        // Every component is reset before any refresh, so one cycle's counts are
                        // never mixed with a previous cycle's.
                        c.NewTestCycleStarts();
                    });

                    MlgLogger.Instance.WriteLogEntryAssync("HardwareTest results:", Mlg.CategorySource.HardwareManagement, TraceEventType.Information, Mlg.PriorityFilter.AllEvents);

                    // refresh each component ...
                    _components.ForEach((c) =>
                    {
                        // RefreshComponent catches its own exceptions, so one failing component
                        // neither stops the loop nor reaches the outer catch. A failed component
                        // is left out of results but still gets logged here.
                        RefreshComponent(results, c, settings);
                        var result = string.Format("{0}: State={1} | Operational={2} | Hardware={3} | Software={4} | InUse={5}", c.HardwareComponentType, c.InstallState, c.OperationalState, c.HardwareVersion, c.SoftwareVersion, c.IsInUse);
                        MlgLogger.Instance.WriteLogEntryAssync(result, Mlg.CategorySource.HardwareManagement, TraceEventType.Information, Mlg.PriorityFilter.AllEvents);
                    });

                    _components.ForEach((c) =>
                    {
                        // The post-cycle step runs only after all components have been refreshed.
                        c.PostTestCycle();
                    });

                    MlgLogger.Instance.WriteLogEntryAssync("HardwareTest result finished:", Mlg.CategorySource.HardwareManagement, TraceEventType.Information, Mlg.PriorityFilter.AllEvents);
                    results.SaveSet();
                    MlgLogger.Instance.WriteLogEntryAssync("Hardware manager: hardware status refreshed.", Mlg.CategorySource.UIApplication, TraceEventType.Information, Mlg.PriorityFilter.Pri_1_TechnicalEvents);
                }
                catch (Exception ex)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ex, "Hardware manager: failure refreshing hardware status.", Mlg.CategorySource.Error, TraceEventType.Error, Mlg.PriorityFilter.Pri_1_TechnicalEvents);
                }
                finally
                {
                    // Set in finally, so the timestamp and the TestExecuted event happen even
                    // after a failure. Handlers run while the lock is still held.
                    LastRefreshed = results.Timestamp = DateTime.Now;
                    TestIsExecuting = false;
                    RaiseTestExecuted();
                }
            }

            return results;
        }

        /// <summary>
        /// Gets the error components.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public HardwareTestResults GetErrorComponents(Data.SettingsDetails settings)
        {
            var testResults = new HardwareTestResults();
            testResults.Timestamp = DateTime.Now;
            testResults.Components = new List<HardwareComponent>();

            // find all components where the operational state or install state shows a error ...
            var errorComponents = _components.Where(c => (c.DetermineIsInUse(settings) && (c.OperationalState != OperationalState.Operational || c.InstallState != InstallState.Installed))
                || (c.DetermineIsInUse(settings) && c.VersionFeaturesAreCompatible(settings) == false));
            // Where never returns null, so an empty sequence just adds nothing.
            if (errorComponents != null)
            {
                foreach (var errorComponent in errorComponents)
                {
                    // The query is deferred, so the checks run during this loop against the
                    // current component states.
                    testResults.Components.Add(errorComponent.CastToGeneric());
                }
            }

            return testResults;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // After Dispose, _components is null, and ExecuteTest or GetErrorComponents will
            // throw.
            lock (this)
            {
                ComponentRefreshed = null;
                TestExecuting = null;
                TestExecuted = null;

                if (_components != null)
                {
                    _components.Clear();
                    _components = null;
                }
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Refreshes the state of the component.
        /// </summary>
        /// <param name="component">The component.</param>
        protected void RefreshComponent(HardwareTestResults results, HardwareComponent component, Data.SettingsDetails settings)
        {
            try
            {
                // The ExecutionLogger scope covers the refresh, the add to results and the event,
                // tagged with the component and the calling thread.
                using (var logger = new Cynerix.iM2.Logging.ExecutionLogger(string.Format("Refresh HW Component {0} from thread {1}", component.ToString(), Thread.CurrentThread.ManagedThreadId.ToString()), Mlg.CategorySource.UIApplication))
                {
                    component.Refresh(settings);
                    results.Components.Add(component.CastToGeneric());

                    RaiseComponentRefreshed(component);
                }
            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Hardware manager: failure refreshing hardware status of component: " + component.HardwareComponentType.ToString(), Mlg.CategorySource.Error, TraceEventType.Error, Mlg.PriorityFilter.Pri_1_TechnicalEvents);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:TestExecuted" /> event.
        /// </summary>
        protected virtual void RaiseTestExecuted()
        {
            // Copying the delegate first means a handler removed on another thread after the null
            // check cannot cause a null call.
            EventHandler handler = this.TestExecuted;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:TestExecuting" /> event.
        /// </summary>
        protected virtual void RaiseTestExecuting()
        {
            EventHandler handler = this.TestExecuting;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:ComponentRefreshed" /> event.
        /// </summary>
        /// <param name="component">The component.</param>
        protected virtual void RaiseComponentRefreshed(HardwareComponent component)
        {
            Action<HardwareComponent> handler = ComponentRefreshed;

            if (handler != null)
            {
                handler(component);
            }
        }
        
        #endregion Protected Methods
    }
}
