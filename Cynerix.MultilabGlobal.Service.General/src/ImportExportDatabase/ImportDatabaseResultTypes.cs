using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.ImportExportDatabase
{
	/// <summary>
	/// Data contract enum for the result of a database import. Members are serialized by name via
	/// EnumMember, so renaming a member changes the wire contract. None is the default value (0),
	/// used when no import has run.
	/// </summary>
	[DataContract]
	public enum ImportDatabaseResultTypes
	{
		///<summary>
		///No import results available.
		///</summary>
		[EnumMember]
		None,

		///<summary>
		///No import errors. The database was successfully imported from the specified backup file.
		///</summary>
		[EnumMember]
		Success,

		///<summary>
		///No import errors but setting sets were changed.
		///</summary>
		[EnumMember]
		SuccessWithSettingSetChanges,
	
		///<summary>
		///The specified backup file is invalid and cannot be imported.
		///</summary>
		[EnumMember]
		InvalidBackupFile,
		
		///<summary>
		///Database version is too high and cannot be imported.
		///</summary>
		[EnumMember]
		DatabaseVersionTooHigh,

		///<summary>
		/// Insufficient hard disk space to complete the database import
		///</summary>
		[EnumMember]
		InsufficientHardDiskSpace,

		///<summary>
		///An error has occurred during the database import.
		///</summary>
		[EnumMember]
		Error
	}
}
