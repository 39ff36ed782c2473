/*
 * Adds a per-connection lock to SQLiteConnection. Lock enters a monitor on a private object and
 * returns a wrapper whose Dispose exits it, so callers hold the lock with a using block. The same
 * thread may re-enter.
 */
using System;
using System.Threading;

namespace SQLite
{
  internal class SQLiteConnectionWithLock : SQLiteConnection
  {
    private readonly object _lockPoint = new object();

    public SQLiteConnectionWithLock(SQLiteConnectionString connectionString, SQLiteOpenFlags openFlags)
        : base(connectionString.DatabasePath, openFlags, connectionString.StoreDateTimeAsTicks)
    {
    }

    public IDisposable Lock()
    {
      return new LockWrapper (_lockPoint);
    }

    private class LockWrapper : IDisposable
    {
      private object _lockPoint;

      public LockWrapper(object lockPoint)
      {
        _lockPoint = lockPoint;
        Monitor.Enter (_lockPoint);
      }

      public void Dispose()
      {
        Monitor.Exit (_lockPoint);
      }
    }
  }
}
