/*
 * Turns smart card call results into exceptions. Each public Verify builds a predicate that is
 * true on failure and appends a period to the caller's message; for numeric status codes it also
 * appends the SCardErrors.Message text. The private Verify throws the factory's exception only
 * when that predicate holds. Bool results fail on false, numeric ones on any non-zero value.
 */
#pragma warning disable SA1600 // Elements should be documented - reason: internal code with self-explanation
#region Using

using System;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Welvalia.Cryptography.Authentication.Smartcards.Exceptions;

#endregion

namespace Welvalia.Cryptography.Authentication.Smartcards
{
	public class SCardExecutionErrorService
	{
		public static void Verify(bool result, string message)
		{
			SCardExecutionErrorService.Verify(
				() => !result,
				$"{message}.",
				s => new SCardException(s));
		}

		public static void Verify<TException>(bool result, string message, [NotNull] Func<string, TException> factory) where TException : SCardException
		{
			SCardExecutionErrorService.Verify(
				() => !result,
				$"{message}.",
				factory);
		}

		public static void Verify(uint result, string message)
		{
			SCardExecutionErrorService.Verify(
				() => result != SCardErrors.SCARD_S_SUCCESS,
				$"{message}. Error = {SCardErrors.Message(result)}",
				s => new SCardException(s));
		}

		public static void Verify(int result, string message)
		{
			// The unchecked cast keeps the bit pattern, so a negative int status maps to the same
			// uint that Message masks, rather than overflowing in a checked build.
			var resultUInt = unchecked((uint)result);
			SCardExecutionErrorService.Verify(
				() => resultUInt != SCardErrors.SCARD_S_SUCCESS,
				$"{message}. Error = {SCardErrors.Message(resultUInt)}",
				s => new SCardException(s));
		}

		private static void Verify<TException>(Func<bool> verify, string message, Func<string, TException> factory) where TException : SCardException
		{
			if (verify())
			{
				throw factory(message);
			}
		}
	}
}
