/*
 * Event argument carrying one value of any type, set at construction.
 */
using System;

namespace Cynerix.iM2.Wireless.Common
{
	public class WirelessEventArgs<T> : EventArgs
	{
		public WirelessEventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}
}
