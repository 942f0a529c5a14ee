/*
 * Asks the user to choose one web site from a list the caller supplies and returns the chosen
 * site's name. The caller fills websiteTemp, a 1-based VB Collection of publicFun.website entries,
 * before showing the form. Load lists each entry's comment in a drop-down and preselects the
 * first. OK maps the drop-down index back to the collection, stores the entry's name in
 * selectwebsitename and logs the choice. Closing asks for confirmation whenever the dialog is
 * ending without an OK result.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ITADBConfig
{
	public class frmSelectVirtualDir : Form
	{
		private IContainer components;

		[AccessedThroughProperty("btnCancel")]
		private Button _btnCancel;

		[AccessedThroughProperty("btnOK")]
		private Button _btnOK;

		[AccessedThroughProperty("Label2")]
		private Label _Label2;

		[AccessedThroughProperty("Label1")]
		private Label _Label1;

		[AccessedThroughProperty("ComboBox1")]
		private ComboBox _ComboBox1;

		/// <summary>
		/// Must be assigned before the form loads, because Load enumerates it; item i+1 here
		/// matches drop-down index i.
		/// </summary>
		public Collection websiteTemp;

		/// <summary>
		/// Set only by the OK handler; it keeps its earlier value after a cancel.
		/// </summary>
		public string selectwebsitename;

		[DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
		public static extern int _controlfp(int _EM_OVERFLOW, int _MCW_EM);

		public frmSelectVirtualDir()
		{
			// Closing runs for every close path, including the title-bar button, so the cancel
			// confirmation covers all of them.
			base.Closing += this.AdminUser_Closing;
			base.Load += SelectvirtualDir_Load;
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

		internal virtual Label Label1
		{
			get
			{
				return this._Label1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				this._Label1 = value;
			}
		}

		internal virtual Label Label2
		{
			get
			{
				return this._Label2;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				this._Label2 = value;
			}
		}

		internal virtual ComboBox ComboBox1
		{
			get
			{
				return this._ComboBox1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				this._ComboBox1 = value;
			}
		}

		internal virtual Button btnOK
		{
			get
			{
				return this._btnOK;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				// Swapping the button also moves the Click hook, so Button1_Click stays attached
				// to whichever button is current.
				if (this._btnOK != null)
				{
					this._btnOK.Click -= this.Button1_Click;
				}
				this._btnOK = value;
				if (this._btnOK != null)
				{
					this._btnOK.Click += this.Button1_Click;
				}
			}
		}

		internal virtual Button btnCancel
		{
			get
			{
				return this._btnCancel;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnCancel != null)
				{
					this._btnCancel.Click -= this.Button2_Click;
				}
				this._btnCancel = value;
				if (this._btnCancel != null)
				{
					this._btnCancel.Click += this.Button2_Click;
				}
			}
		}

		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			_controlfp(524319, 16);
			this.Label1 = new Label();
			this.Label2 = new Label();
			this.ComboBox1 = new ComboBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			base.SuspendLayout();
			this.Label1.BackColor = System.Drawing.Color.Transparent;
			Label _Label = this.Label1;
			Point location = new Point(10, 22);
			_Label.Location = location;
			this.Label1.Name = "Label1";
			Label _Label2 = this.Label1;
			Size size = new Size(392, 25);
			_Label2.Size = size;
			this.Label1.TabIndex = 0;
			this.Label1.Text = "Please select a web site for Dynamsoft Issue Tracking Anywhere:";
			Label _Label3 = this.Label2;
			location = new Point(10, 56);
			_Label3.Location = location;
			this.Label2.Name = "Label2";
			Label _Label4 = this.Label2;
			size = new Size(102, 16);
			_Label4.Size = size;
			this.Label2.TabIndex = 0;
			this.Label2.Text = "Web site:";
			this.Label2.TextAlign = ContentAlignment.MiddleRight;
			this.ComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			ComboBox _ComboBox = this.ComboBox1;
			location = new Point(125, 54);
			_ComboBox.Location = location;
			this.ComboBox1.Name = "ComboBox1";
			ComboBox _ComboBox2 = this.ComboBox1;
			size = new Size(249, 22);
			_ComboBox2.Size = size;
			this.ComboBox1.TabIndex = 1;
			this.btnOK.DialogResult = DialogResult.OK;
			Button _btnOK = this.btnOK;
			location = new Point(125, 99);
			_btnOK.Location = location;
			this.btnOK.Name = "btnOK";
			Button _btnOK2 = this.btnOK;
			size = new Size(86, 24);
			_btnOK2.Size = size;
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "&OK";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			Button _btnCancel = this.btnCancel;
			location = new Point(230, 99);
			_btnCancel.Location = location;
			this.btnCancel.Name = "btnCancel";
			Button _btnCancel2 = this.btnCancel;
			size = new Size(87, 24);
			_btnCancel2.Size = size;
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&Cancel";
			base.AutoScale = false;
			this.AutoScaleBaseSize = new Size(6, 14);
			size = new Size(412, 134);
			this.ClientSize = size;
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.btnOK);
			base.Controls.Add(this.ComboBox1);
			base.Controls.Add(this.Label2);
			base.Controls.Add(this.Label1);
			this.Font = new Font("Arial", 8.5f);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.Name = "frmSelectVirtualDir";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Select Web Site";
			base.ResumeLayout(false);
		}

		private void SelectvirtualDir_Load(object sender, EventArgs e)
		{
			foreach (object item in this.websiteTemp)
			{
				// A null entry becomes the default website value instead of being skipped, so the
				// list keeps one row per collection entry.
				publicFun.website website = item != null ? (publicFun.website)item : default(publicFun.website);
				string comment;
				if (website.comment != null)
				{
					comment = website.comment;
				}
				else
				{
					// A missing comment is shown as "(NULL)" rather than omitted; dropping the row
					// would shift every later index away from its collection entry.
					comment = "(NULL)";
				}
				this.ComboBox1.Items.Add(comment);
			}
			// Preselecting the first row lets OK work without a click; an empty list leaves
			// SelectedIndex at -1.
			if (this.ComboBox1.Items.Count > 0)
			{
				this.ComboBox1.SelectedIndex = 0;
			}
		}

		private void Button1_Click(object sender, EventArgs e)
		{
			if (this.ComboBox1.Items.Count > 0 & this.ComboBox1.SelectedIndex >= 0)
			{
				// The VB Collection is 1-based, so drop-down index 0 reads websiteTemp[1], index 2
				// reads websiteTemp[3]; name is fetched by late binding.
				this.selectwebsitename = Conversions.ToString(LateBinding.LateGet(this.websiteTemp[this.ComboBox1.SelectedIndex + 1], null, "name", new object[0], null, null));
				// Logs text such as "selected website - Default Web Site." using the entry's
				// comment.
				publicFun.setLogInfo(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("selected website - ", LateBinding.LateGet(this.websiteTemp[this.ComboBox1.SelectedIndex + 1], null, "comment", new object[0], null, null)), ".")));
				base.DialogResult = DialogResult.OK;
			}
		}

		private void Button2_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
		}

		private void AdminUser_Closing(object sender, CancelEventArgs e)
		{
			// Any result other than OK prompts; the default button is No, and any answer but Yes
			// cancels the close and keeps the dialog open.
			if (base.DialogResult != DialogResult.OK && MessageBox.Show("Are you sure you want to cancel?", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
			{
				e.Cancel = true;
			}
		}
	}
}
