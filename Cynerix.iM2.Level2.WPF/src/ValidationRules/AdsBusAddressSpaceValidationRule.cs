/*
 * Checks that the address range of an ads bus configuration does not overlap any other ads bus on
 * the same ADS port. One field is being edited: port, index group, capacity or offset. The rule
 * takes that field from the bound value and the other three from the stored Current object. It
 * then compares the resulting range with every other non-deleted ads bus in DataSource. A conflict
 * throws a ValidationException with the default message; otherwise the rule returns true.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    public class AdsBusAddressSpaceValidationRule : ValidationRuleBase
    {
        #region Fields (Public)

        /// <summary>
        /// Selects which of the four values is read from the bound value instead of from Current.
        /// </summary>
        public enum PropertyType
        {
            AdsPort,
            IndexGroup,
            Capacity,
            Offset
        }

        #endregion Fields

        #region Properties (Public)

        /// <summary>
        /// The current physical configuration. Required.
        /// </summary>
        public PhysicalConfiguration Current
        {
            get;
            set;
        }
        

        /// <summary>
        /// The data source with the physical configurations. Required.
        /// </summary>
        public ObservableCollection<PhysicalConfiguration> DataSource { get; set; }

        /// <summary>
        /// The kind of value to validate.
        /// </summary>
        public PropertyType Property
        {
            get;
            set;
        }


        #endregion Properties

        #region Methods (Public)

        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            // Without a data source or an ads bus to compare, there is nothing to check, so the
            // value passes.
            if (DataSource == null || Current == null || !(Current is AdsBusConfiguration))
            {
                return true;
            }

            AdsBusConfiguration adsBus = (AdsBusConfiguration)Current;
            // Example: with Property = Offset and value "16", port, index group and capacity come
            // from Current and offset is 16. A null value ends in a NullReferenceException and a
            // non-convertible one in an InvalidCastException.
            int port = Property == PropertyType.AdsPort ? ((IConvertible)value).ToInt32(cultureInfo) : adsBus.AdsPort;
            long indexGroup = Property == PropertyType.IndexGroup ? ((IConvertible)value).ToInt64(cultureInfo) : adsBus.IndexGroup;
            int capacity = Property == PropertyType.Capacity ? ((IConvertible)value).ToInt32(cultureInfo) : adsBus.BufferCapacity;
            long offset = Property == PropertyType.Offset ? ((IConvertible)value).ToInt64(cultureInfo) : adsBus.Offset;

            foreach (PhysicalConfiguration config in DataSource)
            {
                // Current is skipped by reference, so another entry with equal values is still
                // compared.
                if (!ReferenceEquals(config, Current) && config.ChangeTracker.State != ObjectState.Deleted && config is AdsBusConfiguration)
                {
                    if (IsConflicting((AdsBusConfiguration)config, port, indexGroup, offset, capacity))
                    {
                        // The first conflict ends the loop; later entries are not examined.
                        throw new System.ComponentModel.DataAnnotations.ValidationException(ProvideDefaultErrorMessage());
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Ranges are half-open, from start to start plus length. Buses on different ports never
        /// conflict. Example: a candidate at start 100 with capacity 50 covers 100 to 149, so
        /// another bus starting at 140 conflicts and one starting at 150 does not.
        /// </summary>
        private bool IsConflicting(AdsBusConfiguration config, int adsPort, long indexGroup, long offset, int capacity)
        {
            if (config.AdsPort != adsPort)
            {
                return false;
            }

            // adsBus.IndexGroup + adsBus.Offset = start address, adsBus.Capacity/Length = address space.

            if ((config.IndexGroup + config.Offset >= indexGroup + offset) && (config.IndexGroup + config.Offset < indexGroup + offset + capacity))
            {
                return true;
            }

            // This reverse test catches overlaps where the candidate starts inside the other bus's
            // range. It applies even when the candidate capacity is 0, which makes the first test
            // always false.
            if ((indexGroup + offset >= config.IndexGroup + config.Offset) && (indexGroup + offset < config.IndexGroup + config.Offset + config.BufferCapacity))
            {
                return true;
            }

            return false;
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The address space of the ads bus must not conflict with that of any other ads bus.";
        }

        #endregion Methods
    }
}
