/*
 * Transaction handle with explicit Commit and Rollback, released through IDisposable.
 */
using System;

namespace Welvalia.MsgFinder.Common.Model.Entities {
	public interface ILimsgTransaction : IDisposable {
		void Commit();
		void Rollback();
	}
}
