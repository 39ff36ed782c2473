namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using JetBrains.Annotations;

    /// <summary>
    /// Represents the SmartcardReader factory.
    /// </summary>
    [GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
    [DebuggerNonUserCode]
    public class SmartcardReaderFactory : ISmartcardReaderFactory
    {
        private readonly Func<ISmartcardInvokerService> smartcardInvokerService;

        private readonly Func<ISmartcardFactory> smartcardFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartcardReaderFactory" /> class.
        /// </summary>
        /// <param name="smartcardInvokerService">Provides the smartcard invoker service.</param>
        /// <param name="smartcardFactory">Provides the smartcard factory.</param>
        public SmartcardReaderFactory([NotNull] Func<ISmartcardInvokerService> smartcardInvokerService, [NotNull] Func<ISmartcardFactory> smartcardFactory)
        {
            this.smartcardInvokerService = smartcardInvokerService;
            this.smartcardFactory = smartcardFactory;
        }

        #region additional code

        /// <summary>
        /// Creates a new <see cref="SmartcardReader" /> instance.
        /// </summary>
        /// <param name="smartcardReaderName">Name of the smartcard reader.</param>
        /// <returns>
        /// The created smartcard reader instance.
        /// </returns>
        public ISmartcardReader Create([NotNull] string smartcardReaderName)
        {
            return new SmartcardReader(smartcardReaderName, this.smartcardInvokerService(), this.smartcardFactory());
        }

        #endregion
    }
}
