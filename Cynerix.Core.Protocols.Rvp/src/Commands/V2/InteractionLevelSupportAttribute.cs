using System;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
	/// <summary>
	/// Indicates which interaction levels a command is associated with.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	internal sealed class InteractionLevelSupportAttribute : Attribute
	{
		/// <summary>
		/// When no arguments are given, params passes an empty array rather than null.
		/// </summary>
		public InteractionLevelSupportAttribute(params InteractionLevel[] supportedLevels)
		{
			SupportedLevels = supportedLevels;
		}

		/// <summary>
		/// Gets the array of supported interaction levels
		/// </summary>
		public InteractionLevel[] SupportedLevels { get; }
	}
}
