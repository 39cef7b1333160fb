/*
 * Maps the module's wrapping 31-bit timestamps to PC DateTime values. AddTimeProbe turns each
 * probe's send and receive times into a PC estimate of when the module stamped it, extends the
 * module counter by a wrap count, rejects bad roundtrips and keeps a bounded list.
 * TranslateTimestamp fits a straight line through the probes of the last MaxTimeprobeWindow
 * seconds and uses it to convert a raw module timestamp, after choosing which wrap period it
 * belongs to. All state is read and written under one static Mutex shared by every instance;
 * methods return 0 on success and negative codes on rejection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cynerix.iM2.Wireless.CommandParser.Argument;

namespace Cynerix.iM2.Wireless.Common
{

    public class TimeSyncDriver
    {

		/// <summary>
		/// Static, so every TimeSyncDriver instance contends for the same lock.
		/// </summary>
		private static Mutex m_lock	= new Mutex();
		/// <summary>
		/// Set to -1 by Reset, so the first valid probe (Tb &gt;= 0) can never count as a wrap.
		/// </summary>
		private int m_lastTb;
		private uint m_overflowDetections;
		private uint m_maxRoundtrip = 98;
		private uint m_maxTimeprobeWindow = 45;
		/// <summary>
		/// Caps lst_timeProbes; starts at 90, but the MaxTimeprobeWindow setter sets it to half the
		/// window, e.g. 45 gives 22.
		/// </summary>
		private uint m_maxTimeProbeListCount = 2*45;
        private uint n_TpSend;
        private uint n_TpTimeout;
		private List<TimeProbeTS> lst_timeProbes = new List<TimeProbeTS>();
        private static string DATETIME_LONG = "HH:mm:ss.fffffff";

        public uint MaxRoundtrip {
			get 
			{
				m_lock.WaitOne();
				var result = m_maxRoundtrip;
				m_lock.ReleaseMutex();
				return result;
			}
			set 
			{
				m_lock.WaitOne();
				m_maxRoundtrip = value;
				m_lock.ReleaseMutex();
			}
		}

		public uint MaxTimeprobeWindow {
			get
			{
				m_lock.WaitOne();
				var result = m_maxTimeprobeWindow;
				m_lock.ReleaseMutex();
				return result;
			}
			set 
			{
				m_lock.WaitOne();
				m_maxTimeprobeWindow = value;
				m_maxTimeProbeListCount = m_maxTimeprobeWindow / 2;
				m_lock.ReleaseMutex();
			}
		}

        /// <summary>
        /// Counts only probes inside the time window, not the whole stored list.
        /// </summary>
        public int currentTimeProbeCount {
            get
            {
                m_lock.WaitOne();
                var result = getCurrentWindow().Count;
                m_lock.ReleaseMutex();
                return result;
            }
            set
            {

            }
        }
		/// <summary>
		/// Within this class only Reset and these setters change the send and timeout counters.
		/// </summary>
		public uint TpSendCount
		{
			get
			{
				m_lock.WaitOne();
				var result = n_TpSend;
				m_lock.ReleaseMutex();
				return result;
			}
			set
			{
				m_lock.WaitOne();
				n_TpSend = value;
				m_lock.ReleaseMutex();
			}
		}

		public uint TpTimeoutCount
		{
			get
			{
				m_lock.WaitOne();
				var result = n_TpTimeout;
				m_lock.ReleaseMutex();
				return result;
			}
			set
			{
				m_lock.WaitOne();
				n_TpTimeout = value;
				m_lock.ReleaseMutex();
			}
		}
        public TimeSyncDriver() {
            Reset();
        }
        public void Reset()
        {
			m_lock.WaitOne();
            m_lastTb = -1;
    		m_overflowDetections = 0;
			lst_timeProbes.Clear();
            n_TpSend = 0;
            n_TpTimeout = 0;
			m_lock.ReleaseMutex();
        }

		/// <summary>
		/// Returns -2 for a negative module stamp, -3 for a negative roundtrip, -4 for a roundtrip
		/// above MaxRoundtrip ms, else 0 after storing the probe.
		/// </summary>
		public int AddTimeProbe(TimeProbe Tp) {
			m_lock.WaitOne();
			DateTime pc = DateTime.Now;
			if (Tp.Tb < 0) {
				logLine (String.Format ("{0}: ERROR invalid timestamp (ignore this time probe)", pc.ToString(DATETIME_LONG)));
				m_lock.ReleaseMutex();
				return -2;
			}
			// To and Tr hold DateTime binary values of the PC send and receive times.
			DateTime pc_tp_send = DateTime.FromBinary(Tp.To);
			DateTime pc_tp_rcv = DateTime.FromBinary(Tp.Tr);
			TimeSpan pc_roundtrip = pc_tp_rcv - pc_tp_send;
			// use half of roundtrip time as delay 
			DateTime pc_tp_module = pc_tp_send.AddTicks(pc_roundtrip.Ticks/2);
			// handle time overflow
			if (Tp.Tb < m_lastTb) {
				m_overflowDetections++;
                logLine ( String.Format ("{0}: Timeprobe timestamp overflow {1} detected", pc.ToString(DATETIME_LONG), m_overflowDetections) );
			}
			// Wrap counting and m_lastTb run before the roundtrip checks, so a probe rejected
			// below still advances them.
			m_lastTb = Tp.Tb;
			// o Skip if measured roundtrip time <0 or >documented length
			if (pc_roundtrip.TotalMilliseconds < 0) {
				logLine ( String.Format ("{0}: ERROR Timeprobe with roundtrip {1}ms (<0ms) SKIPPED", pc.ToString(DATETIME_LONG), pc_roundtrip.TotalMilliseconds) );
				m_lock.ReleaseMutex();
				return -3;
			}
			if (pc_roundtrip.TotalMilliseconds > m_maxRoundtrip) {
				logLine ( String.Format ("{0}: WARNING Timeprobe with roundtrip {1}ms (>{2}ms) SKIPPED", pc.ToString(DATETIME_LONG), pc_roundtrip.TotalMilliseconds, m_maxRoundtrip) );
				m_lock.ReleaseMutex();
				return -4;
			}
			logLine ( String.Format ("{0}: Timeprobe with roundtrip {1}ms", pc.ToString(DATETIME_LONG), pc_roundtrip.TotalMilliseconds) );
			// Add value pair
			long module_ts = m_overflowDetections * 2147483648L + Tp.Tb;
			// o Ignore oldest time sample	
			if (((int) m_maxTimeProbeListCount) <= lst_timeProbes.Count())
			{
				lst_timeProbes.RemoveAt(0);
			}
			// module_ts is the stamp extended by 2^31 per detected wrap, e.g. one wrap and Tb 100
			// give 2147483748; when the list was at its cap the oldest probe was dropped first.
			lst_timeProbes.Add(new TimeProbeTS(pc_tp_module, module_ts, pc_roundtrip));
			m_lock.ReleaseMutex();
			return 0;
		}

		/// <summary>
		/// Releases the lock in finally, so the mutex is freed even if translation throws.
		/// </summary>
		public int TranslateTimestamp(int timestamp, out DateTime translated) {
			m_lock.WaitOne();
			try {
				int result = priv_translateTimestamp(timestamp, out translated);
				return result;
			} finally {
				m_lock.ReleaseMutex();
			}
		}

		private void logLine(string text) {
			WirelessLogger.LogWirelessTimeSyncInfo(text);
		}

		private void log(string text) {
		}

		private void printCurrentTP (List<TimeProbeTS> list) {		
			logLine(String.Format("         TIMEPROBES"));
			foreach (TimeProbeTS tp in list) {
				logLine(String.Format("{0}: {1, 10} - {2}ms", tp.pc.ToString(DATETIME_LONG), tp.module, Convert.ToInt32(tp.roundtrip.TotalMilliseconds)));
			}
			logLine(String.Format("---------------------------------------"));
		}

		/// <summary>
		/// Returns -2 for a negative timestamp, -3 when fewer than two probes are stored, -4 when
		/// fewer than two fall inside the window; translated stays DateTime.MinValue on those
		/// paths.
		/// </summary>
		private int priv_translateTimestamp(int timestamp, out DateTime translated) {
			logLine(String.Format("translateTimestamp({0})",timestamp));
			DateTime pc_now = DateTime.Now;
			translated = DateTime.MinValue;
			if (0> timestamp) {
				logLine (String.Format ("{0}: ERROR  Invalid timestamp", pc_now.ToString(DATETIME_LONG)));
				return -2;
			}
			// Calculate current window
			var currentWindow = getCurrentWindow();
			if (2 > lst_timeProbes.Count) {
				logLine(String.Format("{0}: ERROR  Not enough samples", pc_now.ToString(DATETIME_LONG)));
				printCurrentTP(lst_timeProbes);
				return -3;
			}
			if (2 > currentWindow.Count) {
				logLine(String.Format("{0}: ERROR  Not enough samples (after filtering)", pc_now.ToString(DATETIME_LONG)));
				printCurrentTP(currentWindow);
				return -4;
			}
			// Find corresponding overflow
			long i=0;
			long module_ts = m_overflowDetections * 2147483648L + m_lastTb;
			// The search starts half a wrap period (2^30) before the newest extended stamp,
			// clamped to 0, so stamps from shortly before the last wrap still map to the earlier
			// period.
			long beginOverFlowSearchAt = m_overflowDetections * 2147483648L + m_lastTb - 1073741824L;
			if (0 > beginOverFlowSearchAt) {
				beginOverFlowSearchAt = 0;
			}
			i=0;
			// Picks the smallest wrap count i whose extended value passes that start. Example: one
			// wrap and lastTb 100 give start 1073741924; timestamp 50 needs i = 1 (2147483698),
			// while 2000000000 already passes at i = 0. If nothing passes, i ends at 4095.
			while (i < 4095) {
				long try_ts = i * 2147483648L + timestamp;
				if (i == 0) {
					logLine(String.Format("ovfl search {0} - {1} {2}", module_ts, try_ts, i));
				}
				if (beginOverFlowSearchAt < try_ts) {
					logLine(String.Format("ovfl search {0} - {1} {2}", module_ts, try_ts, i));
					break;
				}
				i++;
			}
			// PC times are taken relative to the oldest window probe so the regression works on
			// small tick counts; that offset is added back to b afterwards.
			DateTime dt_bottomValue = currentWindow[0].pc;
			// calculate time corresponding to translated timestamp using linear regression
			var tmp_x_vals = currentWindow.ConvertAll<decimal>(p => p.module);
			// Arguments are y values first, then x values.
			Trendline ab = new Trendline(
				// y values = pc
				currentWindow.ConvertAll<decimal>(p => (p.pc - dt_bottomValue).Ticks), 
				// x values = module
				tmp_x_vals);
			var calc_a = ab.a;
			var calc_b = ab.b + dt_bottomValue.Ticks;
				// translated = calc_a * timestamp + calc_b
				logLine(String.Format(" {8}: a={0} b={1} [ overflows={4} b1={2} boff={3} lastTb={5} lastOverflowdetection={6} timestamp={7}]", 
					calc_a, calc_b, ab.b, dt_bottomValue.Ticks, i, m_lastTb, m_overflowDetections, timestamp, pc_now.ToString(DATETIME_LONG)));
			// Evaluates the line at the wrap-extended timestamp and converts the resulting ticks
			// to a DateTime.
			var ticks = (long) (calc_a*((i * 2147483648L) + timestamp) + calc_b);
			translated = new DateTime(ticks);
			return 0;
		}
		/// <summary>
		/// Keeps probes whose PC time is no older than MaxTimeprobeWindow seconds before now; both
		/// callers already hold the lock.
		/// </summary>
		private List<TimeProbeTS> getCurrentWindow() {
			DateTime filterMin = DateTime.Now;
		    filterMin = filterMin.AddSeconds(-m_maxTimeprobeWindow);
			return lst_timeProbes.Where(p => p.pc.CompareTo(filterMin) >= 0).ToList<TimeProbeTS>();
		}
	}


	/// <summary>
	/// Least-squares line y = a*x + b in decimal. Example: points (0,1), (1,3), (2,5) give sx 3,
	/// sxx 5, sy 9, sxy 13, so a = (13 - 9) / (5 - 3) = 2 and b = (9 - 6) / 3 = 1.
	/// </summary>
	public class Trendline
	{
        public decimal a { get; private set; }
        public decimal b { get; private set; }

        /// <summary>
        /// Pairs y[i] with x[i] by index, so x needs at least as many items as y.
        /// </summary>
        public Trendline(IList<decimal> y, IList<decimal> x):
            this(y.Select((p,i)=>new Tuple<decimal,decimal>(x[i],p)))
        {
        }

        public Trendline(IEnumerable<Tuple<decimal, decimal>> data)
        {
            var points = data.ToList();
            var n = points.Count;
            var sx = points.Sum(p => p.Item1);
            var sxx = points.Sum(p => p.Item1 * p.Item1);
            var sy = points.Sum(p => p.Item2);
            var sxy = points.Sum(p => p.Item1 * p.Item2);
            // If all x values are equal the denominator is zero and decimal division throws
            // DivideByZeroException.
            a = (sxy - ((sx * sy) / n)) / (sxx - ((sx * sx) / n));
            b = (sy - a * sx) / n;
        }

        public decimal GetYValue(long value)
        {
            return a * value + b;
        }

        public decimal GetXValue(long value)
        {
            // Inverse of GetYValue; a slope of zero throws DivideByZeroException.
            return (value - b) / a;
        }
    }
}
