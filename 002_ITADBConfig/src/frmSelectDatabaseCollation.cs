/*
 * Shows the description of the current database collation in a read-only box and lets the user
 * pick another through a second dialog. Before showing the form, the caller sets selectCollection,
 * selectName and selectDescription. Load copies the description into the text box. Select hands
 * the collection and current name to frmCollationSelect and, on OK, copies its name and
 * description back and refreshes the box. OK and Cancel close the dialog through their
 * DialogResult values, so the caller reads the chosen name and description from the properties
 * afterwards.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ITADBConfig
{
	public class frmSelectDatabaseCollation : Form
	{
		private IContainer components;

		[AccessedThroughProperty("TxtDeacription")]
		private TextBox _TxtDeacription;

		[AccessedThroughProperty("btnOK")]
		private Button _btnOK;

		[AccessedThroughProperty("btnCancel")]
		private Button _btnCancel;

		[AccessedThroughProperty("Label1")]
		private Label _Label1;

		[AccessedThroughProperty("GroupBox1")]
		private GroupBox _GroupBox1;

		[AccessedThroughProperty("btnSelect")]
		private Button _btnSelect;

		private string _name;

		private string _description;

		private DataTable _collection;

		/// <summary>
		/// Native floating-point control call from msvcrt; InitializeComponent calls it first, with
		/// fixed arguments, before any control is created.
		/// </summary>
		[DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
		public static extern int _controlfp(int _EM_OVERFLOW, int _MCW_EM);

		public frmSelectDatabaseCollation()
		{
			// Load fires when the form is first shown, so description values the caller sets after
			// construction but before ShowDialog still reach the text box.
			base.Load += this.selectDatabaseCollation_Load;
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

		internal virtual GroupBox GroupBox1
		{
			get
			{
				return this._GroupBox1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				this._GroupBox1 = value;
			}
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

		internal virtual TextBox TxtDeacription
		{
			get
			{
				return this._TxtDeacription;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				// Unhooking the old box and hooking the new one keeps exactly one TextChanged
				// subscription when the control is replaced; InitializeComponent assigns through
				// this property, so the hook is set up there.
				if (this._TxtDeacription != null)
				{
					this._TxtDeacription.TextChanged -= this.TxtDeacription_TextChanged;
				}
				this._TxtDeacription = value;
				if (this._TxtDeacription != null)
				{
					this._TxtDeacription.TextChanged += this.TxtDeacription_TextChanged;
				}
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
				this._btnOK = value;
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
				this._btnCancel = value;
			}
		}

		internal virtual Button btnSelect
		{
			get
			{
				return this._btnSelect;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				// Same swap pattern as TxtDeacription: the Click handler follows whichever button
				// is assigned.
				if (this._btnSelect != null)
				{
					this._btnSelect.Click -= this.btnSelect_Click;
				}
				this._btnSelect = value;
				if (this._btnSelect != null)
				{
					this._btnSelect.Click += this.btnSelect_Click;
				}
			}
		}

		/// <summary>
		/// btnOK and btnCancel get DialogResult values here, so clicking either closes the modal
		/// dialog with that result without any Click handler.
		/// </summary>
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			_controlfp(524319, 16);
			this.GroupBox1 = new GroupBox();
			this.TxtDeacription = new TextBox();
			this.Label1 = new Label();
			this.btnSelect = new Button();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.GroupBox1.SuspendLayout();
			base.SuspendLayout();
			this.GroupBox1.Controls.Add(this.TxtDeacription);
			this.GroupBox1.Controls.Add(this.Label1);
			this.GroupBox1.Controls.Add(this.btnSelect);
			GroupBox _GroupBox = this.GroupBox1;
			Point location = new Point(0, 9);
			_GroupBox.Location = location;
			this.GroupBox1.Name = "GroupBox1";
			GroupBox _GroupBox2 = this.GroupBox1;
			Size size = new Size(448, 211);
			_GroupBox2.Size = size;
			this.GroupBox1.TabIndex = 0;
			this.GroupBox1.TabStop = false;
			this.GroupBox1.Text = "Select Collation for Database";
			this.TxtDeacription.BackColor = System.Drawing.SystemColors.Control;
			TextBox _TxtDeacription = this.TxtDeacription;
			location = new Point(10, 16);
			_TxtDeacription.Location = location;
			this.TxtDeacription.Multiline = true;
			this.TxtDeacription.Name = "TxtDeacription";
			this.TxtDeacription.ReadOnly = true;
			TextBox _TxtDeacription2 = this.TxtDeacription;
			size = new Size(427, 148);
			_TxtDeacription2.Size = size;
			this.TxtDeacription.TabIndex = 0;
			this.TxtDeacription.Text = "";
			Label _Label = this.Label1;
			location = new Point(10, 181);
			_Label.Location = location;
			this.Label1.Name = "Label1";
			Label _Label2 = this.Label1;
			size = new Size(326, 16);
			_Label2.Size = size;
			this.Label1.TabIndex = 0;
			this.Label1.Text = "The default collation is recommended for most users.";
			this.Label1.TextAlign = ContentAlignment.MiddleLeft;
			Button _btnSelect = this.btnSelect;
			location = new Point(346, 177);
			_btnSelect.Location = location;
			this.btnSelect.Name = "btnSelect";
			Button _btnSelect2 = this.btnSelect;
			size = new Size(86, 23);
			_btnSelect2.Size = size;
			this.btnSelect.TabIndex = 1;
			this.btnSelect.Text = "&Select";
			this.btnOK.DialogResult = DialogResult.OK;
			Button _btnOK = this.btnOK;
			location = new Point(125, 244);
			_btnOK.Location = location;
			this.btnOK.Name = "btnOK";
			Button _btnOK2 = this.btnOK;
			size = new Size(86, 24);
			_btnOK2.Size = size;
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "&OK";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			Button _btnCancel = this.btnCancel;
			location = new Point(235, 244);
			_btnCancel.Location = location;
			this.btnCancel.Name = "btnCancel";
			Button _btnCancel2 = this.btnCancel;
			size = new Size(87, 24);
			_btnCancel2.Size = size;
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&Cancel";
			base.AutoScale = false;
			this.AutoScaleBaseSize = new Size(6, 14);
			size = new Size(447, 280);
			this.ClientSize = size;
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.btnOK);
			base.Controls.Add(this.GroupBox1);
			this.Font = new Font("Arial", 8.5f);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.Name = "frmSelectDatabaseCollation";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Select Database Collation";
			this.GroupBox1.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Collation name passed to and returned from frmCollationSelect; btnSelect_Click
		/// overwrites it only when that dialog returns OK.
		/// </summary>
		public string selectName
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		public string selectDescription
		{
			get
			{
				return this._description;
			}
			set
			{
				this._description = value;
			}
		}

		/// <summary>
		/// Table of collations handed unchanged to frmCollationSelect; this form never reads its
		/// rows itself.
		/// </summary>
		public DataTable selectCollection
		{
			get
			{
				return this._collection;
			}
			set
			{
				this._collection = value;
			}
		}

		private void selectDatabaseCollation_Load(object sender, EventArgs e)
		{
			this.TxtDeacription.Text = this._description;
		}

		private void btnSelect_Click(object sender, EventArgs e)
		{
			frmCollationSelect frmCollationSelect = new frmCollationSelect();
			frmCollationSelect.selectCollection = this._collection;
			frmCollationSelect.selectName = this._name;
			// If the user cancels the inner dialog, name, description and text box all keep their
			// previous values.
			if (frmCollationSelect.ShowDialog(this) == DialogResult.OK)
			{
				this.selectDescription = frmCollationSelect.selectDescription;
				this.selectName = frmCollationSelect.selectName;
				// Reads the field that selectDescription just set, so the box shows the newly
				// chosen description.
				this.TxtDeacription.Text = this._description;
			}
			frmCollationSelect = null;
		}

		private void TxtDeacription_TextChanged(object sender, EventArgs e)
		{
		}
	}
}
