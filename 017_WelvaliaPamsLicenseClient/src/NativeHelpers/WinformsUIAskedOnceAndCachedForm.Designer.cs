namespace Welvalia.Pams.License.Client.NativeHelpers
{
	using System.ComponentModel;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows.Forms;
	
	partial class WinformsUIAskedOnceAndCachedForm : System.Windows.Forms.Form, IWinformsUIAskedOnceAndCachedForm, System.IDisposable
	{
		private IContainer components = null;
		private TextBox PasswordBox;
		private Label label1;
		private Button buttonOk;
		private Button buttonCancel;
		private Label labelRemainingRetriesName;
		private Label labelRemainingRetriesValue;
		private System.Windows.Forms.Label labelWrongPassword;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) { components.Dispose(); }
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WinformsUIAskedOnceAndCachedForm));
            this.PasswordBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelRemainingRetriesName = new System.Windows.Forms.Label();
            this.labelRemainingRetriesValue = new System.Windows.Forms.Label();
            this.labelWrongPassword = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // PasswordBox
            // 
            resources.ApplyResources(this.PasswordBox, "PasswordBox");
            this.PasswordBox.Name = "PasswordBox";
            this.PasswordBox.UseSystemPasswordChar = true;
            this.PasswordBox.TextChanged += new System.EventHandler(this.OnPasswordBoxTextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelRemainingRetriesName
            // 
            resources.ApplyResources(this.labelRemainingRetriesName, "labelRemainingRetriesName");
            this.labelRemainingRetriesName.Name = "labelRemainingRetriesName";
            // 
            // labelRemainingRetriesValue
            // 
            resources.ApplyResources(this.labelRemainingRetriesValue, "labelRemainingRetriesValue");
            this.labelRemainingRetriesValue.Name = "labelRemainingRetriesValue";
            // 
            // labelWrongPassword
            // 
            resources.ApplyResources(this.labelWrongPassword, "labelWrongPassword");
            this.labelWrongPassword.Name = "labelWrongPassword";
            // 
            // WinformsUIAskedOnceAndCachedForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelWrongPassword);
            this.Controls.Add(this.labelRemainingRetriesValue);
            this.Controls.Add(this.labelRemainingRetriesName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.PasswordBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WinformsUIAskedOnceAndCachedForm";
            this.ShowIcon = false;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.WinformsUIAskedOnceAndCachedFormLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
