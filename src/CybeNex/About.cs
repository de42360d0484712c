/*
 * Shows a fixed-size About window with the program name, a read-only license text, a logo loaded
 * from the assembly's embedded resources and a web link. The constructor builds every visible
 * control in code after InitializeComponent has created the input panel and wired the Closing
 * handler. The input panel's Enabled state is saved before the panel is disabled and put back when
 * the form closes. Clicks on the form are hit-tested against the link label's bounds, and a hit
 * starts the device browser through a native CreateProcess call.
 */
namespace CybeNex
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Reflection;
    using System.IO;
    using System.Runtime.InteropServices;
	
	public class About : System.Windows.Forms.Form
	{
		/// <summary>
		/// Created in the constructor rather than in InitializeComponent, so it only exists once
		/// the constructor has run.
		/// </summary>
		private System.Windows.Forms.PictureBox pic;
		private System.Windows.Forms.Button ok;
		private System.Windows.Forms.Label linkLabel;
		private System.Windows.Forms.TextBox license;
		private System.Windows.Forms.Label NameLabel;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		/// <summary>
		/// Enabled state of the input panel when the form opened, so About_Closing can put it back.
		/// </summary>
		private bool ipState;
		
		/// <summary>
		/// Four ints in the order process handle, thread handle, process id, thread id, matching
		/// the layout CreateProcess fills in; it is a class so the marshaller passes it by
		/// reference.
		/// </summary>
		public class ProcessInfo
			{
			
			private int hProcess = 0;
			private int hThread = 0;
			private int processID = 0;
			private int threadID = 0;
			}
		
		[DllImport("coredll", EntryPoint="CreateProcess")]
		private static extern int CreateProcess(
			string pName,
			string cmdLine,
			IntPtr processAttr,
			IntPtr threadAttr,
			int boolInheritHandles,
			int dwCreationFlags,
			IntPtr lpEnvironment,
			IntPtr lpCurrentDir,
			byte[] si,
			ProcessInfo pi);

		/// <summary>
		/// InitializeComponent must run first because the next lines read and change inputPanel,
		/// which it creates.
		/// </summary>
		public About(string NameSpace, string program_name, ref multilang ml )
		{
			
			
			//
			// Erforderlich für die Windows Forms-Klassenunterstützung
			//
			InitializeComponent();
			ipState = inputPanel.Enabled;
			inputPanel.Enabled = false;
			 Assembly asy = Assembly.GetExecutingAssembly();
          // The resource name is the caller's namespace plus ".logo.gif", so NameSpace must match
          // the default namespace the logo was embedded under.
          Stream input =  asy.GetManifestResourceStream(NameSpace + ".logo.gif");
		  Bitmap bmp = new Bitmap(input);
      
			pic = new PictureBox();
           pic.Image = bmp;
           pic.Location = new Point(20, 185);
           pic.Size = new Size (200,25);
           this.Controls.Add(pic);
          this.linkLabel = new System.Windows.Forms.Label();
           this.linkLabel.Location = new System.Drawing.Point(0, 225);
           this.linkLabel.Size = new System.Drawing.Size(240, 30);
           this.linkLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Underline);
           this.linkLabel.Text = "http://www.vendor.example";
           this.linkLabel.ForeColor = System.Drawing.Color.DarkBlue;
           this.linkLabel.TextAlign = ContentAlignment.TopCenter ;
           this.Controls.Add(this.linkLabel);
           this.FormBorderStyle = FormBorderStyle.FixedSingle;
           // The handler is attached to the form, not the label, so LinkClick does its own bounds
           // test on the form's coordinates.
           this.MouseDown += new MouseEventHandler(LinkClick);
			this.license = new System.Windows.Forms.TextBox();
			this.license.Multiline = true;
			this.license.ReadOnly = true;
			this.license.ScrollBars = ScrollBars.Vertical;
           this.license.AcceptsReturn = true;
			this.license.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular);
			this.license.Location = new System.Drawing.Point(20, 35);
			this.license.Size = new System.Drawing.Size(200, 140);
           this.BackColor =  System.Drawing.Color.LightSteelBlue;
            this.license.Text = "   License Agreement \r\n" +
                "   This application is freeware and is provided on as-is basis without warranty of any kind. \r\n" +
                "   This software is for personal use only. If you'd like to use this software with any other purposes then contact Obrolix Software to negotiate an agreement and take permission. \r\n" +
                "   If you use this software you agree to these terms.\r\n" +
                "    Under this license you may: \r\n1. Use this program on one or more devices. \r\n" +
                "2. Make copies of the program for use, backup or distributing purposes.\r\n" +
                "   Under this license you MAY NOT: \r\n1. Distribute this program or any parts of it for commercial purpose without permission.\r\n2. Modify, reverse assemble, reverse compile or otherwise translate the program.\r\n";
			this.Controls.Add(this.license);

			this.NameLabel = new System.Windows.Forms.Label();
			this.NameLabel.Font = new Font ("Microsoft Sans Serif" , 10, FontStyle.Bold);
			this.NameLabel.ForeColor = System.Drawing.Color.DarkBlue;
			this.NameLabel.Location = new System.Drawing.Point(8, 4);
			this.NameLabel.Size = new System.Drawing.Size(224, 20);
			this.NameLabel.Text = program_name;
			  this.NameLabel.TextAlign = ContentAlignment.TopCenter ;
			this.Controls.Add(this.NameLabel);
			
		}

		/// <summary>
		/// Starts the browser only when the press falls strictly inside the label rectangle: with
		/// the label at (0,225) and size 240x30, X must be 1 to 239 and Y 226 to 254.
		/// </summary>
		void LinkClick(object sender, MouseEventArgs e)
		{
           if((e.X > this.linkLabel.Location.X ) &&
           (e.X < this.linkLabel.Location.X + this.linkLabel.Size.Width))
              if((e.Y > this.linkLabel.Location.Y ) &&
                  (e.Y < this.linkLabel.Location.Y + this.linkLabel.Size.Height))
           {
              ProcessInfo pi = new ProcessInfo();
              // Zero-filled buffer passed as the startup-info argument; pi receives the new
              // process's handles and ids.
              byte[] si = new byte[128];
              CreateProcess("\\Windows\\iexplore.exe", "http://www.vendor.example/mobile",
                         IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, si, pi);

           }
		}
		
		private void InitializeComponent()
		{
           System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(About));
           this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
           this.Closing += new System.ComponentModel.CancelEventHandler(this.About_Closing);
		}

		private void About_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		  // Restores the state saved in the constructor, so closing this form leaves the input
		  // panel as the caller had it.
		  inputPanel.Enabled = ipState;
		}

	}
}
