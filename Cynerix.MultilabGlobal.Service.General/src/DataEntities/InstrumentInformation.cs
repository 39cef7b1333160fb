/*
 * Supplies information about the connected instrument as constants: GetInstrumentInformation
 * builds a new object with a fixed name and a mode of "-" without reading the database.
 */
using System.Security.Cryptography.X509Certificates;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Info about currently connected instrument
    /// </summary>
    public class InstrumentInformation : DataEntityBase
    {
        #region Properties

        public string Name { get; set; }
        public string Mode { get; set; }

        #endregion

        #region Selects

        public static InstrumentInformation GetInstrumentInformation()
        {
            return new InstrumentInformation()
            {
                Mode = "-",
                Name = "ME 482",
            };
        }

        #endregion
    }
}
