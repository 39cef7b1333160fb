/*
 * Builds an EtherCAT component model from a TwinCAT system-manager tree item and reads the
 * device's live state over ADS. FromTreeItem accepts only items of type 5 and takes the item name
 * and sub type name from the item. It gets the state list from GetDeviceState. GetDeviceState
 * finds the item's "InfoData" child and that child's "State" variable, reads the ADS port, index
 * group and offset from the variable's XML, reads one ushort, and hands it to DetectStates.
 * DetectStates splits the value into enum members. If the lookup, parsing or read fails, the error
 * is logged and the state list is empty; the component is still built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.SystemManagement.AbstractComponents;
using Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents;
using Cynerix.iM2.Logging;
using TCatSysManagerTypeLib;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class EtherCATBuilder
    {
        public static General.SystemManagement.ActualComponents.EtherCAT FromTreeItem(ITcSmTreeItem item)
        {
            // Any item type other than 5 throws, so callers must filter first, as
            // HardwareComponentDetector.AddItem does.
            if (item.ItemType == 5)
            {
                var template = new General.SystemManagement.AbstractComponents.EtherCAT();
                var name = item.Name;
                var description = item.ItemSubTypeName;
                
                // May be an empty list when the state could not be read.
                var state = GetDeviceState(item);
                return new General.SystemManagement.ActualComponents.EtherCAT(template, name, description, state);
            }
            throw new ArgumentException("Property is not a BOX type", "item");
        }

        /// <summary>
        /// Detect the state of an EtherCAT device. 
        /// </summary>
        /// <param name="item">TwinCAT Module with enum "EtherCatStateType"</param>
        /// <returns>state of the detected module</returns>
        private static List<EtherCATComponentStateType> GetDeviceState(ITcSmTreeItem item)
        {
            if (item.ItemType == 5)
            {
                try
                {
                    // First throws when either child is missing; the outer catch turns that into
                    // an empty list.
                    var stateResult = item.Cast<ITcSmTreeItem>().First(s => s.ItemType == 8 && s.Name == "InfoData")
                        .Cast<ITcSmTreeItem>().First(s => s.ItemType == 7 && s.Name == "State");
                    var xmlGetInfos = new XmlDocument();
                    xmlGetInfos.LoadXml(stateResult.ProduceXml(true));
                    try
                    {
                        // If this node is absent, SelectSingleNode returns null and the indexers
                        // below throw, which the inner catch handles.
                        var xmlResults = xmlGetInfos.SelectSingleNode("TreeItem/VarDef/AdsInfo");
                        // amsAddress holds the AmsPort text, not a full address; int.Parse throws
                        // on non-numeric text.
                        var amsAddress = int.Parse(xmlResults["AmsAddress"]["AmsPort"].InnerText);
                        var group = int.Parse(xmlResults["IndexGroup"].InnerText);
                        var offset = int.Parse(xmlResults["IndexOffset"].InnerText);
                        // ReadAny returns an object, so the cast unboxes the ushort read from the
                        // given port, group and offset.
                        var state = (ushort)AdsManager.ReadAny(amsAddress, group, offset, typeof (ushort));
                        return DetectStates(state);
                    }
                    catch (Exception ex)
                    {
                        // The inner catch covers parsing and the ADS read, and the outer catch
                        // covers the child lookup and XML loading; both log and return an empty
                        // list.
                        MlgLogger.Instance.WriteLogEntryAssync(ex, " GetDeviceState(ITcSmTreeItem item) " ,System.Diagnostics.TraceEventType.Error, PriorityFilter.InstrumentComponentInitializationFailed);
                        return new List<EtherCATComponentStateType>();
                    }
                }
                catch (Exception ex)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ex, " GetDeviceState(ITcSmTreeItem item) ", System.Diagnostics.TraceEventType.Error, PriorityFilter.InstrumentComponentInitializationFailed);
                    return new List<EtherCATComponentStateType>();
                }
            }
            // Items that are not of type 5 get no states.
            return new List<EtherCATComponentStateType>();
        }


        /// <summary>
        /// Detect EtherCAT device states due to AND filter. Used bits are declared
        /// in enum "EtherCATComponentStateType".
        /// </summary>
        /// <param name="state">state of EtherCAT device</param>
        /// <returns>list with states of EtherCAT device</returns>
        private static List<EtherCATComponentStateType> DetectStates(UInt16 state)
        {
            // Greedy decomposition: candidates no larger than the state are tried from largest to
            // smallest, and each one that still fits is subtracted. With members 1, 2 and 8 and
            // state 11, this takes 8 (rest 3), then 2 (rest 1), then 1 (rest 0).
            var listTmp = new List<EtherCATComponentStateType>();
            foreach (var t in (from t in Enum.GetValues(typeof(EtherCATComponentStateType)).Cast<EtherCATComponentStateType>()
                               where (ushort)t <= state
                               orderby t descending
                               select t).ToList())
            {
                // Stops as soon as the value is fully used up.
                if (state == 0)
                    break;

                // After earlier subtractions, a candidate can exceed what remains.
                if (state < (ushort)t)
                    continue;

                // Subtraction acts like a bit test only when members are distinct powers of two;
                // bits matching no member are left over and not reported.
                state = (UInt16)(state - (ushort)t);
                listTmp.Add(t);
            }
            return listTmp;
        }
    }
}
