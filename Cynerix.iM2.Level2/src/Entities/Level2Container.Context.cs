/*
 * Entity Framework ObjectContext over physical, channel and telegram configurations and telegrams.
 * Every constructor ends in Initialize, which turns off proxy creation and hooks materialization.
 * Each loaded entity that has a change tracker is then marked unchanged and has its reference key
 * values stored right after it is read. The sets are created on first access and kept for the
 * context's lifetime.
 */
namespace Cynerix.iM2.Level2.Entities
{
    #region Using
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;

    using Cynerix.iM2.Dal;
    #endregion

    public class Level2Container : ObjectContext
    {
        /// <summary>
        /// The 'name=' form makes Entity Framework look the connection string up by that name in
        /// the application's configuration.
        /// </summary>
        public const string ConnectionString = "name=Level2Container";
        public const string ContainerName = "Level2Container";

        private ObjectSet<PhysicalConfiguration> _physicalConfiguration;
        private ObjectSet<ChannelConfiguration> _channelConfiguration;
        private ObjectSet<TelegramConfiguration> _telegramConfiguration;
        private ObjectSet<Telegram> _telegram;

        #region Constructors
    
        public Level2Container()
            : base(ConnectionString, ContainerName)
        {
            this.Initialize();
        }
    
        public Level2Container(string connectionString)
            : base(connectionString, ContainerName)
        {
            this.Initialize();
        }
    
        public Level2Container(EntityConnection connection)
            : base(connection, ContainerName)
        {
            this.Initialize();
        }
        
        private void Initialize()
        {
            this.ContextOptions.ProxyCreationEnabled = false;
            this.ObjectMaterialized += this.HandleObjectMaterialized;
        }
        
        /// <summary>
        /// Entities that do not implement IObjectWithChangeTracker are left as loaded.
        /// </summary>
        private void HandleObjectMaterialized(object sender, ObjectMaterializedEventArgs e)
        {
            IObjectWithChangeTracker entity = e.Entity as IObjectWithChangeTracker;
            if (entity != null)
            {
                // The tracking switch is saved before MarkAsUnchanged and put back in the finally,
                // even if that call throws, so materializing leaves the entity's setting as it
                // was. StoreReferenceKeyValues runs only after a successful mark.
                var originalValue = entity.ChangeTracker.ChangeTrackingEnabled;
                try
                {
                    entity.MarkAsUnchanged();
                }
                finally
                {
                    entity.ChangeTracker.ChangeTrackingEnabled = originalValue;
                }
                this.StoreReferenceKeyValues(entity);
            }       
        }
        #endregion

        #region ObjectSet Properties

        public ObjectSet<PhysicalConfiguration> PhysicalConfiguration
        {
            get
            {
                // Created once per context on first read; later reads return the same ObjectSet,
                // and the other set properties work the same way.
                return this._physicalConfiguration ?? (this._physicalConfiguration = this.CreateObjectSet<PhysicalConfiguration>("PhysicalConfiguration"));
            }
        }

        public ObjectSet<ChannelConfiguration> ChannelConfiguration
        {
            get
            {
                return this._channelConfiguration ?? (this._channelConfiguration = this.CreateObjectSet<ChannelConfiguration>("ChannelConfiguration"));
            }
        }

        public ObjectSet<TelegramConfiguration> TelegramConfiguration
        {
            get
            {
                return this._telegramConfiguration ?? (this._telegramConfiguration = this.CreateObjectSet<TelegramConfiguration>("TelegramConfiguration"));
            }
        }

        public ObjectSet<Telegram> Telegram
        {
            get
            {
                return this._telegram ?? (this._telegram = this.CreateObjectSet<Telegram>("Telegram"));
            }
        }

        #endregion
    }
}
