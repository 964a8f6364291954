/*
 * Dialog that asks for an activation key. It rejects an empty key without contacting the server
 * and passes any other to Activate.CheckActivationKey. On acceptance it closes with
 * DialogResult.OK; otherwise lblMessage shows the server's message or the exception text.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LicenseModule.Classes;

namespace LicenseModule.View
{
	/// <summary>
	/// Asks for an activation key and checks it with the licence server (Activate). The key is
	/// stored only when the server accepts it; otherwise the server's message is shown.
	/// </summary>
	public class ActivationWindow : Form
	{
		#region Class Member Declarations

		internal TextBox txtActivationKey;

		internal Button btnActivate;

		internal Label lblActivationKey;

		internal Label lblMessage;

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActivationWindow()
		{
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			lblActivationKey = new Label { Text = "Activation key:", Location = new Point(12, 15), AutoSize = true };
			txtActivationKey = new TextBox { Name = "txtActivationKey", Location = new Point(12, 35), Size = new Size(300, 23) };
			btnActivate = new Button { Name = "btnActivate", Text = "Activate", Location = new Point(320, 34), Size = new Size(80, 25) };
			lblMessage = new Label { Name = "lblMessage", Location = new Point(12, 68), Size = new Size(388, 40), ForeColor = Color.Firebrick };
			btnActivate.Click += btnActivate_Click;
			Text = "Activation";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(412, 116);
			AcceptButton = btnActivate;
			Controls.AddRange(new Control[] { lblActivationKey, txtActivationKey, btnActivate, lblMessage });
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btnActivate_Click(object sender, EventArgs e)
		{
			string f_strKey = txtActivationKey.Text.Trim();
			if (f_strKey.Length == 0)
			{
				lblMessage.Text = "Enter the activation key.";
				return;
			}
			try
			{
				Activate f_ObjActivate = new Activate();
				if (f_ObjActivate.CheckActivationKey(f_strKey))
				{
					// DialogResult.OK is what a caller of ShowDialog receives. AcceptButton makes
					// Enter run this click as well.
					DialogResult = DialogResult.OK;
					Close();
					return;
				}
				lblMessage.Text = f_ObjActivate.Message;
			}
			catch (Exception ex)
			{
				lblMessage.Text = ex.Message;
			}
		}
	}
}
