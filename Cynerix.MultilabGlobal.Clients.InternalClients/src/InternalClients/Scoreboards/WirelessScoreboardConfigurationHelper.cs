/*
 * Builds parts of a wireless scoreboard configuration. A single place is wrapped and passed on to
 * the overload that takes several places. Enabled scoreboard metadata entries are turned into text
 * areas, one per area id, each listing its text items. Each metadata type is mapped onto the
 * protocol's matching text item value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Generation.V2;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards
{
    internal partial class WirelessScoreboardConfigurationHelper
    {
        /// <summary>
        /// Wraps the place in a one-element array so that single and multiple places share one
        /// path.
        /// </summary>
        internal static RvpConfiguration CreateConfiguration(Places place, bool clearTextAreas)
        {
            return CreateConfiguration(new[] { place }, clearTextAreas);
        }
        
        /// <summary>
        /// Returns null rather than an empty array, both for null input and when no entry is
        /// enabled. Entries are sorted by area id and then by metadata type, and GroupBy keeps that
        /// order. So entries (area 2, Place) and (area 1, BarCode) yield area 1 before area 2, with
        /// each area's items in enum order.
        /// </summary>
        private static Core.Protocols.Rvp.Commands.V2.Model.TextArea[] ConvertToTextAreas(ScoreboardMetadata[] scoreboardMetadataItems)
        {
            ScoreboardMetadata[] orderedItems = scoreboardMetadataItems
                ?.Where(s => s.Enabled)
                .OrderBy(s => s.AreaId)
                .ThenBy(s => s.MetadataItem)
                .ToArray();

            if (orderedItems == null || orderedItems.Length == 0)
            {
                return null;
            }

            List<Core.Protocols.Rvp.Commands.V2.Model.TextArea> textAreas = new List<Core.Protocols.Rvp.Commands.V2.Model.TextArea>();
            foreach (IGrouping<int, ScoreboardMetadata> groupByAreaId in orderedItems.GroupBy(i => i.AreaId).ToArray())
            {
                ScoreboardMetadata[] metadataItemsPerArea = groupByAreaId.ToArray();
                if (metadataItemsPerArea.Any())
                {
                    List<Core.Protocols.Rvp.Commands.V2.Model.TextItem> textItems = new List<Core.Protocols.Rvp.Commands.V2.Model.TextItem>();
                    foreach (ScoreboardMetadata metadata in metadataItemsPerArea)
                    {
                        textItems.Add(Convert(metadata.MetadataItem));
                    }
                    // The int area id is narrowed to a byte, as the protocol text area takes it.
                    Core.Protocols.Rvp.Commands.V2.Model.TextArea textArea = new Core.Protocols.Rvp.Commands.V2.Model.TextArea((byte)groupByAreaId.Key, textItems.ToArray());
                    textAreas.Add(textArea);
                }
            }

            return textAreas.ToArray();
        }

        /// <summary>
        /// Only five metadata types have a text item. Any other value throws
        /// ArgumentOutOfRangeException, which also aborts ConvertToTextAreas.
        /// </summary>
        private static Core.Protocols.Rvp.Commands.V2.Model.TextItem Convert(ScoreboardMetadataType scoreboardMetadataType)
        {
            switch (scoreboardMetadataType)
            {
                case ScoreboardMetadataType.BarCode:
                    return Core.Protocols.Rvp.Commands.V2.Model.TextItem.BarCode;
                case ScoreboardMetadataType.LotNumber:
                    return Core.Protocols.Rvp.Commands.V2.Model.TextItem.LotNo;
                case ScoreboardMetadataType.MethodIdentifier:
                    return Core.Protocols.Rvp.Commands.V2.Model.TextItem.MethodIdentification;
                case ScoreboardMetadataType.Place:
                    return Core.Protocols.Rvp.Commands.V2.Model.TextItem.Place;
                case ScoreboardMetadataType.ResultDateTime:
                    return Core.Protocols.Rvp.Commands.V2.Model.TextItem.ResultDateTime;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scoreboardMetadataType), scoreboardMetadataType, null);
            }
        }
    }
}
