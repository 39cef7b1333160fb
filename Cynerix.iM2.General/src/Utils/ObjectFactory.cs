/*
 * Creates an instance of the type whose name is stored in appSettings under objectName, using its
 * parameterless constructor. Type.GetType throws when the type is not found or the key is missing.
 * The generic form returns null when the object is not a T.
 */
using System;
using System.Configuration;

namespace Cynerix.iM2.General.Utils
{
	public static class ObjectFactory
	{
		public static T CreateObject<T>(String objectName) where T : class
		{
			return CreateObject(objectName) as T;
		}

		public static Object CreateObject(String objectName)
		{
			var objectType = LookupTypeInConfig(objectName);
			return CreateObjectFromType(objectType);
		}

		private static Object CreateObjectFromType(Type objectType)
		{
			return Activator.CreateInstance(objectType);
		}

		private static Type LookupTypeInConfig(String objectName)
		{
			return Type.GetType(ConfigurationManager.AppSettings[objectName], true);
		}
	}
}
