#pragma warning disable SA1600 // Elements should be documented - reason: internal code with self-explanation
#region Using

using JetBrains.Annotations;
using Welvalia.Cryptography.Authentication.Smartcards;
#endregion

namespace Welvalia.Cryptography.Authentication.Smartcards
{
	using System.CodeDom.Compiler;
	using System.Diagnostics;

	[GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
	[DebuggerNonUserCode]
	public class MiniDriverFactory : IMiniDriverFactory
	{
		private readonly System.Func<ISmartcardInvokerService> smartcardInvokerService;

		[UsedImplicitly]
		public MiniDriverFactory([NotNull] System.Func<ISmartcardInvokerService> smartcardInvokerService)
		{
			this.smartcardInvokerService = smartcardInvokerService;
		}

		public IMiniDriver Create(ISmartcard smartcard)
		{
			return new Welvalia.Cryptography.Authentication.Smartcards.MiniDriver(smartcard, this.smartcardInvokerService.Invoke());
		}
	}
}
