using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;

namespace Cynerix.iM2.Dal
{
    public static class ObjectContextExtensions
    {
        /// <summary>
        /// Copies the key values of the entity's single-valued references, as the context holds them, into
        /// ChangeTracker.ExtendedProperties under "Navigation.KeyMember", so they travel with the detached entity.
        /// </summary>
        public static void StoreReferenceKeyValues(this ObjectContext context, IObjectWithChangeTracker entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            if (!context.ObjectStateManager.TryGetObjectStateEntry(entity, out ObjectStateEntry _))
            {
                return;
            }
            RelationshipManager relationshipManager = context.ObjectStateManager.GetRelationshipManager(entity);
            var objectType = context.MetadataWorkspace.GetItem<EntityType>(entity.GetType().FullName, DataSpace.OSpace);
            var entityType = (EntityType)context.MetadataWorkspace.GetEdmSpaceType(objectType);
            foreach (NavigationProperty navigationProperty in entityType.NavigationProperties)
            {
                if (navigationProperty.ToEndMember.RelationshipMultiplicity == RelationshipMultiplicity.Many)
                {
                    continue;
                }
                var reference = relationshipManager.GetRelatedEnd(navigationProperty.RelationshipType.FullName,
                    navigationProperty.ToEndMember.Name) as EntityReference;
                EntityKey key = reference?.EntityKey;
                if (key == null || key.IsTemporary)
                {
                    continue;
                }
                foreach (EntityKeyMember keyMember in key.EntityKeyValues)
                {
                    entity.ChangeTracker.ExtendedProperties[navigationProperty.Name + "." + keyMember.Key] = keyMember.Value;
                }
            }
        }
    }
}
