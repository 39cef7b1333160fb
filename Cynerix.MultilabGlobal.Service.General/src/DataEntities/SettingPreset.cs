using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A named settings version that Level2 or the operator can activate by name (table
    /// SettingPreset). IsActive is true for the preset of the active version.
    /// </summary>
    public class SettingPreset : DataEntityBase
    {
        public string Name { get; set; }

        public int VersionSetId { get; set; }

        public bool IsActive { get; set; }

        public static List<SettingPreset> SelectAll()
        {
            using (DataManager dm = new DataManager())
            {
                return dm.ExecuteSelect<SettingPreset>(
                    "SELECT sp.Name, sp.VersionSetId, CASE WHEN c.CurrentParamVersionId IS NULL THEN CAST(0 AS BIT) ELSE CAST(1 AS BIT) END IsActive " +
                    "FROM SettingPreset sp LEFT OUTER JOIN (SELECT CurrentParamVersionId FROM Config WHERE IsCurrentlyActive = 1) c " +
                    "ON c.CurrentParamVersionId = sp.VersionSetId ORDER BY sp.Name");
            }
        }
    }
}
