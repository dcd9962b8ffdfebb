/*
 * Lifecycle view of a transaction: it declares events for before and after commit and rollback,
 * each handler receiving the status itself, and four flags for completion, committing and rolling
 * back.
 */
using System;

namespace Lanrotec.Core
{
	public interface ITransactionStatus
	{
		event Action<ITransactionStatus> OnBeforeCommit;

		event Action<ITransactionStatus> OnAfterCommit;

		event Action<ITransactionStatus> OnBeforeRollback;

		event Action<ITransactionStatus> OnAfterRollback;

		bool Completed { get; }

		bool Completing { get; }

		bool Commiting { get; }

		bool Rollbacking { get; }
	}
}
