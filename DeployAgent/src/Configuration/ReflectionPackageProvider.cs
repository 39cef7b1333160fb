/*
 * Package provider that creates an instance of the type named by TypeName through its public
 * parameterless constructor.
 */
using System;

using DeployAgent.Core;

namespace DeployAgent.Configuration
{
	public class ReflectionPackageProvider : PackageProvider
	{
		#region Constructors

		public ReflectionPackageProvider()
		{
		}

		public ReflectionPackageProvider(string typeName)
		{
			this.TypeName = typeName;
		}

		#endregion

		#region Properties

		public string TypeName
		{
			get;
			set;
		}

		#endregion

		protected override Package CreatePackage()
		{
			// Type.GetType is called with throwOnError and ignoreCase set, so an unknown name
			// throws, and a null TypeName throws ArgumentNullException.
			return (Package)Activator.CreateInstance(Type.GetType(TypeName, true, true));
		}
	}
}
