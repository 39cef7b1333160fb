/*
 * Opens a modal details dialog to add or edit a physical connection configuration, picking the
 * view and view model pair from the configuration's type. The add path tests the requested Type in
 * a fixed order and, on confirmation, passes the new configuration back through the out parameter.
 * The edit path tests the runtime type of an existing item and hands that item to the view model,
 * which changes it in place. Both return the dialog's result, or null when no branch matches, so
 * callers treat anything other than true as no change.
 */
using System;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Converters;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class PhysicalDetailsViewSelector
    {
        /// <summary>
        /// Returns the dialog's result and sets configuration only when the user confirms with
        /// true; on false, null or an unmatched type it stays null. protocolId is passed on only to
        /// the serial view model.
        /// </summary>
        public bool? ResultDetailsViewAdd(PhysicalsListViewModel parentViewModel, Type option, ProtocolId protocolId, out PhysicalConfiguration configuration)
        {
            configuration = null;

            // TCP/IP client, TCP/IP server and serial are matched by exact type, so a subclass of
            // them falls through these tests. The ADS bus and HMS branches use IsAssignableFrom,
            // so any type derived from those bases also matches.
            if (option == typeof(TcpIpClientConfiguration))
            {
                var physicalDetailsViewModel = new TcpIpClientDetailsViewModel(parentViewModel);
                // The title is "Add a new " followed by the converter's display text for the
                // chosen type. The final false is the flag the edit path passes as true.
                bool? result = Prompt.ShowDialog(new TcpIpClientDetailsView(), physicalDetailsViewModel, "Add a new " + new PhysicalToDeviceTypeConverter().Convert(option, null, null, System.Globalization.CultureInfo.CurrentCulture), 300, 300, false);
                // The check is the same as result == true. Physical is read before Dispose, so the
                // confirmed configuration is taken from the view model while it is still live.
                if (result.HasValue && result == true)
                {
                    configuration = physicalDetailsViewModel.Physical;
                    physicalDetailsViewModel.Dispose();
                }
                return result;
            }

            if (option == typeof(TcpIpServerConfiguration))
            {
                var physicalDetailsViewModel = new TcpIpServerDetailsViewModel(parentViewModel);
                bool? result = Prompt.ShowDialog(new TcpIpServerDetailsView(), physicalDetailsViewModel, "Add a new " + new PhysicalToDeviceTypeConverter().Convert(option, null, null, System.Globalization.CultureInfo.CurrentCulture), 300, 400, false);
                if (result.HasValue && result == true)
                {
                    configuration = physicalDetailsViewModel.Physical;
                    physicalDetailsViewModel.Dispose();
                }

                return result;
            }

            if (option == typeof(SerialConfiguration))
            {
                var physicalDetailsViewModel = new SerialDetailsViewModel(parentViewModel, protocolId);
                bool? result = Prompt.ShowDialog(new SerialDetailsView(), physicalDetailsViewModel, "Add a new " + new PhysicalToDeviceTypeConverter().Convert(option, null, null, System.Globalization.CultureInfo.CurrentCulture), 300, 400, false);
                if (result.HasValue && result == true)
                {
                    configuration = physicalDetailsViewModel.Physical;
                    physicalDetailsViewModel.Dispose();
                }

                return result;
            }

            if (typeof(AdsBusConfiguration).IsAssignableFrom(option))
            {
                // The ADS view model is given option itself, because several concrete ADS types
                // can reach this branch.
                var physicalDetailsViewModel = new AdsBusDetailsViewModel(parentViewModel, option);
                bool? result = Prompt.ShowDialog(new AdsBusDetailsView(), physicalDetailsViewModel, "Add a new " + new PhysicalToDeviceTypeConverter().Convert(option, null, null, System.Globalization.CultureInfo.CurrentCulture), 300, 400, false);
                if (result.HasValue && result == true)
                {
                    configuration = physicalDetailsViewModel.Physical;
                    physicalDetailsViewModel.Dispose();
                }

                return result;
            }

            if (typeof(HmsProfibusConfiguration).IsAssignableFrom(option))
            {
                var physicalDetailsViewModel = new HmsProfibusDetailsViewModel(parentViewModel);
                bool? result = Prompt.ShowDialog(new HmsProfibusDetailsView(), physicalDetailsViewModel, "Add a new " + new PhysicalToDeviceTypeConverter().Convert(option, null, null, System.Globalization.CultureInfo.CurrentCulture), 300, 300, false);
                if (result.HasValue && result == true)
                {
                    configuration = physicalDetailsViewModel.Physical;
                    physicalDetailsViewModel.Dispose();
                }

                return result;
            }

            if (typeof(HmsEtherNetIpConfiguration).IsAssignableFrom(option))
            {
                var physicalDetailsViewModel = new HmsEtherNetIpDetailsViewModel(parentViewModel);
                bool? result = Prompt.ShowDialog(new HmsEtherNetIpDetailsView(), physicalDetailsViewModel, "Add a new " + new PhysicalToDeviceTypeConverter().Convert(option, null, null, System.Globalization.CultureInfo.CurrentCulture), 300, 300, false);
                if (result.HasValue && result == true)
                {
                    configuration = physicalDetailsViewModel.Physical;
                    physicalDetailsViewModel.Dispose();
                }

                return result;
            }


            // No type matched, so configuration stays null and the caller's added == true test
            // fails.
            return null;
        }

        /// <summary>
        /// Uses the same order as the add path, but with is checks. Because is also matches
        /// subclasses, a type derived from an earlier-listed type takes that earlier branch. Each
        /// view model gets the existing item and ObjectAccessLevel.Edit, so any edits land on item
        /// itself, and the title is "Edit " plus the item's name.
        /// </summary>
        public bool? ResultDetailsViewEdit(PhysicalsListViewModel parentViewModel, PhysicalConfiguration item)
        {
            if (item is TcpIpClientConfiguration)
            {
                var physicalDetailsViewModel = new TcpIpClientDetailsViewModel(parentViewModel, (TcpIpClientConfiguration)item, ObjectAccessLevel.Edit);
                return Prompt.ShowDialog(new TcpIpClientDetailsView(), physicalDetailsViewModel, "Edit " + item.Name, 300, 300, true);
            }

            if (item is TcpIpServerConfiguration)
            {
                var physicalDetailsViewModel = new TcpIpServerDetailsViewModel(parentViewModel, (TcpIpServerConfiguration)item, ObjectAccessLevel.Edit);
                return Prompt.ShowDialog(new TcpIpServerDetailsView(), physicalDetailsViewModel, "Edit " + item.Name, 300, 400, true);
            }

            if (item is SerialConfiguration)
            {
                var physicalDetailsViewModel = new SerialDetailsViewModel(parentViewModel, (SerialConfiguration)item, ObjectAccessLevel.Edit);
                return Prompt.ShowDialog(new SerialDetailsView(), physicalDetailsViewModel, "Edit " + item.Name, 300, 400, true);
            }

            if (item is AdsBusConfiguration)
            {
                var physicalDetailsViewModel = new AdsBusDetailsViewModel(parentViewModel, (AdsBusConfiguration)item, ObjectAccessLevel.Edit);
                return Prompt.ShowDialog(new AdsBusDetailsView(), physicalDetailsViewModel, "Edit " + item.Name, 300, 400, true);
            }

            if (item is HmsProfibusConfiguration)
            {
                var physicalDetailsViewModel = new HmsProfibusDetailsViewModel(parentViewModel, (HmsProfibusConfiguration)item, ObjectAccessLevel.Edit);
                return Prompt.ShowDialog(new HmsProfibusDetailsView(), physicalDetailsViewModel, "Edit " + item.Name, 300, 300, true);
            }

            if (item is HmsEtherNetIpConfiguration)
            {
                var physicalDetailsViewModel = new HmsEtherNetIpDetailsViewModel(parentViewModel, (HmsEtherNetIpConfiguration)item, ObjectAccessLevel.Edit);
                return Prompt.ShowDialog(new HmsEtherNetIpDetailsView(), physicalDetailsViewModel, "Edit " + item.Name, 300, 300, true);
            }

            // Unknown types return null, so OnEdit in the list view model skips the bindings
            // refresh.
            return null;

        }
    }
}
