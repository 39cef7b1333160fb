/*
 * Builds a fixed set of sample History measurement rows for the WPF client and exposes them three
 * ways: as the raw list, as a grouped and date-sorted collection view over that list, and as a
 * string-keyed dictionary. All the work happens in the constructor, which fills the list, then
 * creates the view and adds its grouping and sort rules, then registers the list in the
 * dictionary. When construction ends, the view and every dictionary entry refer to the one list
 * instance, so a change made through one path is visible through the others. None of the property
 * setters rebuild the other two objects, so replacing one of them afterwards breaks that link. A
 * control bound to IcvMeasurements gets grouped, newest-first rows with no extra code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using Cynerix.MultilabGlobal.CustomCollections;
using System.Collections.ObjectModel;
namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// The constructor puts its sample rows in the fields below and not in the inherited
    /// ObservableCollection storage, so callers reach the rows through the three properties rather
    /// than through the base collection's own items or change events.
    /// </summary>
    public class HistoryTestData : ObservableCollection<History>
    {
        /// <summary>
        /// Backing list for every sample row. The default view and all three dictionary values
        /// refer to this same instance, so adding or removing an item here shows up through
        /// Measurements, TestMeasurements and IcvMeasurements alike. The view only reflects such
        /// changes after a Refresh, because List&lt;T&gt; raises no collection-change
        /// notifications.
        /// </summary>
        private List<History> _measurements = new List<History>();
        /// <summary>
        /// Holds the view returned by CollectionViewSource.GetDefaultView. WPF caches one default
        /// view per source collection, so another GetDefaultView call on the same list, or an
        /// ItemsControl bound directly to that list, shares this view's grouping, sorting and
        /// current-item position.
        /// </summary>
        private ICollectionView _icvMeasurements;
        /// <summary>
        /// Maps each string key to a list of rows. After construction every value is the same list
        /// reference as _measurements, not a copy.
        /// </summary>
        private SerializableDictionary<string ,List<History>> _testmeasurements;

        /// <summary>
        /// Fills _measurements, wraps it in the default view with one grouping rule and one
        /// descending sort, then registers the list under three keys. The view is created only
        /// after all rows are added, so it starts out already holding the full set of 147 rows.
        /// </summary>
        public HistoryTestData()
        {
            // Replaces the list created by the field initializer, so the instance starts with
            // exactly the rows added below and nothing else.
            _measurements = new List<History>();
            // The seven Add calls starting here form one block: heat numbers A24400 down to
            // A24394, stations A or B, one row with ApplicationType "Other" (A24400) and six with
            // "Celox". Each call creates a new History, so equal-looking rows are still separate
            // objects.
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            // From here the same seven rows repeat exactly. The 21 blocks give 147 rows, each heat
            // number appears 21 times with the same station, type and timestamp, and A24400 is the
            // only heat number typed "Other". Any code that treats HeatNumber as a unique key will
            // meet duplicates in this data.
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
            _measurements.Add(new History { ApplicationType = "Other", HeatNumber = "A24400", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24399", Station = "B", MeasurementDate = new DateTime(2011, 12, 14, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24398", Station = "A", MeasurementDate = new DateTime(2011, 12, 13, 12, 07, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24397", Station = "B", MeasurementDate = new DateTime(2011, 12, 21, 09, 03, 00) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24396", Station = "B", MeasurementDate = new DateTime(2011, 12, 20, 09, 07, 12) });
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24395", Station = "A", MeasurementDate = new DateTime(2011, 12, 21, 08, 14, 00) });
            // Last row of the final block, after which _measurements holds 147 items in insertion
            // order. The order shown to bound controls comes from the view configured below, not
            // from this order.
            _measurements.Add(new History { ApplicationType = "Celox", HeatNumber = "A24394", Station = "A", MeasurementDate = new DateTime(2011, 12, 19, 07, 02, 00) });
         
            
            // For a List<T> source, GetDefaultView returns a ListCollectionView. That view works
            // over the list's current items. Later calls to Add or Remove on _measurements are not
            // seen until Refresh is called, because the list sends no notifications.
            _icvMeasurements = CollectionViewSource.GetDefaultView(_measurements);
            // Groups rows by the value of a property named "GroupDescription" on each History. The
            // name is resolved at run time, so if that property is renamed on History there is no
            // compile error, only a change in how rows are grouped.
            _icvMeasurements.GroupDescriptions.Add(new PropertyGroupDescription("GroupDescription"));
        
           // Sorts newest first by MeasurementDate, applied within each group. Traced for one
           // block: the A24397 row has the latest timestamp and comes first, then A24395, A24396,
           // A24394, then A24400 and A24399, which share a timestamp so this rule alone does not
           // fix their relative order, and A24398 last. With 21 copies, all rows with the same
           // timestamp end up next to each other.
           _icvMeasurements.SortDescriptions.Add(new  SortDescription { PropertyName = "MeasurementDate", Direction = ListSortDirection.Descending });

           // Creates a fresh dictionary, so any instance assigned earlier through TestMeasurements
           // is never involved here.
           _testmeasurements = new SerializableDictionary<string,List<History>>();
           // Each of the three keys is paired with the same _measurements reference. Clearing or
           // editing the list through the "EEN" entry changes what "TWEE", "DRIE", Measurements
           // and the view see as well.
           _testmeasurements.Add("EEN", _measurements);
           // The keys are distinct, so these three Add calls do not collide. Adding one of them a
           // second time would give two entries sharing a key only if SerializableDictionary
           // allowed it.
           _testmeasurements.Add("TWEE", _measurements);
           _testmeasurements.Add("DRIE", _measurements);
       
        }

        /// <summary>
        /// Dictionary of named row lists. By default its three keys all hold the shared sample
        /// list.
        /// </summary>
        public SerializableDictionary<string,List<History>> TestMeasurements
        {
            // Returns the stored dictionary itself, so callers that change its entries change what
            // this instance holds.
            get { return _testmeasurements; }
            // Replaces only the dictionary. _measurements and the view stay as they are, and no
            // PropertyChanged notification is raised, so bindings that already read this property
            // keep the old dictionary until they read it again.
            set { _testmeasurements = value; }
        }

        /// <summary>
        /// Grouped and sorted view over the sample rows. This is the property a grid or list binds
        /// to if it needs the grouping and newest-first order set in the constructor.
        /// </summary>
        public ICollectionView IcvMeasurements
        {
            // Returns the stored view itself. Changing its GroupDescriptions or SortDescriptions
            // here also changes the cached default view of the underlying list, which is the same
            // object.
            get { return _icvMeasurements; }
            // Stores whatever view is assigned, even one over a different collection or a null
            // value. After that, IcvMeasurements and Measurements may no longer show the same
            // rows, and no change notification is raised.
            set { _icvMeasurements = value; }
        }

        /// <summary>
        /// Raw sample list in insertion order, without grouping or sorting, and the same instance
        /// that the view and dictionary entries wrap.
        /// </summary>
        public List<History> Measurements
        {
            // Returns the live list, not a copy, so callers that add to it also change what the
            // view and the dictionary show, and the view still needs a Refresh.
            get { return _measurements; }
            // Swaps only this field. The existing view and the three dictionary values still point
            // to the previous list. A caller that replaces the list and wants the grouped view and
            // the dictionary to follow must also assign a new view with its grouping and sort
            // rules, and new dictionary entries.
            set { _measurements = value; }
        }

        

        
    }
}
