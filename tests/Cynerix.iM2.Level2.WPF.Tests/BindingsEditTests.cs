using System;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;
using Xunit;

namespace Cynerix.iM2.Level2.WPF.Tests
{
    public class BindingsEditTests
    {
        /// <summary>
        /// Two physical configurations, one telegram and channel C1 on the client. All are marked
        /// Unchanged so they look as if loaded from storage.
        /// </summary>
        private static BindingsModel StoredModel()
        {
            var model = new BindingsModel
            {
                PhysicalConfigurations = new ObservableCollection<PhysicalConfiguration>
                {
                    new TcpIpClientConfiguration { ID = 1, Name = "Client", IP = "127.0.0.1", Port = 15000 },
                    new SerialNoProtocolConfiguration { ID = 2, Name = "Serial", PortName = "COM1" }
                },
                Telegrams = new ObservableCollection<Telegram> { new ValueTelegram { ID = 1, Name = "T1", Value = "Temp: [Temp]" } },
                ChannelConfigurations = new ObservableCollection<ChannelConfiguration>()
            };
            model.ChannelConfigurations.Add(new ChannelConfiguration
            {
                ID = 1, Name = "C1", WhenToSendOutTelegram = InstrumentOperation.OnNewResult,
                PhysicalConfiguration = model.PhysicalConfigurations[0], Telegram = model.Telegrams[0]
            });
            // The Cast comes first so the telegrams and channels concatenate into one sequence of
            // change trackers.
            foreach (IObjectWithChangeTracker entity in model.PhysicalConfigurations.Cast<IObjectWithChangeTracker>()
                .Concat(model.Telegrams).Concat(model.ChannelConfigurations))
            {
                entity.MarkEntityAs(ObjectState.Unchanged);
            }
            return model;
        }

        // Cancel in the bindings list (BindingsListViewModel.OnBeginEdit/OnCancelEdit): edits, an added channel and
        // a deleted one are all rolled back.
        [Fact]
        public void CancelRollsBackEditsAddsAndDeletes()
        {
            BindingsModel model = StoredModel();
            ChannelConfiguration channel = model.ChannelConfigurations[0];
            PhysicalConfiguration client = model.PhysicalConfigurations[0];
            // The mementos are taken before any edit, and rollback returns to this point.
            var channels = new ChannelConfigurationCollectionMemento(model.ChannelConfigurations);
            var physicals = new PhysicalConfigurationCollectionMemento(model.PhysicalConfigurations);
            var telegrams = new TelegramCollectionMemento(model.Telegrams);

            channel.Name = "Renamed";
            // Relinks the channel to the serial configuration. Rollback must restore the client
            // link.
            channel.PhysicalConfiguration = model.PhysicalConfigurations[1];
            ((TcpIpClientConfiguration)client).Port = 16000;
            // The entity is marked Deleted while it is still in the list. Rollback must reset it
            // to Unchanged.
            EntityHelper.MarkEntityAs(client, ObjectState.Deleted);
            // An added channel, which rollback must remove.
            model.ChannelConfigurations.Add(new ChannelConfiguration { Name = "New" });

            channels.RollbackChanges();
            physicals.RollbackChanges();
            telegrams.RollbackChanges();

            Assert.Equal(new[] { "C1" }, model.ChannelConfigurations.Select(c => c.Name));
            // The same instance, not an equal copy.
            Assert.Same(client, channel.PhysicalConfiguration);
            Assert.Equal(15000, ((TcpIpClientConfiguration)client).Port);
            Assert.Equal(ObjectState.Unchanged, client.ChangeTracker.State);
        }

        // Opening the editor (BindingsListViewModel ctor -> Validate): stored channels are relinked by ID to the
        // instances the lists hold, and the empty choice heads several send events.
        [Fact]
        public void ValidateRelinksStoredChannelsById()
        {
            BindingsModel model = StoredModel();
            ChannelConfiguration channel = model.ChannelConfigurations[0];
            // Same ID as the stored client, but a different instance.
            var copy = new TcpIpClientConfiguration { ID = 1, Name = "Client" };
            channel.PhysicalConfiguration = copy;
            model.InstrumentOperations = new ReadOnlyCollection<InstrumentOperation>(
                new[] { InstrumentOperation.OnNewSample, InstrumentOperation.OnNewResult });

            model.Validate();

            // Validate replaced the copy with the list's instance that has ID 1.
            Assert.Same(model.PhysicalConfigurations[0], channel.PhysicalConfiguration);
            // Notset is inserted ahead of the operations that were given.
            Assert.Equal(InstrumentOperation.Notset, model.InstrumentOperations[0]);
        }

        [Fact]
        public void ValidateRejectsChannelOnUnknownPhysical()
        {
            BindingsModel model = StoredModel();
            ChannelConfiguration channel = model.ChannelConfigurations[0];
            // No physical configuration with ID 99 is in the list, so the channel cannot be
            // relinked.
            channel.PhysicalConfiguration = new TcpIpClientConfiguration { ID = 99 };

            Assert.Throws<ArgumentException>(() => model.Validate());
        }
    }
}
