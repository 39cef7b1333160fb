using System;
using Cynerix.iM2.Level2.DataLayer;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams
{
    /// <summary>
    /// A block that is associated with a measurement place.
    /// </summary>
    [Serializable]
    public abstract class RegisterTelegramPlaceBlock : RegisterTelegramBlock
    {
        #region fields

        /// <summary>
        /// -1 marks a block not yet bound to a place; such a block only matches Data whose PlaceId
        /// is also -1.
        /// </summary>
        private int _placeId = -1;

        #endregion

        #region overrides

        protected override bool ShouldCheckForChanges(Data data)
        {
            // Null data and data of another place leave the block untouched, so GetTrackedItem may
            // assume data is not null.
            return data != null && data.PlaceId == PlaceId;
        }

        protected override bool ShouldReset(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            // Same filter as for change checks: a transmission start at one place does not reset
            // blocks of other places.
            return data != null && data.PlaceId == PlaceId;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the place id that this block is associated with.
        /// </summary>
        public int PlaceId
        {
            get { return _placeId; }
            set
            {
                if (_placeId != value)
                {
                    _placeId = value;
                    OnPropertyChanged("PlaceId");
                }
            }
        }

        #endregion
    }
}
