namespace ITADBConfig;

using System.ComponentModel;

using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;


  public partial class frmInstallTitle : Form
{
    // Inherits System.Windows.Forms.Form

    [DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
    public static extern int _controlfp(int _EM_OVERFLOW, int _MCW_EM);

    // Form overrides dispose to clean up the component list.

  override protected void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    // Required by the Windows Form Designer
    private IContainer components;

    // NOTE: The following procedure is required by the Windows Form Designer
    // It can be modified using the Windows Form Designer.  
    // Do not modify it using the code editor.
    [DebuggerStepThrough()]
  private void InitializeComponent()
    {
        _controlfp(524319, 16);
        this.TextBox1 = new TextBox();
        this.btnOK = new Button();
        this.SuspendLayout();
        // 
        // TextBox1
        // 
        this.TextBox1.BackColor = SystemColors.Control;
        this.TextBox1.BorderStyle = BorderStyle.FixedSingle;
        this.TextBox1.Location = new Point(0, 9);
        this.TextBox1.Multiline = true;
        this.TextBox1.Name = "TextBox1";
        this.TextBox1.ReadOnly = true;
        this.TextBox1.Size = new Size(446, 219);
        this.TextBox1.TabIndex = 0;
        this.TextBox1.Text = "";
        // 
        // btnOK
        // 
        this.btnOK.Location = new Point(182, 244);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new Size(87, 24);
        this.btnOK.TabIndex = 1;
        this.btnOK.Text = "&OK";
        // 
        // Title
        // 
        this.AutoScale = false;
        this.AutoScaleBaseSize = new Size(6, 14);
        this.ClientSize = new Size(447, 280);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.TextBox1);
        this.Font = new Font("Arial", 8.5f);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.Name = "frmInstallTitle";
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "Dynamsoft Issue Tracking Anywhere Installation Information";
        this.ResumeLayout(false);
    }
    [AccessedThroughProperty("TextBox1")]
    private TextBox _TextBox1;
    internal virtual TextBox TextBox1
    {
        get
        {
            return _TextBox1;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        set
        {
            if (_TextBox1 != null)
            {
            }
            _TextBox1 = value;
            if (_TextBox1 != null)
            {
            }
        }
    }

    [AccessedThroughProperty("btnOK")]
    private Button _btnOK;
    internal virtual Button btnOK
    {
        get
        {
            return _btnOK;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        set
        {
            if (_btnOK != null)
            {
                _btnOK.Click -= Button2_Click;
            }

            _btnOK = value;
            if (_btnOK != null)
            {
                _btnOK.Click += Button2_Click;
            }
        }
    }
}
