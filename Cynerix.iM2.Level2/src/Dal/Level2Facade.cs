/*
 * Reads and writes Level2 telegrams, physical configurations and channel configurations through
 * the inherited Repository, which is bound to the Level2Container context. Update takes client
 * entities carrying change-tracker states and loads the stored rows. It applies each change
 * against those loaded originals: deleted channel configurations first, then telegrams and
 * physical configurations, and then it saves. It next reloads telegrams and physical
 * configurations, points each changed channel configuration at the reloaded objects by name, and
 * saves again, so a channel configuration can reference rows created in the same call.
 */
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.BL;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;
using System.Data.Entity.Core.Objects;
using ChannelConfiguration = Cynerix.iM2.Level2.Entities.ChannelConfiguration;
using ObjectState = Cynerix.iM2.Dal.ObjectState;

namespace Cynerix.iM2.Level2.Dal
{
    public class Level2Facade : BaseFacade
    {
        public Level2Facade()
            : base("Level2Container")
        {
        }

        public IQueryable<Telegram> GetTelegrams()
        {
            return Repository.GetList<Telegram>();
        }

        public IQueryable<PhysicalConfiguration> GetPhysicalConfigurations()
        {
            return Repository.GetList<PhysicalConfiguration>();
        }

        public IQueryable<ChannelConfiguration> GetChannelConfigurations()
        {
            // Unlike the other getters, this one asks the repository to include the
            // PhysicalConfiguration and Telegram navigation properties.
            return Repository.GetList<ChannelConfiguration>(new List<string> { "PhysicalConfiguration", "Telegram" });
        }

        public void Update(IEnumerable<Telegram> telegrams,
            IEnumerable<PhysicalConfiguration> physicalConfigurations,
            IEnumerable<ChannelConfiguration> channelConfigurations)
        {
            // These are snapshots of the stored rows. Updates and deletes are applied to these
            // tracked objects, found by ID, and not to the incoming ones. First throws
            // InvalidOperationException if an incoming ID has no stored row.
            List<Telegram> originalTelegrams = GetTelegrams().ToList();
            List<PhysicalConfiguration> originalPhysicalConfigurations = GetPhysicalConfigurations().ToList();
            List<ChannelConfiguration> originalChannelConfigurations = GetChannelConfigurations().ToList();

            // An entity in state Added that already has a nonzero ID is treated as an existing
            // row. It is switched to Modified and later merged into its original rather than
            // inserted. For example, ID 7 marked Added becomes an update of row 7.
            telegrams.Where(t => t.ChangeTracker.State == ObjectState.Added && t.ID != 0).ToList().ForEach(
                t => t.MarkAsModified());
            physicalConfigurations.Where(t => t.ChangeTracker.State == ObjectState.Added && t.ID != 0).ToList().
                ForEach(t => t.MarkAsModified());
            channelConfigurations.Where(t => t.ChangeTracker.State == ObjectState.Added && t.ID != 0).ToList().ForEach(
                t => t.MarkAsModified());

            // delete ChannelConfiguration
            channelConfigurations.Where(c => c.ChangeTracker.State == ObjectState.Deleted).ToList().ForEach(
                c => Repository.DeleteEntity(originalChannelConfigurations.First(o => o.ID == c.ID)));

            // Added telegrams go to the unit of work as they are. A Modified telegram is copied
            // into its stored original via Accept, and that original is updated. A Deleted
            // telegram causes its stored original to be deleted.
            telegrams.Where(t => t.ChangeTracker.State != ObjectState.Unchanged)
                .ToList()
                .ForEach(t =>
                             {
                                 switch (t.ChangeTracker.State)
                                 {
                                     case ObjectState.Added:
                                         Repository.UoW.Add(t, "Telegram");
                                         break;
                                     case ObjectState.Modified:
                                         Telegram originalTelegram = originalTelegrams.First(o => o.ID == t.ID);
                                         originalTelegram.Accept(t);
                                         Repository.UpdateEntity(originalTelegram);
                                         break;
                                     case ObjectState.Deleted:
                                         Repository.DeleteEntity(originalTelegrams.First(o => o.ID == t.ID));
                                         break;
                                 }
                             });

            // Physical configurations get the same three-way handling as telegrams.
            physicalConfigurations.Where(t => t.ChangeTracker.State != ObjectState.Unchanged)
                .ToList()
                .ForEach(t =>
                             {
                                 switch (t.ChangeTracker.State)
                                 {
                                     case ObjectState.Added:
                                         Repository.UoW.Add(t, "PhysicalConfiguration");
                                         break;
                                     case ObjectState.Modified:
                                         PhysicalConfiguration originalPhysicalConfiguration =
                                             originalPhysicalConfigurations.First(o => o.ID == t.ID);
                                         originalPhysicalConfiguration.Accept(t);
                                         Repository.UpdateEntity(originalPhysicalConfiguration);
                                         break;
                                     case ObjectState.Deleted:
                                         Repository.DeleteEntity(originalPhysicalConfigurations.First(o => o.ID == t.ID));
                                         break;
                                 }
                             });
            (Repository.UoW.Orm as ObjectContext).SaveChanges();

            // Since we have saved new entities we need to read out existing configurations in order to
            // have entities tracked by the 'real deal' and not faked entities
            originalTelegrams = GetTelegrams().ToList();
            originalPhysicalConfigurations = GetPhysicalConfigurations().ToList();

            // now save configuration
            channelConfigurations.Where(t => t.ChangeTracker.State != ObjectState.Unchanged && t.ChangeTracker.State != ObjectState.Deleted)
                .ToList()
                .ForEach(t =>
                {
                    // Links are matched by Name rather than ID so that objects inserted by the
                    // first save are found. The incoming Telegram and PhysicalConfiguration must
                    // be non-null and each name must match a stored row, or First throws.
                    t.Telegram = originalTelegrams.First(o => o.Name.Equals(t.Telegram.Name));
                    t.PhysicalConfiguration = originalPhysicalConfigurations.First(o => o.Name.Equals(t.PhysicalConfiguration.Name));
                    switch (t.ChangeTracker.State)
                    {
                        case ObjectState.Added:
                            Repository.UoW.Add(t, "ChannelConfiguration");
                            break;
                        case ObjectState.Modified:
                            // originalChannelConfigurations is still the list loaded at the start
                            // of Update. Only telegrams and physical configurations were reloaded.
                            ChannelConfiguration originalChannelConfiguration = originalChannelConfigurations.First(o => o.ID == t.ID);
                            originalChannelConfiguration.Accept(t);
                            Repository.UpdateEntity(originalChannelConfiguration);
                            break;
                    }

                }); 
            (Repository.UoW.Orm as ObjectContext).SaveChanges();
        }
    }
}
