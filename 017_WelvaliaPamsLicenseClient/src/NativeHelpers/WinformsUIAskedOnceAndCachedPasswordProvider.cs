namespace Welvalia.Pams.License.Client.NativeHelpers
{
	using System.Windows.Forms;
	using System.Security;
	using System;
	using Welvalia.Aspects;
	using Welvalia.Pams.License.Client.AuthenticationServices;
	using Welvalia.Pams.License.Client.PasswordProviders;
	using Welvalia.Pams.License.Client.PasswordProviders.Exceptions;
	using JetBrains.Annotations;

    /// <summary>
    /// Provides a implementation of <see cref="IPasswordProvider"/> which uses 
    /// the standard password masking control to asks once
    /// the user for the desired password and cache it afterwards.
    /// </summary>
    [DisposeCheckAspect]
    public class WinformsUIAskedOnceAndCachedPasswordProvider : IPasswordProvider, IDisposable
    {
        private readonly IWinformsUIAskedOnceAndCachedFormFactory formFactory;
        private IdentityBase cachedIdentity;
        private SecureString cachedPassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="WinformsUIAskedOnceAndCachedPasswordProvider"/> class.
        /// </summary>
        /// <param name="formFactory">
        /// The form factory.
        /// </param>
        public WinformsUIAskedOnceAndCachedPasswordProvider(IWinformsUIAskedOnceAndCachedFormFactory formFactory)
        {
            this.formFactory = formFactory;
        }

        #region Public Methods

        /// <summary>
        /// Requests the password.
        /// </summary>
        /// <param name="identityBase">A instance of a <see cref="IdentityBase" /> implementation, which can be used to distinguish different authentication requests. (Usable to display and the currently operating user/service).</param>
        /// <param name="context">Provides context based information.</param>
        /// <returns>The entered password.</returns>
        /// <exception cref="UserCancelledException">The user did not confirm the dialog.</exception>
        public SecureString RequestPassword(IdentityBase identityBase, SmartcardAuthenticationContext context)
        {
            // A new identity or a reported wrong entry drops the cache, so the next step asks
            // again instead of resending a rejected password.
            if (this.cachedIdentity == null || !identityBase.Equals(this.cachedIdentity) || context.InvalidPasswordEntered)
            {
                this.DisposePassword();
                this.cachedIdentity = identityBase;
            }

            if (this.cachedPassword == null)
            {
                // The form fills this same instance on close, so it must be created and stored
                // before the form is built.
                this.cachedPassword = new SecureString();
                using (var formPassword = this.formFactory.Create(this.cachedPassword, context))
                {
                    var mre = new System.Threading.ManualResetEvent(false);
                    System.Exception exception = null;
                    // The dialog runs on a pool thread and the caller blocks until it closes, so
                    // the call returns only after the user answers.
                    System.Threading.ThreadPool.QueueUserWorkItem(
                        obj =>
                        {
                            try
                            {
                                if (formPassword.ShowDialog() != DialogResult.OK)
                                {
                                    // On cancel the cache is dropped so the next request asks
                                    // again instead of returning an empty string.
                                    this.DisposePassword();
                                    exception = new UserCancelledException();
                                }
                            }
                            finally
                            {
                                // Set in finally so the waiting caller is released even if
                                // ShowDialog throws.
                                mre.Set();
                            }
                        });
                    mre.WaitOne();

                    if (exception != null)
                    {
                        // Rethrown on the calling thread, since an exception left on the pool
                        // thread would not reach the caller.
                        throw exception;
                    }
                }
            }

            return this.cachedPassword;
        }

        #endregion

        /// <summary>
        /// Disposes all used resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes all used resources.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether this <see cref="WinformsUIAskedOnceAndCachedPasswordProvider"/> is still in living state.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.cachedPassword != null)
                {
                    this.cachedPassword.Dispose();
                }
            }
        }

        private void DisposePassword()
        {
            // The field is cleared before disposing so it never points at a disposed string.
            var temp = this.cachedPassword;
            this.cachedPassword = null;
            if (temp != null)
            {
                temp.Dispose();
            }
        }
    }
}
