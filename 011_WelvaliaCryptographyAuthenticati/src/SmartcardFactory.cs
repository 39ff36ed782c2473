namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;

    using SystemInterface.Attributes;

    /// <summary>
    /// Factory to create a <see cref="Smartcard"/>.
    /// </summary>
    [GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
    [DebuggerNonUserCode]
    public class SmartcardFactory : ISmartcardFactory
    {
        /// <summary>
        /// Retrieves instance of <see cref="ISmartcardInvokerService"/> on every Create invocation.
        /// </summary>
        private readonly Func<ISmartcardInvokerService> smartCardInvokerService;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartcardFactory"/> class.
        /// </summary>
        /// <param name="smartCardInvokerService">Reference to a function.</param>
        public SmartcardFactory(Func<ISmartcardInvokerService> smartCardInvokerService)
        {
            this.smartCardInvokerService = smartCardInvokerService;
        }

        /// <summary>
        /// Creates instance of <see cref="Smartcard"/>.
        /// </summary>
        /// <param name="reader">Instance of <see cref="ISmartcardReader"/> where <see cref="Smartcard"/> is plugged in.</param>
        /// <returns>New instance of <see cref="Smartcard"/> linked with <see cref="ISmartcardReader"/>.</returns>
        public ISmartcard Create(ISmartcardReader reader)
        {
            return new Smartcard(reader, this.smartCardInvokerService());
        }
    }
}
