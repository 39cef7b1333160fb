/*
 * Turns output settings and registers into the three lists Level2Manager.Configure takes: physical
 * configurations, telegrams and the channels joining them. Each output setting goes through
 * PhysicalConfigurationTranslator, and only the non-null results are kept. Each register goes
 * through RegisterTranslator. A channel is made for a physical configuration only where a
 * telegram's ID equals the RegisterId of that configuration's own output setting. All three lists
 * are handed to the manager in one call at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Level2;
using Cynerix.iM2.Level2.Entities;
using Register = Cynerix.MultilabGlobal.Service.General.DataEntities.Register;
using Cynerix.iM2.Instrument.Common;
using Cynerix.MultilabGlobal.Service.General.Argument;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Framework
{
    public class Level2Configuratator
    {
        public void Configurate(List<Register> registers, List<MlgOperationArgumentOutputSettings> configurationBuffer, Level2Manager manager)
        {
            List<ChannelConfiguration> channelConfigurations = new List<ChannelConfiguration>();
            List<Telegram> telegrams = new List<Telegram>();
            List<PhysicalConfiguration> physicalConfigurations = new List<PhysicalConfiguration>();
            // Keeps each kept physical configuration's source settings, so the matching loop can
            // reach its Register.RegisterId.
            Dictionary<PhysicalConfiguration, MlgOperationArgumentOutputSettings> configMap = new Dictionary<PhysicalConfiguration, MlgOperationArgumentOutputSettings>();
            foreach (MlgOperationArgumentOutputSettings outputSettings in configurationBuffer)
            {
                PhysicalConfiguration configuration = this.GetPhysicalConfiguration(outputSettings);
                if (configuration != null)
                {
                    physicalConfigurations.Add(configuration);
                    configMap.Add(configuration, outputSettings);
                }
            }

            foreach (Register register in registers)
            {
                // RegisterTranslator gives null for a null register, and that null is added to the
                // list like any other telegram.
                telegrams.Add(new RegisterTranslator().GetTelegram(register));
            }

            // A physical configuration with no matching telegram gets no channel, but it still
            // stays in physicalConfigurations and is passed to the manager.
            foreach (PhysicalConfiguration physical in physicalConfigurations)
            {
                // If several registers share an ID, only the first telegram in register order is
                // used. For example, configuration "Out1" with RegisterId 5 and telegram "T" with
                // ID 5 gives a channel named "Out1 - T".
                Telegram telegram = telegrams.FirstOrDefault(t => t.ID == configMap[physical].Register.RegisterId);
                if (telegram != null)
                {
                    var configuration = new ChannelConfiguration();
                    configuration.Name = physical.Name + " - " + telegram.Name;
                    configuration.Telegram = telegram;
                    configuration.PhysicalConfiguration = physical;
                    // Every channel made here sends its telegram on any change. No other setting
                    // is chosen.
                    configuration.WhenToSendOutTelegram = InstrumentOperation.OnAnyChange;
                    channelConfigurations.Add(configuration);
                }
            }



            manager.Configure(physicalConfigurations, telegrams, channelConfigurations);
        }

        private PhysicalConfiguration GetPhysicalConfiguration(MlgOperationArgumentOutputSettings outputConfiguration)
        {
            return new PhysicalConfigurationTranslator().GetPhysicalConfiguration(outputConfiguration);
        }
    }
}
