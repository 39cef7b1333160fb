using System;
using System.Xml.Serialization;
using Cynerix.iM2.Level2.DataLayer;
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams
{
    /// <summary>
    /// A block that is associated with either a place or a channel,
    /// providing values for the telegram.
    /// </summary>
    [Serializable]
    public abstract class RegisterTelegramBlock : DataItem
    {
        #region fields

        /// <summary>
        /// Last value passed to UpdateTrackedItem; null after a reset or after the block was marked
        /// with a DataState, so the next real value always counts as a change.
        /// </summary>
        private object _trackedItem;

        #endregion

        #region methods

        /// <summary>
        /// Reset this block on the start of a telegram transmission.
        /// </summary>
        /// <param name="level2Data">Data to use for reset logic.</param>
        public void Reset(Data level2Data)
        {
            // Subclasses that return false here keep both their value and tracked item across a
            // transmission start.
            if (ShouldReset(level2Data))
            {
                // Cleared before OnReset so that the first value found after the reset is pushed
                // again even if it is the same object as before.
                _trackedItem = null;
                OnReset(level2Data);
            }
        }

        /// <summary>
        /// Check for new, updated or removed tracked item value.
        /// </summary>
        /// <remarks>
        /// Updates the block state and the tracked item value accordingly.
        /// </remarks>
        /// <param name="level2Data">Data to check for.</param>
        public void CheckForChanges(Data level2Data)
        {
            // For place and channel blocks this also filters out data of other places, so one Data
            // instance only updates the blocks of its own place.
            if (ShouldCheckForChanges(level2Data))
            {
                object newItem = null;

                try
                {
                    // A null from GetTrackedItem means "no value" and is treated as Unused, not as
                    // an error.
                    newItem = GetTrackedItem(level2Data);
                    if (newItem == null)
                    {
                        SyncLogger.LogCategory(CategorySource.AhSendWorkerThread_Hlc, Name + ": value reset");
                        newItem = DataState.Unused;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while reading the value turns the block Invalid instead of
                    // leaving the old value in place.
                    SyncLogger.LogCategory(CategorySource.AhSendWorkerThread_Hlc, Name + ": value error -> " + ex.Message);
                    newItem = DataState.Invalid;
                }

                // get data state from new item and update
                if (typeof(DataState).IsInstanceOfType(newItem))
                {
                    // A DataState result is a status, not a value: it is never passed to
                    // UpdateTrackedItem.
                    var itemState = (DataState)newItem;
                    // Marking only on a state change avoids logging and re-marking the same state
                    // on every check.
                    if (this.State != itemState)
                    {
                        // Dropping the tracked item here makes the next real value count as new
                        // even if it equals the one held before the state change.
                        _trackedItem = null;
                        SyncLogger.LogCategory(CategorySource.AhSendWorkerThread_Hlc, Name + ": value marked as " + itemState.ToString());
                        MarkAs(itemState);
                    }

                    // Returning here skips the value comparison, so a state never ends up stored
                    // as the tracked item.
                    return;
                }

                // Compared by reference through ObjectHelper, so a boxed value type read anew on
                // each check may count as a change even when equal.
                if (!ObjectHelper.ReferenceEquals(_trackedItem, newItem))
                {
                    _trackedItem = newItem;
                    UpdateTrackedItem(_trackedItem);
                }
            }
        }

        /// <summary>
        /// Get the new value if the tracked item for changes.
        /// </summary>
        /// <param name="level2Data">Data to use for tracked item determination</param>
        /// <returns>New tracked item value</returns>
        protected abstract object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data level2Data);

        /// <summary>
        /// Update the tracked item value.
        /// </summary>
        /// <param name="trackedItem">New value of the tracked item</param>
        protected virtual void UpdateTrackedItem(object trackedItem)
        {
            // trackedItem is never null here: CheckForChanges replaces null by DataState.Unused
            // before calling this.
            SyncLogger.LogCategory(CategorySource.AhSendWorkerThread_Hlc, Name + ": value changed -> " + trackedItem.ToString());
            SetValue(trackedItem);
        }

        /// <summary>
        /// Check whether block should be reset on a telegram transmission reset.
        /// </summary>
        /// <param name="level2Data">Data to use for the check</param>
        protected virtual bool ShouldReset(Cynerix.iM2.Level2.DataLayer.Data level2Data)
        {
            return true;
        }

        /// <summary>
        /// Executed when the block is requested to be reset.
        /// </summary>
        /// <param name="level2Data">Data to use for the block reset</param>
        protected virtual void OnReset(Cynerix.iM2.Level2.DataLayer.Data level2Data)
        {
            // Default reset marks the value Unused; subclasses override ShouldReset to keep values
            // that must survive until written out.
            MarkAs(DataState.Unused);
        }

        /// <summary>
        /// Check whether block should be checked for tracked item changes.
        /// </summary>
        /// <param name="level2Data">Data to use for the check</param>
        protected virtual bool ShouldCheckForChanges(Cynerix.iM2.Level2.DataLayer.Data level2Data)
        {
            return true;
        }

        #endregion

        public RegisterTelegramBlock()
            : base()
        {
            // The GUID suffix keeps names unique when several blocks of the same type exist;
            // ToString here calls the abstract TypeId.
            this.Name = this.ToString() + "_" + Guid.NewGuid();
        }

        public override string ToString()
        {
            return TypeId.ToString();
        }

        /// <summary>
        /// Gets the id of this block type.
        /// </summary>
        [XmlIgnore]
        public abstract RegisterTelegramBlockTypes TypeId { get; }
    }
}
