/*
 * Exposes the IMlgMultiThreadedContract operations by forwarding each call, unchanged, to the
 * wrapped service that the constructors pass to the ServiceAdapter base class. Every operation
 * reads the Service property, which casts the inherited _service field to the contract, and
 * returns whatever the wrapped service returns, with no validation, copying or caching here. The
 * RequiresInterception attributes carry DEFAULT_OPTIONS, which combine the WcfExceptionLogging and
 * WcfOperationDurationLogging flags, to the interception layer. The single-argument constructor
 * chains to the two-argument one with controlServiceLifetime set to true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Diagnostics.CodeAnalysis;

using Cynerix.MultilabGlobal.CustomCollections;

using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Aspects.Interception;

namespace Cynerix.MultilabGlobal.Service.General.Adapters
{
    /// <summary>
    /// Service contract adapter for <see cref="IMlgMultiThreadedContract"/>.
    /// </summary>
    public class MlgMultiThreadedServiceAdapter : ServiceAdapter, IMlgMultiThreadedContract
    {
        /// <summary>
        /// Default interception options.
        /// </summary>
        private const InterceptionOptions DEFAULT_OPTIONS = InterceptionOptions.WcfExceptionLogging
                                                            | InterceptionOptions.WcfOperationDurationLogging;
        #region Ctors
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="service">Service that should be gated.</param>
        [SuppressMessage("Microsoft.Interoperability", "CA1400:ClassesVisibleToCOMNeedComVisibleCtor", Justification = "We want the attribute to be visible for WCF."),
         CLSCompliant(false)]
        public MlgMultiThreadedServiceAdapter(IMlgMultiThreadedContract service)
            : this(service, true)
        {
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="service">Service that should be gated.</param>
        /// <param name="controlServiceLifetime">"True" in case the service creator wants to control manually or else "False".</param>
        [SuppressMessage("Microsoft.Interoperability", "CA1400:ClassesVisibleToCOMNeedComVisibleCtor", Justification = "We want the attribute to be visible for WCF."),
         CLSCompliant(false)]
        public MlgMultiThreadedServiceAdapter(IMlgMultiThreadedContract service, bool controlServiceLifetime)
            : base(service, controlServiceLifetime)
        {
        }
        #endregion

        /// <summary>
        /// Getter for typed service.
        /// </summary>
        [SuppressMessage("Microsoft.Interoperability", "CA1400:ClassesVisibleToCOMNeedComVisibleCtor", Justification = "We want the attribute to be visible for WCF."),
         CLSCompliant(false)]
        public IMlgMultiThreadedContract Service
        {
            // DebuggerStepThrough makes the debugger step over this getter. If _service does not
            // implement the contract, the as cast yields null, and every forwarding method below
            // then throws NullReferenceException.
            [DebuggerStepThrough]
            get { return _service as IMlgMultiThreadedContract; }
        }

        #region IMlgServiceContract members
        /// <summary>
        /// <inheritdoc cref="Cynerix.MultilabGlobal.Service.General.Interface.IMlgMultiThreadedContract.GetMeasurementInfoViewsBCPFiltered(List{string}, List{Places}, List{MeasurementType}, bool, string, DateTime, DateTime, List{string}, bool, bool, string, bool, bool)"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public Tuple<byte[], int> GetMeasurementInfoViewsBCPFiltered(List<string> applicationDisplayNames, List<Places> places, List<MeasurementType> measurementTypes, bool exportOnlyErrors, string heatNumber, DateTime dateFrom, DateTime dateTill, List<string> evaluationIds, bool includeSamples, bool includeErrorMessages, string timestampFormat, bool exportInsulation, bool exportCjc)
        {
            // All thirteen arguments are passed in the interface's order and the tuple is returned
            // as is. Several of them are adjacent bools or DateTimes, so the compiler would not
            // catch two swapped arguments of the same type; keep the order aligned with the
            // interface signature.
            return Service.GetMeasurementInfoViewsBCPFiltered(applicationDisplayNames, places, measurementTypes, exportOnlyErrors, heatNumber, dateFrom, dateTill, evaluationIds, includeSamples, includeErrorMessages, timestampFormat, exportInsulation, exportCjc);
        }

        /// <summary>
        /// <inheritdoc cref="Cynerix.MultilabGlobal.Service.General.Interface.IMlgMultiThreadedContract.GetMeasurementInfoViewsBCPSelection(List{string}, List{string}, bool, string, bool, bool, bool, bool)"/>
        /// </summary>
        public Tuple<byte[], int> GetMeasurementInfoViewsBCPSelection(List<string> measurementIds, List<string> evaluationIds, bool includeSamples, string timestampFormat, bool exportInsulation, bool exportCjc, bool exportOnlyErrors, bool exportErrorMessages)
        {
            // The flag order differs from the filtered variant: exportOnlyErrors and
            // exportErrorMessages come last here. Because four bools sit next to each other, a
            // reordering would still compile and would silently change which export options apply.
            return Service.GetMeasurementInfoViewsBCPSelection(measurementIds, evaluationIds, includeSamples, timestampFormat, exportInsulation, exportCjc, exportOnlyErrors, exportErrorMessages);
        }

        /// <summary>
        /// <inheritdoc cref="Cynerix.MultilabGlobal.Service.General.Interface.IMlgMultiThreadedContract.GetAllUserWarnings()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<UserWarning> GetAllUserWarnings()
        {
            // The list is returned by reference exactly as the wrapped service produced it; this
            // adapter neither copies it nor replaces null with an empty list.
            return Service.GetAllUserWarnings();
        }

        /// <summary>
        /// <inheritdoc cref="Cynerix.MultilabGlobal.Service.General.Interface.IMlgMultiThreadedContract.GetMeasurementInfoViewsFiltered(int, int, List{MeasurementType}, List{string}, DateTime, DateTime, string, List{Places}, bool)"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<MeasurementInfoView> GetMeasurementInfoViewsFiltered(int step, int from, List<MeasurementType> measurementTypes, List<string> applicationDisplayNames, DateTime dateFrom, DateTime dateTill, string heatNumber, List<Places> places, bool errorsOnly)
        {
            // step and from are forwarded without range checks, so any paging rules are enforced,
            // or not, by the wrapped service.
            return Service.GetMeasurementInfoViewsFiltered(step, from, measurementTypes, applicationDisplayNames, dateFrom, dateTill, heatNumber, places, errorsOnly);
        }

        /// <summary>
        /// <inheritdoc cref="Cynerix.MultilabGlobal.Service.General.Interface.IMlgMultiThreadedContract.GetCurrentMeasurementInterval(Places)"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public TimeSpan GetCurrentMeasurementInterval(Places place)
        {
            // The place value is passed through unchanged, and the interval is whatever the
            // wrapped service reports for it.
            return Service.GetCurrentMeasurementInterval(place);
        }

        /// <summary>
        /// <inheritdoc cref="Cynerix.MultilabGlobal.Service.General.Interface.IMlgMultiThreadedContract.GetServerDateTime()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public DateTime GetServerDateTime()
        {
            // The time comes from the wrapped service rather than from this process's clock.
            return Service.GetServerDateTime();
        }
        #endregion
    }
}
