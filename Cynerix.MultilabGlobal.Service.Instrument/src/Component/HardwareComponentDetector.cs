/*
 * Opens the current TwinCAT boot configuration and collects every EtherCAT box found below the
 * first EtherCAT device into a System component in Operational state. GetCurrentHardwareComponents
 * looks up the "TIID" root and searches depth first for the first item of type 2 with sub type
 * 111. AddItem then walks that device's subtree and adds one EtherCATBuilder component for each
 * type-5 item. If no such device exists, an exception is thrown.
 */
using System;
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents;
using Cynerix.MultilabGlobal.Service.General.Utils;
using TCatSysManagerTypeLib;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class HardwareComponentDetector
    {
        public static General.SystemManagement.ActualComponents.System GetCurrentHardwareComponents()
        {
            var components = new General.SystemManagement.ActualComponents.System(new General.SystemManagement.AbstractComponents.System(),
                General.Enums.SystemComponentState.Operational);
            ITcSysManager tcCatSysManager = new TcSysManager();
            // The boot folder comes from the "TwinCATBoot" configuration value, falling back to
            // the given default.
            tcCatSysManager.OpenConfiguration(ConfigurationFile.readString("TwinCATBoot", "C:/TwinCAT/Boot") + "/CurrentConfig.tsm");

            //Find EtherCATMaster and Recursiv getting all EtherCAT Modules
            AddItem(GetFirstEtherCATDevice(tcCatSysManager.LookupTreeItem("TIID")), ref components);
            return components;
        }


        private static void AddItem(ITcSmTreeItem item, ref General.SystemManagement.ActualComponents.System list)
        {
            // Recursion continues below boxes as well, so nested boxes are added in depth-first,
            // parent-before-child order.
            if (item.ItemType == 5)
                list.Childs.Add(EtherCATBuilder.FromTreeItem(item));
            foreach (object t in item)
            {
                AddItem((ITcSmTreeItem) t, ref list);
            }
        }


        private static ITcSmTreeItem GetFirstEtherCATDevice(ITcSmTreeItem root)
        {
            var etherCATDevice = SearchFirstEtherCATDevice(root);
            // The search returns null when nothing matches, so this turns "not found" into an
            // exception.
            if (etherCATDevice == null)
                throw new Exception("Couldn't find the EtherCATDevice in the tree");
            return etherCATDevice;
        }


        private static ITcSmTreeItem SearchFirstEtherCATDevice(ITcSmTreeItem node)
        
        {
            // The first match in depth-first order wins; later EtherCAT devices are ignored.
            if (node.ItemType == 2 && node.ItemSubType == 111)
                return node;
            foreach (var t in node)
            {
                var treeItem = SearchFirstEtherCATDevice((ITcSmTreeItem)t);
                if (treeItem != null)
                    return treeItem;
            }
            return null;
        }
    }
}
