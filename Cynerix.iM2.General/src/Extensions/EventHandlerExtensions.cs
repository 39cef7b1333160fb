using System;

namespace Cynerix.iM2.General.Extensions
{
	public static class EventHandlerExtensions
	{
		/// <summary>
		/// Raises the event when it has handlers; an event with none is skipped.
		/// </summary>
		public static void Raise(this EventHandler handler, object sender, EventArgs e)
		{
			if (handler != null)
				handler(sender, e);
		}
	}
}
