/*
 * Wraps an Entity Framework DbContextTransaction behind ILimsgTransaction and passes Commit and
 * Rollback straight through; disposing the wrapper disposes the wrapped transaction, so the
 * wrapper owns it once constructed.
 */
using System.Data.Entity;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    public class LimsgTransaction : ILimsgTransaction, System.IDisposable
    {
        public DbContextTransaction Transaction { get; }

        public LimsgTransaction(DbContextTransaction transaction)
        {
            Transaction = transaction;
        }

        public void Commit()
        {
            Transaction.Commit();
        }

        public void Rollback()
        {
            Transaction.Rollback();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases the transaction; the class has no finalizer, so a call
        /// with false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Transaction.Dispose();
            }
        }
    }
}
