/*
 * Holds the fixed names the automation client uses to address TwinCAT process data: port numbers
 * and symbolic I/O variable paths for EtherNet/IP, 4-20mA, Modbus TCP, Modbus RTU, BCD, Profibus
 * and Profinet. Every value is a compile-time constant, so it is copied into each caller when that
 * caller is built.
 */
namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    internal static class AutomationConfiguration
    {
        #region SPS-Variable Mapping in AutomationEngine -> EtherCAT I/O Devices -> Names must be same as in TwinCAT configuration

        /********************** PLC port's:**********************/
        public const int ADS_PORT_301 = 301;
        public const int ADS_PORT_302 = 302;
        public const int ADS_PORT_303 = 303;
        public const int ADS_PORT_811 = 811;

        /********************** EtherNetIp variable's for Legacy **********************/
        public const string ETHERNETIP_INPUT_VAR = "Internal Automation.Inputs.EthernetIpLegacyIn0";
        public const string ETHERNETIP_OUTPUT_VAR_PLACE_1 = "Internal Automation.Outputs.EthernetIpLegacyOut0";
        public const string ETHERNETIP_OUTPUT_VAR_PLACE_2 = "Internal Automation.Outputs.EthernetIpLegacyOut1";

        /********************** 4-20mA variable's for Automation **********************/
        public const string MAOUT_OUTPUT_VAR_FORMAT = "Internal Automation.Outputs.MilliAmp{0}Channel";

        /********************** Modbus-Tcp variable's **********************/
        public const string MODBUSTCP_INPUT_VAR_PLACE_1 = "ModbusTCP.Outputs.Modbus_OUT1";
        public const string MODBUSTCP_INPUT_VAR_PLACE_2 = "ModbusTCP.Outputs.Modbus_OUT2";
        public const string MODBUSTCP_OUTPUT_VAR_PLACE_1 = "ModbusTCP.Inputs.Modbus_IN1";
        public const string MODBUSTCP_OUTPUT_VAR_PLACE_2 = "ModbusTCP.Inputs.Modbus_IN2";

        /********************** Modbus-RTU variable's**********************/
        public const string MODBUSRTU1_INPUT_VAR = ".Inputs_Modbus_RTU_PlaceA";
        public const string MODBUSRTU1_OUTPUT_VAR = ".Outputs_Modbus_RTU_PlaceA";
        public const string MODBUSRTU1_SLAVEID = ".SlaveID_PlaceA";

        /********************** BCD output variable's **********************/
        public const string BCD1_OUTPUT_VAR_0 = "Internal Automation.Outputs.BcdOut1_0";
        public const string BCD1_OUTPUT_VAR_1 = "Internal Automation.Outputs.BcdOut1_1";
        public const string BCD2_OUTPUT_VAR_0 = "Internal Automation.Outputs.BcdOut2_0";
        public const string BCD2_OUTPUT_VAR_1 = "Internal Automation.Outputs.BcdOut2_1";

        /********************** Profibus variable's for automation **********************/
        public const string PROFIBUS1_INPUT_VAR = "Internal Automation.Inputs.ProfibusLegacyIn0";
        public const string PROFIBUS1_OUTPUT_VAR = "Internal Automation.Outputs.ProfibusLegacyOut0";
        public const string PROFIBUS2_OUTPUT_VAR = "Internal Automation.Outputs.ProfibusLegacyOut1";
        public const string PROFIBUS2_INPUT_VAR = "Internal Automation.Inputs.ProfibusLegacyIn1";

        /********************** Profinet variable's for automation **********************/
        public const string PROFINET1_OUTPUT_VAR = "ProfinetTask.Outputs.ProfinetOutputTerminal0";
        public const string PROFINET1_INPUT_VAR = "ProfinetTask.Inputs.ProfinetInputTerminal0";
        public const string PROFINET2_OUTPUT_VAR = "ProfinetTask.Outputs.ProfinetOutputTerminal1";
        public const string PROFINET2_INPUT_VAR = "ProfinetTask.Inputs.ProfinetInputTerminal1";

        #endregion
    }
}
