/*
 * A password dialog with two modes: mode 0 asks for an existing password, and mode 1 asks for a
 * new one plus a confirmation. The constructor records the mode, the multilang texts and the prop
 * settings, and detects landscape from the screen bounds. OnLoad sets up the toolbar icons and
 * chooses between the input panel and the drawn digit pad. It then calls ReformControls to place
 * or hide the controls for the orientation and mode, and fills in the path, file name and
 * localized texts. Every OK route (toolbar, Enter key, digit-pad OK cell) ends in OnClose, which
 * validates through checkPassword and cancels the close on failure. The Change file and New file
 * buttons close with Cancel and leave a marker string in EnteredPassword.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Microsoft.WindowsCE.Forms;
using CybeNex;

namespace QUABEVIK {
	public class enpass : System.Windows.Forms.Form	{
		private System.Windows.Forms.Label lEnterPass;
		private System.Windows.Forms.TextBox textBoxPass;
		private System.Windows.Forms.Label lConfirmPass;
		private System.Windows.Forms.TextBox textBoxPass2;
		private System.Windows.Forms.TextBox textBoxDataFile;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lFileName;
		private System.Windows.Forms.TextBox textBoxFilename;
		private System.Windows.Forms.Button buttonCF;
		private int enterPassMode; // 0 - user wants to enter password
								   // 1 - user wants to create new password		
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton OkButton;
		private System.Windows.Forms.ToolBarButton CancelButton;
		private InputPanel inputPanel;
		private multilang localMl;
		private bool landscapeMode;
		private ImageList imL;

		/// <summary>
		/// After OK this holds the validated password. After Cancel it holds whatever was last
		/// stored: "_NewPath_" or "_NewFile_" when those buttons closed the dialog.
		/// </summary>
		public string EnteredPassword {
			get {return entPassword;}
		}

		/// <summary>
		/// mode selects the layout and the validation. ml and p are kept for OnLoad,
		/// OnPaintBackground and OnMouseDown.
		/// </summary>
		public enpass(string iconNamespace, int mode, ref multilang ml, ref prop p) {
			InitializeComponent();
			enterPassMode = mode;
			localMl = ml;
			Prop = p;
			// Decided once at construction; rotating later does not re-run the layout. The
			// landscape layout uses two 150-wide columns at x=8 and x=168, so it needs the
			// 326-pixel width (168+150=318).
			landscapeMode = Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height;
			// Room for the layout of each orientation, with the toolbar below it.
			this.ClientSize = new Size (landscapeMode ? 326 : 240, 284);
			ok = IconsManager.getIcon (IconsManager.Ok);
			cancel = IconsManager.getIcon (IconsManager.Cancel);
			// The digit pad picture, and where it is drawn: rect is the tap area OnMouseDown reads.
			img = new Bitmap (System.Reflection.Assembly.GetExecutingAssembly ().GetManifestResourceStream (iconNamespace + ".digitpad.gif"));
			ia = new ImageAttributes ();
			rect = new Rectangle (53, 150, 135, 100);
			rect1 = new Rectangle (168, 110, 135, 100);
		}

		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(enpass));
			this.lEnterPass = new System.Windows.Forms.Label();
			this.textBoxPass = new System.Windows.Forms.TextBox();
			this.lConfirmPass = new System.Windows.Forms.Label();
			this.textBoxPass2 = new System.Windows.Forms.TextBox();
			this.textBoxDataFile = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lFileName = new System.Windows.Forms.Label();
			this.textBoxFilename = new System.Windows.Forms.TextBox();
			this.buttonCF = new System.Windows.Forms.Button();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.OkButton = new System.Windows.Forms.ToolBarButton();
			this.CancelButton = new System.Windows.Forms.ToolBarButton();
			this.inputPanel = new InputPanel();
			this.imL = new System.Windows.Forms.ImageList();
			this.buttonNF = new System.Windows.Forms.Button();

			this.lEnterPass.Location = new System.Drawing.Point(8, 0);
			this.lEnterPass.Size = new System.Drawing.Size(224, 20);
			this.lEnterPass.Text = "Enter password";
			this.textBoxPass.Location = new System.Drawing.Point(8, 16);
			this.textBoxPass.MaxLength = 100;
			this.textBoxPass.PasswordChar = '*';
			this.textBoxPass.Size = new System.Drawing.Size(224, 22);
			this.textBoxPass.Text = "";
			this.textBoxPass.KeyPress += new KeyPressEventHandler (this.OnEnter);
			this.lConfirmPass.Location = new System.Drawing.Point(8, 40);
			this.lConfirmPass.Size = new System.Drawing.Size(224, 20);
			this.lConfirmPass.Text = "Confirm new password";
			this.textBoxPass2.Location = new System.Drawing.Point(8, 56);
			this.textBoxPass2.PasswordChar = '*';
			this.textBoxPass2.Size = new System.Drawing.Size(224, 22);
			this.textBoxPass2.Text = "";
			this.textBoxPass2.KeyPress += new KeyPressEventHandler (this.OnEnter);
			this.textBoxDataFile.Location = new System.Drawing.Point(8, 96);
			this.textBoxDataFile.ReadOnly = true;
			this.textBoxDataFile.Size = new System.Drawing.Size(224, 22);
			this.textBoxDataFile.Text = "";
			this.label1.Location = new System.Drawing.Point(8, 80);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Current path to data file";
			this.lFileName.Location = new System.Drawing.Point(8, 120);
			this.lFileName.Size = new System.Drawing.Size(232, 20);
			this.lFileName.Text = "Current data file name";
			this.textBoxFilename.Location = new System.Drawing.Point(8, 136);
			this.textBoxFilename.ReadOnly = true;
			this.textBoxFilename.Size = new System.Drawing.Size(224, 22);
			this.textBoxFilename.Text = "";
			this.buttonCF.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold);
			this.buttonCF.Location = new System.Drawing.Point(8, 160);
			this.buttonCF.Size = new System.Drawing.Size(104, 24);
			this.buttonCF.Text = "Change file";
			this.buttonCF.Click += new System.EventHandler(this.buttonCF_Click);

			this.toolBar.Buttons.Add(this.OkButton);
			this.toolBar.Buttons.Add(this.CancelButton);
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// The device shows the toolbar below the form; here it docks at the bottom, below the digit pad.
			this.toolBar.Dock = DockStyle.Bottom;

			this.imL.ImageSize = new System.Drawing.Size(16, 16);

			this.buttonNF.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold);
			this.buttonNF.Location = new System.Drawing.Point(128, 160);
			this.buttonNF.Size = new System.Drawing.Size(104, 24);
			this.buttonNF.Text = "New file";
			this.buttonNF.Click += new System.EventHandler (buttonNF_Click);

			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.Controls.Add(this.buttonNF);
			this.Controls.Add(this.textBoxDataFile);
			this.Controls.Add(this.buttonCF);
			this.Controls.Add(this.textBoxFilename);
			this.Controls.Add(this.lFileName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxPass2);
			this.Controls.Add(this.lConfirmPass);
			this.Controls.Add(this.textBoxPass);
			this.Controls.Add(this.lEnterPass);
			this.Controls.Add(this.toolBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Text = "enpass";
			this.MouseDown += new MouseEventHandler (this.OnMouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClose);
			this.Load += new System.EventHandler(this.OnLoad);
		}
		#endregion
		
		#region Variables
		
		/// <summary>
		/// Written only by checkPassword on success, or by the two file buttons with their markers.
		/// </summary>
		private string entPassword;
		private Icon ok;
		private Icon cancel;

		#endregion
		
		#region Handling events

		/// <summary>
		/// The ImageList is filled in ok-then-cancel order, so indices 0 and 1 match the button
		/// order added in InitializeComponent.
		/// </summary>
		private void OnLoad (Object sender, EventArgs e)
		{
			imL = new ImageList ();
			imL.Images.Add (this.ok);
			imL.Images.Add (this.cancel);
			this.toolBar.ImageList = imL;
			OkButton.ImageIndex = 0;
			CancelButton.ImageIndex = 1;

			// Saved before the change below, so OnClose can restore the state the caller had.
			inputPanelState = inputPanel.Enabled;

			// The same three conditions gate drawing the digit pad and handling its taps. When the
			// pad is shown, the on-screen keyboard is turned off in its favour.
			if ((Prop.digitPad) && (enterPassMode == 0) && (! landscapeMode)) 
				inputPanel.Enabled = false;
			else
				inputPanel.Enabled = true;

			this.ReformControls ();
			textBoxDataFile.Text = Prop.path;
			textBoxFilename.Text = Prop.file;
			
			lEnterPass.Text = localMl["enter_password"];
			lConfirmPass.Text = localMl["confirm_password"];
			label1.Text = localMl["current_path"];
			lFileName.Text = localMl["current_file"];
			buttonCF.Text = localMl["change_file"];
			buttonNF.Text = localMl["new_file"];
			textBoxPass.Text = "";
			textBoxPass2.Text = "";
		}

		/// <summary>
		/// Only positions, sizes, visibility and z-order change here. Every branch ends by focusing
		/// the password box.
		/// </summary>
		private void ReformControls () {
			if (! landscapeMode) {
				switch (enterPassMode) {

					case 0:
						lEnterPass.Location = new System.Drawing.Point(8, 0);
						lEnterPass.Size = new System.Drawing.Size(224, 20);
						textBoxPass.Location = new System.Drawing.Point(8, 16);
						textBoxPass.Size = new System.Drawing.Size(224, 22);
						lConfirmPass.Location = new System.Drawing.Point(8, 40);
						lConfirmPass.Size = new System.Drawing.Size(224, 20);
						lConfirmPass.Visible = false;
						textBoxPass2.Location = new System.Drawing.Point(8, 56);
						textBoxPass2.Size = new System.Drawing.Size(224, 22);
						textBoxPass2.Visible = false;
						// In portrait mode 0, the file information moves up into the slot of the
						// hidden confirmation controls. BringToFront keeps it drawn above them.
						label1.Location = new System.Drawing.Point(8, 40);
						label1.Size = new System.Drawing.Size(224, 20);
						label1.BringToFront ();
						textBoxDataFile.Location = new System.Drawing.Point(8, 56);
						textBoxDataFile.Size = new System.Drawing.Size(224, 22);
						textBoxDataFile.BringToFront ();
						lFileName.Location = new System.Drawing.Point(8, 80);
						lFileName.Size = new System.Drawing.Size(232, 20);
						lFileName.BringToFront ();
						textBoxFilename.Location = new System.Drawing.Point(8, 96);
						textBoxFilename.Size = new System.Drawing.Size(224, 22);
						textBoxFilename.BringToFront ();
						buttonCF.Location = new System.Drawing.Point(8, 120);
						buttonCF.Size = new System.Drawing.Size(100, 24);
						buttonNF.Location = new System.Drawing.Point (132, 120);
						buttonNF.Size = new System.Drawing.Size (100, 24);
						
						textBoxPass.Focus ();
						break;

					case 1:
						lEnterPass.Location = new System.Drawing.Point(8, 0);
						lEnterPass.Size = new System.Drawing.Size(224, 20);
						textBoxPass.Location = new System.Drawing.Point(8, 16);
						textBoxPass.Size = new System.Drawing.Size(224, 22);
						lConfirmPass.Location = new System.Drawing.Point(8, 40);
						lConfirmPass.Size = new System.Drawing.Size(224, 20);
						textBoxPass2.Location = new System.Drawing.Point(8, 56);
						textBoxPass2.Size = new System.Drawing.Size(224, 22);
						
						// Mode 1 hides the file information and both file buttons, so only the two
						// password fields stay visible.
						textBoxDataFile.Location = new System.Drawing.Point(8, 56);
						textBoxDataFile.Size = new System.Drawing.Size(224, 22);
						textBoxDataFile.Visible = false;
						label1.Location = new System.Drawing.Point(8, 40);
						label1.Size = new System.Drawing.Size(224, 20);
						label1.Visible = false;
						lFileName.Location = new System.Drawing.Point(8, 800);
						lFileName.Size = new System.Drawing.Size(232, 20);
						lFileName.Visible = false;
						textBoxFilename.Location = new System.Drawing.Point(8, 96);
						textBoxFilename.Size = new System.Drawing.Size(224, 22);
						textBoxFilename.Visible = false;
						buttonCF.Location = new System.Drawing.Point(8, 120);
						buttonCF.Size = new System.Drawing.Size(224, 24);
						buttonCF.Visible = false;
						buttonNF.Visible = false;
						
						textBoxPass.Focus ();
						break;
				}
			} else {
				switch (enterPassMode) {

					case 0:
						lEnterPass.Location = new System.Drawing.Point(8, 0);
						lEnterPass.Size = new System.Drawing.Size(150, 20);
						textBoxPass.Location = new System.Drawing.Point(8, 16);
						textBoxPass.Size = new System.Drawing.Size(150, 22);
						lConfirmPass.Location = new System.Drawing.Point(8, 40);
						lConfirmPass.Size = new System.Drawing.Size(150, 20);
						lConfirmPass.Visible = false;
						textBoxPass2.Location = new System.Drawing.Point(8, 56);
						textBoxPass2.Size = new System.Drawing.Size(150, 22);
						textBoxPass2.Visible = false;
						
						// Landscape mode 0 shows the path and New file on the left and the file
						// name and Change file on the right.
						textBoxDataFile.Location = new System.Drawing.Point(8, 56);
						textBoxDataFile.Size = new System.Drawing.Size(150, 22);
						label1.Location = new System.Drawing.Point(8, 40);
						label1.Size = new System.Drawing.Size(150, 20);
						lFileName.Location = new System.Drawing.Point(168, 40);
						lFileName.Size = new System.Drawing.Size(150, 20);
						textBoxFilename.Location = new System.Drawing.Point(168, 56);
						textBoxFilename.Size = new System.Drawing.Size(150, 22);
						buttonCF.Location = new System.Drawing.Point(168, 80);
						buttonCF.Size = new System.Drawing.Size(150, 24);
						buttonNF.Location = new System.Drawing.Point (8, 80);
						buttonNF.Size = new System.Drawing.Size (150, 24);
						
						textBoxPass.Focus ();
						break;

					case 1:
						lEnterPass.Location = new System.Drawing.Point(8, 0);
						lEnterPass.Size = new System.Drawing.Size(150, 20);
						textBoxPass.Location = new System.Drawing.Point(8, 16);
						textBoxPass.Size = new System.Drawing.Size(150, 22);
						lConfirmPass.Location = new System.Drawing.Point(8, 40);
						lConfirmPass.Size = new System.Drawing.Size(150, 20);
						textBoxPass2.Location = new System.Drawing.Point(8, 56);
						textBoxPass2.Size = new System.Drawing.Size(150, 22);
						
						textBoxDataFile.Location = new System.Drawing.Point(168, 16);
						textBoxDataFile.Size = new System.Drawing.Size(150, 22);
						textBoxDataFile.Visible = false;
						label1.Location = new System.Drawing.Point(168, 0);
						label1.Size = new System.Drawing.Size(150, 20);
						label1.Visible = false;
						lFileName.Location = new System.Drawing.Point(168, 40);
						lFileName.Size = new System.Drawing.Size(150, 20);
						lFileName.Visible = false;
						textBoxFilename.Location = new System.Drawing.Point(168, 56);
						textBoxFilename.Size = new System.Drawing.Size(150, 22);
						textBoxFilename.Visible = false;
						buttonCF.Location = new System.Drawing.Point(168, 80);
						buttonCF.Size = new System.Drawing.Size(150, 24);
						buttonCF.Visible = false;
						buttonNF.Visible = false;
						
						textBoxPass.Focus ();
						break;
				}
			}
		}
		/// <summary>
		/// Mode 0 needs non-empty text. Mode 1 also needs both boxes to match, so "1234" with
		/// "1243" shows a warning and returns false. entPassword is written only on success. A mode
		/// other than 0 or 1 matches no case and returns true without writing it.
		/// </summary>
		private bool checkPassword () {			
			switch (enterPassMode) {
				case 0: // if user gives password
					if (textBoxPass.Text == "") {
						MessageBox.Show (localMl["password_empty"], "Nyx Password Storage", MessageBoxButtons.OK , MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						return false;
					}
					this.entPassword = textBoxPass.Text;
					break;

				case 1:
					if (textBoxPass.Text == "") {
						MessageBox.Show (localMl["password_empty"], "Nyx Password Storage", MessageBoxButtons.OK , MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						return false;
					}
					if (textBoxPass.Text != textBoxPass2.Text) {
						MessageBox.Show (localMl["confirming_failed"], "Nyx Password Storage", MessageBoxButtons.OK , MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);					
						return false;
					}
					this.entPassword = textBoxPass.Text;
					break;
			}
			return true;
		}

		#endregion
		
		#region ToolBar: Handling menu

		/// <summary>
		/// Buttons are identified by their position in the toolbar: 0 is Ok and 1 is Cancel, as
		/// added in InitializeComponent.
		/// </summary>
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			switch (toolBar.Buttons.IndexOf(e.Button)) {
				case 0: // "Ok"
					this.DialogResult = DialogResult.OK;
					Close();
					break;
				case 1: // "Cancel"
					this.DialogResult = DialogResult.Cancel;
					Close();
					break;
			}
		}
		#endregion

		/// <summary>
		/// Cancel always closes without validation, which is how the file buttons pass their
		/// markers through.
		/// </summary>
		private void OnClose(object sender, System.ComponentModel.CancelEventArgs e)
		{	
			if (this.DialogResult==DialogResult.Cancel) {
				inputPanel.Enabled = inputPanelState;
				return;
			}
			// On a failed check the close is cancelled and the input panel is left as it is, so
			// the user can keep typing.
			if (checkPassword() == false) {
				e.Cancel = true;
				return;
			}
			inputPanel.Enabled = inputPanelState;
		}	
		/// <summary>
		/// A Cancel result paired with this marker tells the caller to choose another path rather
		/// than abandon the dialog.
		/// </summary>
		private void buttonCF_Click(object sender, System.EventArgs e)
		{
			entPassword = "_NewPath_";
			this.DialogResult = DialogResult.Cancel;
		}
		/// <summary>
		/// Drawn in the background pass, so the controls paint over it. The source region
		/// 0,0,135,100 equals rect's size, so the image is not scaled.
		/// </summary>
		protected override void OnPaintBackground (PaintEventArgs e) {
			base.OnPaintBackground (e);
			if ((Prop.digitPad)  && (enterPassMode == 0) && (! landscapeMode)) {
				Graphics g = e.Graphics;
				if (! landscapeMode)
					g.DrawImage (this.img, this.rect, 0, 0, 135, 100, GraphicsUnit.Pixel, this.ia);
				else
					g.DrawImage (this.img, this.rect1, 0, 0, 135, 100, GraphicsUnit.Pixel, this.ia);
			}
		}
		
		/// <summary>
		/// Enter in mode 0 submits straight away. In mode 1, Enter in the first box moves focus to
		/// the confirmation box, and Enter there submits. Both submits pass through OnClose
		/// validation.
		/// </summary>
		void OnEnter (Object send, KeyPressEventArgs e) {
			if ((e.KeyChar=='\r') && (enterPassMode == 0) && (this.textBoxPass.Focused)) {
				this.DialogResult = DialogResult.OK;
				Close();
			}
			if ((e.KeyChar=='\r') && (enterPassMode == 1) && (this.textBoxPass.Focused)) {
				this.textBoxPass2.Focus ();
				return;
			}
			if ((e.KeyChar=='\r') && (enterPassMode == 1) && (this.textBoxPass2.Focused)) {
				this.DialogResult = DialogResult.OK;
			}
		}
		/// <summary>
		/// Tap handling for the drawn pad. Keys are 30-pixel squares with 5-pixel gaps: columns
		/// 53–83, 88–118, 123–153 and 158–188, rows 150–180, 185–215 and 220–250. The comparisons
		/// are strict, so taps on a gap or an edge do nothing. For example, (100,200) falls in
		/// column two, row two and appends "5".
		/// </summary>
		void OnMouseDown (Object sender, MouseEventArgs e) {
			if ((! landscapeMode) && (e.X > 53) && (e.X < 188) && (e.Y > 150) && (e.Y < 250) && (Prop.digitPad) && (enterPassMode == 0)) {
				if ((e.X > 53) && (e.X < 83) && (e.Y > 150) && (e.Y < 180))
					textBoxPass.Text += "1";
				if ((e.X > 88) && (e.X < 118) && (e.Y > 150) && (e.Y < 180))
					textBoxPass.Text += "2";
				if ((e.X > 123) && (e.X < 153) && (e.Y > 150) && (e.Y < 180))
					textBoxPass.Text += "3";
				// The top-right cell deletes the last character and is ignored when the box is
				// empty.
				if ((e.X > 158) && (e.X < 188) && (e.Y > 150) && (e.Y < 180) && (textBoxPass.Text.Length > 0))
					textBoxPass.Text = textBoxPass.Text.Remove (textBoxPass.Text.Length -1, 1);

				if ((e.X > 53) && (e.X < 83) && (e.Y > 185) && (e.Y < 215))
					textBoxPass.Text += "4";
				if ((e.X > 88) && (e.X < 118) && (e.Y > 185) && (e.Y < 215))
					textBoxPass.Text += "5";
				if ((e.X > 123) && (e.X < 153) && (e.Y > 185) && (e.Y < 215))
					textBoxPass.Text += "6";
				// The middle-right cell submits by setting OK, which triggers the same OnClose
				// check.
				if ((e.X > 158) && (e.X < 188) && (e.Y > 185) && (e.Y < 215))
					DialogResult = DialogResult.OK;

				if ((e.X > 53) && (e.X < 83) && (e.Y > 220) && (e.Y < 250))
					textBoxPass.Text += "7";
				if ((e.X > 88) && (e.X < 118) && (e.Y > 220) && (e.Y < 250))
					textBoxPass.Text += "8";
				if ((e.X > 123) && (e.X < 153) && (e.Y > 220) && (e.Y < 250))
					textBoxPass.Text += "9";
				if ((e.X > 158) && (e.X < 188) && (e.Y > 220) && (e.Y < 250))
					textBoxPass.Text += "0";

				// Programmatic text changes do not move the caret here, so it is put back at the
				// end after each tap.
				this.textBoxPass.SelectionStart = this.textBoxPass.Text.Length;
				this.textBoxPass.SelectionLength = 0;
			}
		}
		/// <summary>
		/// Input panel state captured in OnLoad and restored on every close that OnClose lets
		/// through.
		/// </summary>
		private bool inputPanelState;
		private Bitmap img;
		private System.Drawing.Imaging.ImageAttributes ia;
		private prop Prop;
		private System.Windows.Forms.Button buttonNF;
		private System.Drawing.Rectangle rect;
		private Rectangle rect1;

		/// <summary>
		/// Like buttonCF_Click, but the marker tells the caller to create a new data file.
		/// </summary>
		private void buttonNF_Click (Object sender, EventArgs e) {
			entPassword = "_NewFile_";
			DialogResult = DialogResult.Cancel;
		}
	}	
}
