using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Text;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks;
using Cynerix.iM2.Level2.DataLayer;
using Cynerix.iM2.Level2.Entities;
using Xunit;

namespace Cynerix.iM2.Level2.Tests
{
    public class EntityTests
    {
        [Fact]
        public void EditsAreTrackedAndRejectedBackToTheOriginal()
        {
            var telegram = new ReflectionTelegram { Name = "A" };
            Assert.Equal(ObjectState.Added, telegram.ChangeTracker.State);
            telegram.AcceptChanges();

            telegram.Name = "B";
            var item = new TelegramConfiguration { PropertyName = "C" };
            telegram.TelegramConfigurations.Add(item);
            Assert.Equal(ObjectState.Modified, telegram.ChangeTracker.State);
            Assert.Equal("A", telegram.ChangeTracker.OriginalValues["Name"]);
            Assert.Same(item, telegram.ChangeTracker.ObjectsAddedToCollectionProperties["TelegramConfigurations"].Single());

            ((IObjectWithChangeTracker)telegram).RejectChanges();
            Assert.Equal("A", telegram.Name);
            Assert.Empty(telegram.TelegramConfigurations);
            Assert.Equal(ObjectState.Unchanged, telegram.ChangeTracker.State);
            Assert.False(telegram.HasChanges);
        }

        [Fact]
        public void CloneCopiesTheGraphWithStatesAndRegisterBlocks()
        {
            var register = new RegisterTelegram { Name = "R1" };
            register.DataCollection.Capacity = 8;
            register.DataCollection.Add(new ResultBlock { PlaceId = 0, ResultName = "C" });
            var channel = new ChannelConfiguration { Name = "C1", Telegram = register, PhysicalConfiguration = new TcpIpClientConfiguration("127.0.0.1", 5000) };
            channel.AcceptChanges();
            channel.PhysicalConfiguration.MarkAsModified();

            ChannelConfiguration copy = channel.Clone();
            Assert.NotSame(channel.Telegram, copy.Telegram);
            Assert.Equal(ObjectState.Unchanged, copy.ChangeTracker.State);
            Assert.Equal(ObjectState.Modified, copy.PhysicalConfiguration.ChangeTracker.State);
            Assert.Equal(5000, ((TcpIpClientConfiguration)copy.PhysicalConfiguration).Port);
            var block = (ResultBlock)((RegisterTelegram)copy.Telegram).DataCollection.Single();
            Assert.Equal(("C", 4), (block.ResultName, block.Capacity));
        }

        [Fact]
        public void SavingAnEditedChannelCopiesItsSendEventOntoTheStoredOne()
        {
            var stored = new ChannelConfiguration { ID = 1, Name = "C1", WhenToSendOutTelegram = InstrumentOperation.OnNewSample };
            stored.AcceptChanges();
            ChannelConfiguration edited = stored.Clone();
            edited.WhenToSendOutTelegram = InstrumentOperation.OnNewResult;

            stored.Accept(edited);
            Assert.Equal(InstrumentOperation.OnNewResult, stored.WhenToSendOutTelegram);
            Assert.Equal(ObjectState.Modified, stored.ChangeTracker.State);
        }

        [Fact]
        public void StoredRegisterLayoutWithANestedCollectionReadsBackWhole()
        {
            var register = new RegisterTelegram { Name = "R1" };
            register.DataCollection.Capacity = 16;
            var nested = new RegisterTelegramBlockCollection { Capacity = 8 };
            nested.Add(new ResultBlock { PlaceId = 0, ResultName = "C" });
            register.DataCollection.Add(nested);
            register.DataCollection.Add(new ResultBlock { PlaceId = 0, ResultName = "Si" });

            register.ConstructValue();
            register.ConstructDataCollection();

            var read = register.DataCollection.OfType<RegisterTelegramBlockCollection>().Single();
            Assert.Equal("C", ((ResultBlock)read.Single()).ResultName);
            Assert.Equal("Si", register.DataCollection.OfType<ResultBlock>().Single().ResultName);
        }

        [Fact]
        public void ReflectionTelegramJoinsItsConfiguredValues()
        {
            var telegram = new ReflectionTelegram { Name = "T", Delimiter = ";" };
            telegram.TelegramConfigurations.Add(new TelegramConfiguration { LookUpTypeEnum = TelegramDataType.Result, PropertyName = "C" });
            telegram.TelegramConfigurations.Add(new TelegramConfiguration { LookUpTypeEnum = TelegramDataType.Sample, PropertyName = "Timestamp" });
            var data = new Data();
            data.AddResult(new Result("C", 2));
            data.AddSample(new TimedSample(1234));
            Assert.Equal("2;1234", Encoding.Unicode.GetString(telegram.GetData(data)));
        }

        [Fact]
        public void ModelLoadsAndClientQueriesTranslateToSql()
        {
            using (var context = new Level2Container())
            {
                string sql = ((ObjectQuery)context.ChannelConfiguration.Include("PhysicalConfiguration").Include("Telegram")).ToTraceString();
                Assert.Contains("[dbo].[ChannelConfiguration]", sql);
                Assert.Contains("[dbo].[PhysicalConfiguration]", sql);
                int port = 5000;
                ClientQuery query = ClientQuerySet.TcpIpServerConfigurations.Where(p => p.Port == port).OrderBy(p => p.Name).AsClientQuery();
                sql = context.PhysicalConfiguration.OfType<TcpIpServerConfiguration>().ApplyClientQuery(query).ToTraceString();
                Assert.Contains("'TcpIpServerConfiguration'", sql);
                Assert.Contains("5000", sql);
                Assert.Contains("ORDER BY", sql);
            }
        }
    }
}
