/*
 * Three disposable wrappers over MSI database handles, called through the MsiInterop alias. The
 * connection opens the database, the command opens a view on it, and the reader executes the view
 * and fetches records one at a time. Calls must go in that order: open the connection, then
 * ExecuteReader, then Read before any field getter. Each object closes its own handle with
 * MsiCloseHandle on Dispose or finalization. Nonzero API results become Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Text;
using MsiInterop = Cynerix.MultilabGlobal.Service.General.Utils.MsiInterop;

namespace Cynerix.iM2.General.Utils
{
	public class MsiConnection : IDisposable
	{
		private string _fileName;
		private IntPtr _database;
		private bool _disposed;

		public MsiConnection(string fileName)
			: this(fileName, false)
		{
		}

		/// <summary>
		/// The file must exist at construction; opening can be deferred to Open.
		/// </summary>
		public MsiConnection(string fileName, bool open)
		{
			if (System.IO.File.Exists(fileName) == false)
				throw new System.IO.FileNotFoundException(fileName + " not found.");

			_fileName = fileName;

			if (open)
				this.Open();
		}

		public bool IsOpen()
		{
			return _database != IntPtr.Zero;
		}

		public void Open()
		{
			this.CheckDisposed();

			if (_database != IntPtr.Zero)
				throw new InvalidOperationException("Database already opened.");

			uint result = MsiInterop.MsiOpenDatabase(_fileName, 0, out _database);

			if (result != 0)
				throw new Win32Exception((int)result, "Failed to open database.");
		}

		public void Close()
		{
			this.CheckDisposed();

			if (_database != IntPtr.Zero)
			{
				MsiInterop.MsiCloseHandle(_database);
				_database = IntPtr.Zero;
			}
		}

		internal IntPtr Handle
		{
			get
			{
				this.CheckDisposed();
				return _database;
			}
		}

		/// <summary>
		/// The finalizer runs the same cleanup, since disposing is not consulted. _disposed is set
		/// only when a handle was closed, so disposing an unopened connection leaves it usable.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!_disposed && _database != IntPtr.Zero)
			{
				MsiInterop.MsiCloseHandle(_database);
				_database = IntPtr.Zero;

				_disposed = true;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		private void CheckDisposed()
		{
			if (_disposed)
				throw new ObjectDisposedException(this.ToString());
		}

		~MsiConnection()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class MsiCommand : IDisposable
	{
		private IntPtr _view;
		private string _command;
		private MsiConnection _conn;
		private bool _disposed;

		public MsiCommand(string command, MsiConnection conn)
		{
			_command = command;
			_conn = conn;
		}

		public MsiDataReader ExecuteReader()
		{
			this.CheckDisposed();

			// Reading _conn.Handle throws ObjectDisposedException if the connection was disposed.
			if (_conn.Handle == IntPtr.Zero)
				throw new InvalidOperationException("Database connection not opened.");

			uint result = MsiInterop.MsiDatabaseOpenView(_conn.Handle, _command, out _view);

			if (result != 0)
				throw new Win32Exception((int)result, "Failed to create command.");

			// The reader uses this command's view handle but does not own it; only the record
			// handle is released by the reader.
			return new MsiDataReader(this);
		}

		internal IntPtr Handle
		{
			get
			{
				this.CheckDisposed();
				return _view;
			}
		}

		private void Dispose(bool disposing)
		{
			if (!_disposed && _view != IntPtr.Zero)
			{
				MsiInterop.MsiCloseHandle(_view);
				_view = IntPtr.Zero;

				_disposed = true;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		private void CheckDisposed()
		{
			if (_disposed)
				throw new ObjectDisposedException(this.ToString());
		}

		~MsiCommand()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class MsiDataReader : IDisposable
	{
		private MsiCommand _command;
		private IntPtr _record;
		private bool _disposed;

		internal MsiDataReader(MsiCommand command)
		{
			_command = command;
		}

		public bool Read()
		{
			this.CheckDisposed();

			if (_command.Handle == IntPtr.Zero)
				throw new InvalidOperationException("Command not ready.");

			uint result;

			// The first Read executes the view; later reads close the previous record before
			// fetching the next one.
			if (_record == IntPtr.Zero)
			{
				result = MsiInterop.MsiViewExecute(_command.Handle, IntPtr.Zero);

				if (result != 0)
					throw new Win32Exception((int)result, "Failed to run command.");
			}
			else
			{
				MsiInterop.MsiCloseHandle(_record);
			}

			result = MsiInterop.MsiViewFetch(_command.Handle, out _record);

			if (result == 259) // ERROR_NO_MORE_ITEMS
				return false;

			if (result != 0)
				throw new Win32Exception((int)result, "Failed to get record.");

			return true;
		}

		public string GetString(uint column)
		{
			this.CheckDisposed();

			if (_record == IntPtr.Zero)
				throw new ArgumentNullException("No record fetched.");

			// MSI record fields are one-based, so callers pass zero-based indexes: column 0 reads
			// field 1.
			column++;
			var sb = new StringBuilder(string.Empty, 1);
			int sz = 0;
			// The first call passes a zero size; on result 234 it is repeated with the capacity
			// set to the length written into sz, and sz raised by one.
			uint result = MsiInterop.MsiRecordGetString(_record, column, sb, ref sz);
			if (result == 234)
			{
				sb.Capacity = sz++;
				result = MsiInterop.MsiRecordGetString(_record, column, sb, ref sz);
			}

			if (result != 0)
				throw new Win32Exception((int)result, "Failed to read string.");

			return sb.ToString();
		}

		public int GetInteger(uint column)
		{
			this.CheckDisposed();

			if (_record == IntPtr.Zero)
				throw new ArgumentNullException("No record fetched.");

			column++;
			// Returns the API's value directly, with no error check.
			return MsiInterop.MsiRecordGetInteger(_record, column);
		}

		/// <summary>
		/// Only the record handle is closed here; the view and the database belong to the command
		/// and the connection.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!_disposed && _record != IntPtr.Zero)
			{
				MsiInterop.MsiCloseHandle(_record);
				_record = IntPtr.Zero;

				_disposed = true;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		private void CheckDisposed()
		{
			if (_disposed)
				throw new ObjectDisposedException(this.ToString());
		}

		~MsiDataReader()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
