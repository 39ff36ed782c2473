namespace Welvalia.Pams.License.Client.NativeHelpers
{
    using System;
    using System.Security;
    using System.Windows.Forms;
    using JetBrains.Annotations;
    using Welvalia.Pams.License.Client.AuthenticationServices;
    using Unity.Interception.Utilities;

    /// <summary>
    /// Asks for a single time for password. Caches the password entered.
    /// </summary>
    [PublicAPI]
    [UsedImplicitly]
    public partial class WinformsUIAskedOnceAndCachedForm : Form, IWinformsUIAskedOnceAndCachedForm
    {
        #region Fields and Constructor

        private readonly SecureString cachedPassword;
        private readonly bool invalidPasswordEntered;
        private readonly uint? remainingRetries;

        /// <summary>
        /// Initializes a new instance of the <see cref="WinformsUIAskedOnceAndCachedForm"/> class.
        /// </summary>
        /// <param name="cachedPassword">
        /// A cached access to a secure string.
        /// </param>
        /// <param name="context">
        /// The smartcard authentication context.
        /// </param>
        public WinformsUIAskedOnceAndCachedForm(SecureString cachedPassword, SmartcardAuthenticationContext context)
        {
            this.cachedPassword = cachedPassword;
            this.remainingRetries = context.RemainingRetries;
            this.invalidPasswordEntered = context.InvalidPasswordEntered;

            this.InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Overrides <see cref="M:System.Windows.Forms.Form.OnClosed(System.EventArgs)" />.
        /// </summary>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        protected override void OnClosed(EventArgs e)
        {
            // Clearing first means a cancelled dialog leaves the shared string empty, never
            // holding an older value.
            this.cachedPassword.Clear();
            if (this.DialogResult == DialogResult.OK)
            {
                // The shared SecureString is owned by the caller; filling it here is how the
                // entered text reaches the provider after the dialog closes.
                this.PasswordBox.Text.ForEach(c => this.cachedPassword.AppendChar(c));
            }

            // Read-only after close, so a second close or any other holder cannot append to the
            // cached value.
            this.cachedPassword.MakeReadOnly();

            base.OnClosed(e);
        }

        #endregion

        #region On Events

        /// <summary>Handles the TextChanged event of the PasswordBox control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnPasswordBoxTextChanged(object sender, EventArgs e)
        {
            this.UpdateDialogLogic();
        }

        private void UpdateDialogLogic()
        {
            // OK stays disabled while the box is empty, so a confirmed dialog never yields an
            // empty password.
            this.buttonOk.Enabled = this.PasswordBox.Text.Length > 0;
            this.labelWrongPassword.Visible = this.invalidPasswordEntered;
            // Null means the retry count is unknown, and both retry labels are hidden rather than
            // showing an empty value.
            if (this.remainingRetries != null)
            {
                this.labelRemainingRetriesValue.Text = this.remainingRetries.ToString();
                this.labelRemainingRetriesValue.Visible = true;
                this.labelRemainingRetriesName.Visible = true;
            }
            else
            {
                this.labelRemainingRetriesValue.Visible = false;
                this.labelRemainingRetriesName.Visible = false;
            }
        }

        /// <summary>Handles the Load event of the WinformsUIAskedOnceAndCachedForm control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void WinformsUIAskedOnceAndCachedFormLoad(object sender, EventArgs e)
        {
            // Also called on Load so the labels and OK state are right before the first keystroke.
            this.UpdateDialogLogic();
        }

        #endregion
    }

    /// <content>
    /// This contains the explicit interface implementation for the <see cref="IWinformsUIAskedOnceAndCachedForm"/> interface.
    /// </content>
    public partial class WinformsUIAskedOnceAndCachedForm
    {
        void IWinformsUIAskedOnceAndCachedForm.Show(IWin32Window owner)
        {
            this.Show(owner);
        }

        DialogResult IWinformsUIAskedOnceAndCachedForm.ShowDialog()
        {
            return this.ShowDialog();
        }

        DialogResult IWinformsUIAskedOnceAndCachedForm.ShowDialog(IWin32Window owner)
        {
            return this.ShowDialog(owner);
        }
    }
}
