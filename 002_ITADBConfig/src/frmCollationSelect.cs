/*
 * A modal pick list of collations. The caller hands in a table and a preferred name, and the Load
 * handler fills the drop-down in row order and selects a match. Each selection change copies that
 * row's description into the read-only box, and OK copies the chosen name and shown description
 * back. selectCollection must be set before the form is shown, because the Load handler reads its
 * rows.
 */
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
	/// <summary>
	/// Lists the collations of selectCollection (columns name and description) with selectName
	/// preselected. On OK selectName and selectDescription hold the chosen row.
	/// </summary>
	public class frmCollationSelect : Form
	{
		private IContainer components;

		private Label Label1;

		/// <summary>
		/// Assigning through the ComboBox1 property, as InitializeComponent does, is what attaches
		/// the selection handler; the property moves the handler to whichever control is set.
		/// </summary>
		[AccessedThroughProperty("ComboBox1")]
		private ComboBox _ComboBox1;

		private TextBox TxtDescription;

		[AccessedThroughProperty("btnOK")]
		private Button _btnOK;

		private Button btnCancel;

		private string _name;

		private string _description;

		private DataTable _collection;

		[DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
		public static extern int _controlfp(int _EM_OVERFLOW, int _MCW_EM);

		public frmCollationSelect()
		{
			base.Load += this.CollationSelect_Load;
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

		internal virtual ComboBox ComboBox1
		{
			get
			{
				return this._ComboBox1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (this._ComboBox1 != null)
				{
					this._ComboBox1.SelectedIndexChanged -= this.ComboBox1_SelectedIndexChanged;
				}
				this._ComboBox1 = value;
				if (this._ComboBox1 != null)
				{
					this._ComboBox1.SelectedIndexChanged += this.ComboBox1_SelectedIndexChanged;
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
				if (this._btnOK != null)
				{
					this._btnOK.Click -= this.btnOK_Click;
				}
				this._btnOK = value;
				if (this._btnOK != null)
				{
					this._btnOK.Click += this.btnOK_Click;
				}
			}
		}

		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			_controlfp(524319, 16);
			this.Label1 = new Label();
			this.ComboBox1 = new ComboBox();
			this.TxtDescription = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			base.SuspendLayout();
			this.Label1.Location = new Point(10, 22);
			this.Label1.Name = "Label1";
			this.Label1.Size = new Size(70, 16);
			this.Label1.TabIndex = 0;
			this.Label1.Text = "Collation:";
			this.Label1.TextAlign = ContentAlignment.MiddleLeft;
			this.ComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ComboBox1.Location = new Point(85, 20);
			this.ComboBox1.Name = "ComboBox1";
			this.ComboBox1.Size = new Size(352, 22);
			this.ComboBox1.TabIndex = 1;
			this.TxtDescription.BackColor = SystemColors.Control;
			this.TxtDescription.Location = new Point(10, 54);
			this.TxtDescription.Multiline = true;
			this.TxtDescription.Name = "TxtDescription";
			this.TxtDescription.ReadOnly = true;
			this.TxtDescription.Size = new Size(427, 120);
			this.TxtDescription.TabStop = false;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(125, 190);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(86, 24);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "&OK";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(235, 190);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(87, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&Cancel";
			base.AutoScale = false;
			this.AutoScaleBaseSize = new Size(6, 14);
			this.ClientSize = new Size(447, 226);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.btnOK);
			base.Controls.Add(this.TxtDescription);
			base.Controls.Add(this.ComboBox1);
			base.Controls.Add(this.Label1);
			this.Font = new Font("Arial", 8.5f);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.Name = "frmCollationSelect";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Select Collation";
			base.ResumeLayout(false);
		}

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

		/// <summary>
		/// Null until OK is pressed with an entry selected.
		/// </summary>
		public string selectDescription
		{
			get
			{
				return this._description;
			}
		}

		public DataTable selectCollection
		{
			set
			{
				this._collection = value;
			}
		}

		private void CollationSelect_Load(object sender, EventArgs e)
		{
			int selected = -1;
			// Only the first row whose name matches selectName, ignoring case, is kept: with rows
			// "Alpha" and "Beta" and selectName "beta", selected becomes 1. With no match the
			// first entry is chosen, and an empty table leaves nothing selected.
			foreach (DataRow row in this._collection.Rows)
			{
				string name = Conversions.ToString(row["name"]);
				if (selected < 0 && string.Equals(name, this._name, StringComparison.OrdinalIgnoreCase))
				{
					selected = this.ComboBox1.Items.Count;
				}
				this.ComboBox1.Items.Add(name);
			}
			if (this.ComboBox1.Items.Count > 0)
			{
				// Setting SelectedIndex raises SelectedIndexChanged, which fills the description
				// box.
				this.ComboBox1.SelectedIndex = selected >= 0 ? selected : 0;
			}
		}

		private void ComboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Combo entry i is row i of the table.
			this.TxtDescription.Text = Conversions.ToString(this._collection.Rows[this.ComboBox1.SelectedIndex]["description"]);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// With nothing selected, selectName keeps the value the caller set and
			// selectDescription stays null; the button's DialogResult still closes the form with
			// OK.
			if (this.ComboBox1.SelectedIndex >= 0)
			{
				this.selectName = Conversions.ToString(this.ComboBox1.SelectedItem);
				this._description = this.TxtDescription.Text;
			}
		}
	}
}
