using System;

namespace SQLite
{
	/// <summary>
	/// SQLite connection with its own lock object. Callers wrap work in "using (conn.Lock())" so
	/// only one thread uses the connection at a time. Monitor is reentrant, so the same thread may
	/// nest these calls.
	/// </summary>
	internal class SQLiteConnectionWithLock : SQLiteConnection
	{
		private readonly object _lockPoint = new object();

		public SQLiteConnectionWithLock(SQLiteConnectionString connectionString, SQLiteOpenFlags openFlags)
			: base(connectionString.DatabasePath, openFlags, connectionString.StoreDateTimeAsTicks)
		{
		}

		public IDisposable Lock()
		{
			return new LockWrapper(_lockPoint);
		}

		private class LockWrapper : IDisposable
		{
			private object _lockPoint;

			public LockWrapper(object lockPoint)
			{
				_lockPoint = lockPoint;
				// Blocks until the lock is free. Dispose must run on the same thread to release
				// it.
				System.Threading.Monitor.Enter(_lockPoint);
			}

			public void Dispose()
			{
				System.Threading.Monitor.Exit(_lockPoint);
			}
		}
	}
}
