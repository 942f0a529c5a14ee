/*
 * A modal dialog asks for a web virtual directory name, with "ITA" as the default. On OK it checks
 * through IIS ADSI paths whether that directory already exists under the ROOT of the site named by
 * publicFun.webhostName on this computer. The chosen name is left in virtualDirName for the
 * caller. If the name is already taken, the user can enter another name or accept the existing
 * one.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace ITADBConfig
{
    public class frmInputWebName:Form
	{
		private System.Windows.Forms.Button _btnCancel;

		private System.Windows.Forms.TextBox _txtWebName;

		private System.Windows.Forms.Button _btnOk;

		private Label label1;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Overwritten from the text box on every OK click, including clicks that are then
		/// rejected; it is meaningful only after the dialog returns OK.
		/// </summary>
		public string virtualDirName;

		
		/// <summary>
		/// The same C runtime binding, called once at the start of InitializeComponent.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="_controlfp", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		  public static extern int _controlfp(int _EM_OVERFLOW, int _MCW_EM);

		public frmInputWebName()
		{
		    base.Load += new System.EventHandler(this.InputWebName_Load);
			this.components = null;
			this.InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// The setters move the Click handler to the newly assigned button, which is how
		/// InitializeComponent wires both buttons.
		/// </summary>
		internal virtual System.Windows.Forms.Button btnCancel
		{
			get
			{
				return this._btnCancel;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnCancel != null)
				{
					this._btnCancel.Click -= new System.EventHandler(this.btnCancel_Click);
				}
				this._btnCancel = value;
				if (this._btnCancel != null)
				{
					this._btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
				}
			}
		}
		internal virtual System.Windows.Forms.Button btnOk
		{
			get
			{
				return this._btnOk;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnOk != null)
				{
					this._btnOk.Click -= new System.EventHandler(this.btnOk_Click);
				}
				this._btnOk = value;
				if (this._btnOk != null)
				{
					this._btnOk.Click += new System.EventHandler(this.btnOk_Click);
				}
			}
		}
		private System.Windows.Forms.TextBox txtWebName
		{
			get
			{
				return this._txtWebName;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (this._txtWebName != null)
				{
				}
				this._txtWebName = value;
				if (this._txtWebName != null)
				{
				}
			}
		}
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			frmInputWebName._controlfp(524319, 16);
			this.label1 = new System.Windows.Forms.Label();
			this.txtWebName = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(19, 45);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(177, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Web virtual directory name:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.txtWebName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtWebName.Location = new System.Drawing.Point(202, 43);
			this.txtWebName.Name = "txtWebName";
			this.txtWebName.Size = new System.Drawing.Size(171, 21);
			this.txtWebName.TabIndex = 1;
			this.txtWebName.Text = "ITA";
			this.btnOk.Location = new System.Drawing.Point(125, 99);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(86, 24);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "&OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(230, 99);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(87, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&Cancel";
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(412, 134);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.txtWebName);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Arial", 8.5f);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmInputWebName";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Set Web Virtual Directory";
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Only an exactly empty name is rejected, so a name made of spaces goes on to the lookup.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			string computerName = publicFun.GetComputerName();
			this.virtualDirName = this.txtWebName.Text;
			if (Operators.CompareString(this.virtualDirName, "", false) == 0 | Information.IsDBNull(this.virtualDirName))
			{
				MessageBox.Show("Please input web virtual directory name!");
			}
			else
			{
				object obj = RuntimeHelpers.GetObjectValue(Interaction.GetObject("IIS://" + computerName + "/W3SVC/" + publicFun.webhostName + "/ROOT", null));
				object obj2 = null;
				try
				{
					// GetObject throws when the path cannot be bound; the exception is swallowed,
					// so obj2 stays null and the name is treated as free.
					obj2 = RuntimeHelpers.GetObjectValue(Interaction.GetObject(string.Concat(new string[]
					{
						"IIS://",
						computerName,
						"/W3SVC/",
						publicFun.webhostName,
						"/ROOT/",
						this.virtualDirName
					}), null));
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				// Yes returns and keeps the dialog open for another name; No falls through and
				// accepts the existing directory with OK.
				if (obj2 != null)
				{
					DialogResult value = MessageBox.Show(string.Concat("The web virtual directory Name " + this.virtualDirName, " already exists on this server.\r\nDo you want to input another?"), "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					if (value == DialogResult.Yes)
					{
						return;
					}
				}
				base.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
		private void InputWebName_Load(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// The button's designer-set DialogResult of Cancel is what ShowDialog returns here.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
