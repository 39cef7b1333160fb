/*
 * Turns an output-settings object into a fieldbus setup for ADS transfer, or returns null when no
 * setup applies. The public method builds a fresh chain of four private nodes on every call and
 * passes the settings to the head of that chain. Each node casts the settings to one subtype. If
 * the cast fails or the place is not mapped, the node defers to the next node. A shared base
 * method rejects null and unsupported telegram types before any node's own logic runs. No node
 * keeps state between calls, and each returned setup is a new object whose port, index group,
 * capacity and variable names are fixed constants.
 */
using System;
using Cynerix.iM2.Level2.Entities;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Framework
{
    public sealed class PhysicalConfigurationTranslator
    {
        /// <summary>
        /// Returns null for null input or for settings that no fieldbus translator recognises.
        /// </summary>
        public PhysicalConfiguration GetPhysicalConfiguration(MlgOperationArgumentOutputSettings outputConfiguration)
        {
            // This check runs before the chain is built, so null input allocates no nodes.
            if (outputConfiguration == null)
            {
                return null;
            }

            // Each assignment through Last appends to the end of the chain. The resulting order is
            // EtherNetIp, Modbus TCP, Profibus, then Profinet, and the first non-null result wins.
            LinkedTranslator result = new EtherNetIpTranslator();
            // After the first append, Last returns the Modbus TCP node, so this node is attached
            // after it rather than replacing it. Assigning result.Next three times in a row would
            // leave only the last node linked.
            result.Last.Next = new ModbusTcpTranslator();
            result.Last.Next = new ProfibusTranslator();
            result.Last.Next = new ProfinetTranslator();

            // Only the head is called here. Later nodes are reached through recursive calls, at
            // most four deep.
            return result.GetPhysicalConfiguration(outputConfiguration);
        }

        /// <summary>
        /// Chain-of-responsibility node: each node handles one settings subtype and passes
        /// everything else on.
        /// </summary>
        abstract class LinkedTranslator
        {
            /// <summary>
            /// Returns null for a place the node does not map, which sends the settings on to the
            /// next node. It is reached only through the base method, so it never sees null
            /// settings.
            /// </summary>
            protected abstract PhysicalConfiguration OnGetPhysicalConfiguration(MlgOperationArgumentOutputSettings outputConfiguration);

            /// <summary>
            /// Null marks the end of the chain. A node whose Next is null returns its own result
            /// even when that result is null.
            /// </summary>
            public LinkedTranslator Next { get; set; }

            /// <summary>
            /// Walks the whole chain on every call, so appending costs grow with the chain's
            /// length.
            /// </summary>
            public LinkedTranslator Last
            {
                get
                {
                    var result = this;
                    // For a single-node chain the loop does not run, and the node itself is
                    // returned.
                    while (result.Next != null)
                    {
                        result = result.Next;
                    }

                    return result;
                }
            }

            internal PhysicalConfiguration GetPhysicalConfiguration(MlgOperationArgumentOutputSettings outputConfiguration)
            {
                // Unspecified or Int32.MaxValue telegram types stop the whole chain with null.
                // Each node repeats this check before asking its own translator.
                if (outputConfiguration == null || outputConfiguration.OutputTelegramType == TelegramOutputType.NotSupported || (int)outputConfiguration.OutputTelegramType == Int32.MaxValue)
                {
                    return null;
                }
                
                PhysicalConfiguration result = OnGetPhysicalConfiguration(outputConfiguration);

                // A non-null result ends the walk, so later nodes never see settings that an
                // earlier node has already answered.
                if (result == null && Next != null)
                {
                    // The next node repeats the guard and then either answers or passes the
                    // settings on. For example, Profinet settings fail the EtherNetIp, Modbus TCP
                    // and Profibus casts, so the fourth node answers them.
                    result = Next.GetPhysicalConfiguration(outputConfiguration);
                }

                return result;
            }
        }

        sealed class EtherNetIpTranslator : LinkedTranslator
        {
            /// <summary>
            /// Ignores Place and always yields the single EtherNetIp setup.
            /// </summary>
            protected override PhysicalConfiguration OnGetPhysicalConfiguration(MlgOperationArgumentOutputSettings outputConfiguration)
            {
                // This cast alone decides whether the node applies. Settings of any other subtype
                // return null so that the next node is asked.
                MlgOperationArgumentOutputSettingsEthernetIp outputSetting = outputConfiguration as MlgOperationArgumentOutputSettingsEthernetIp;
                if (outputSetting == null)
                {
                    return null;
                }

                // With a 128-byte buffer, Profibus place Two spans 0x88 to 0x107. This offset of
                // 0x108 therefore starts right after that range, on the same port and index group.
                return new AdsEtherNetIpConfiguration
                {
                    AdsPort = 301,
                    BufferCapacity = 128,
                    IndexGroup = 0xF030,
                    Offset = 0x108,
                    InputVar = "Internal Automation.Inputs.EthernetIpLegacyIn0",
                    Name = "Ads EtherNetIp 1",
                    OutputVar = "Internal Automation.Outputs.EthernetIpLegacyOut0",
                    SwapLoByteHighByte = false,
                };
            }
        }

        sealed class ModbusTcpTranslator : LinkedTranslator
        {
            protected override PhysicalConfiguration OnGetPhysicalConfiguration(MlgOperationArgumentOutputSettings outputConfiguration)
            {
                MlgOperationArgumentOutputSettingsModbusTcp outputSetting = outputConfiguration as MlgOperationArgumentOutputSettingsModbusTcp;
                if (outputSetting == null)
                {
                    return null;
                }

                // These stay null so that a place the switch does not match can be detected after
                // it.
                string outputVar = null;
                string inputVar = null;
                string name = null;
                var offset = 0;

                // Only places One and Two are mapped. Any other place yields null, so no channel
                // is built for it.
                switch (outputSetting.Place)
                {
                    // The ModbusTCP input variable is assigned to OutputVar, and the output
                    // variable to InputVar.
                    case Places.Place1:

                        outputVar = "ModbusTCP.Inputs.Modbus_IN1";
                        inputVar = "ModbusTCP.Outputs.Modbus_OUT1";
                        name = "Ads Modbus Tcp 1";
                        offset = 0;

                        break;

                    case Places.Place2:

                        outputVar = "ModbusTCP.Inputs.Modbus_IN2";
                        inputVar = "ModbusTCP.Outputs.Modbus_OUT2";
                        name = "Ads Modbus Tcp 2";
                        // The second place starts 0x80 bytes after the first, matching the buffer
                        // capacity of 128.
                        offset = 0x80;

                        break;
                }

                // Both mapped cases set outputVar, so a null here means the Place value matched
                // neither case.
                if (outputVar == null)
                {
                    return null;
                }
                
                // Only the offset and the names differ between the two places. Port, index group
                // and capacity are the same for both.
                return new AdsModbusTcpConfiguration
                {
                    AdsPort = 302,
                    BufferCapacity = 128,
                    IndexGroup = 0xF020,
                    Offset = offset,
                    InputVar = inputVar,
                    Name = name,
                    OutputVar = outputVar,
                    SwapLoByteHighByte = false,
                };
            }
        }

        sealed class ProfibusTranslator : LinkedTranslator
        {
            protected override PhysicalConfiguration OnGetPhysicalConfiguration(MlgOperationArgumentOutputSettings outputConfiguration)
            {
                MlgOperationArgumentOutputSettingsProfibus outputSetting = outputConfiguration as MlgOperationArgumentOutputSettingsProfibus;
                if (outputSetting == null)
                {
                    return null;
                }

                string outputVar = null;
                string inputVar = null;
                string name = null;
                var offset = 0;

                // Places other than One and Two yield null. Unlike the Modbus node, input names go
                // to InputVar and output names go to OutputVar.
                switch (outputSetting.Place)
                {
                    case Places.Place1:

                        inputVar = "Internal Automation.Inputs.ProfibusLegacyIn0";
                        outputVar = "Internal Automation.Outputs.ProfibusLegacyOut0";
                        name = "Ads Profibus 1";
                        // With 128-byte buffers, place One spans 8 to 0x87 and place Two spans
                        // 0x88 to 0x107.
                        offset = 8;

                        break;

                    case Places.Place2:

                        outputVar = "Internal Automation.Outputs.ProfibusLegacyOut1";
                        inputVar = "Internal Automation.Inputs.ProfibusLegacyIn1";
                        name = "Ads Profibus 2";
                        // Place Two is 0x80 past place One's offset of 8, matching the 128-byte
                        // buffer.
                        offset = 0x88;

                        break;
                }

                if (outputVar == null)
                {
                    return null;
                }
                
                // Port 301 and index group 0xF030 are the same values the EtherNetIp node uses, so
                // these buffers share that address space with it.
                return new AdsProfibusConfiguration
                {
                    AdsPort = 301,
                    BufferCapacity = 128,
                    IndexGroup = 0xF030,
                    Offset = offset,
                    InputVar = inputVar,
                    Name = name,
                    OutputVar = outputVar,
                    SwapLoByteHighByte = false,
                };
            }
        }

        sealed class ProfinetTranslator : LinkedTranslator
        {
            protected override PhysicalConfiguration OnGetPhysicalConfiguration(MlgOperationArgumentOutputSettings outputConfiguration)
            {
                var outputSetting = outputConfiguration as MlgOperationArgumentOutputSettingProfinet;
                if (outputSetting == null)
                {
                    return null;
                }

                string outputVar = null;
                string inputVar = null;
                string name = null;
                var offset = 0;

                // As in the other place-based nodes, any Place other than One or Two leaves
                // outputVar null, and the node returns null.
                switch (outputSetting.Place)
                {
                    case Places.Place1:

                        outputVar = "ProfinetTask.Outputs.ProfinetOutputTerminal0";
                        inputVar = "ProfinetTask.Inputs.ProfinetInputTerminal0";
                        name = "Ads Profinet 1";
                        offset = 0x00;

                        break;

                    case Places.Place2:

                        outputVar = "ProfinetTask.Outputs.ProfinetOutputTerminal1";
                        inputVar = "ProfinetTask.Inputs.ProfinetInputTerminal1";
                        name = "Ads Profinet 2";
                        // 0xC8 is 200, the buffer capacity, so the two places sit back to back.
                        offset = 0xc8;

                        break;
                }

                // A null here hands the settings to Next, which is null for this last node, so the
                // whole chain returns null.
                if (outputVar == null)
                {
                    return null;
                }
                
                // Only this node uses port 303 and a 200-byte buffer. Place Two starts at 0xC8 and
                // ends at 0x18F, 400 bytes in total.
                return new AdsProfinetConfiguration
                {
                    AdsPort = 303,
                    BufferCapacity = 200,
                    IndexGroup = 0xF030,
                    Offset = offset,
                    InputVar = inputVar,
                    Name = name,
                    OutputVar = outputVar,
                    SwapLoByteHighByte = false,
                };
            }
        }
    }
}
