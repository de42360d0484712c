/*
 * Offers a choice of recovery actions after a data file problem and reports the choice through
 * DialogResult. The constructor enables the autobackup button only when autoBackup is true. It
 * picks the message by errorFlag and hides the leave button when there is no error. All button
 * captions come from the multilang table, replacing the English defaults set in
 * InitializeComponent. Each button sets a different DialogResult, which also closes the form when
 * it is shown modally.
 */
namespace QUABEVIK
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	

	public class BackupQ : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.Button buttonAutoBackup;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		
		CybeNex.multilang multiLang;
		
         public BackupQ(ref   CybeNex.multilang ml,bool autoBackup, bool errorFlag)
		{
			multiLang = ml;
			InitializeComponent();
			if (autoBackup)
			{
				this.buttonAutoBackup.Enabled=true;
			}
			else this.buttonAutoBackup.Enabled = false;
			// Without an error there is nothing to leave, so only the two restore choices remain
			// visible.
			if (errorFlag)
			{
				infoLabel.Text = multiLang["ms_info_backup"];
			} 
			else
			{			
				infoLabel.Text=multiLang["ms_info_backup1"];
				button2.Visible=false;
			}
           buttonAutoBackup.Text = multiLang["b_restore_autobackup"];
			button1.Text = multiLang["b_restore_manual"];
			button2.Text = multiLang["b_exit"];
		   // Runs after InitializeComponent, which creates inputPanel.
		   inputPanel.Enabled=false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BackupQ));
			this.infoLabel = new System.Windows.Forms.Label();
			this.buttonAutoBackup = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();

			this.infoLabel.Location = new System.Drawing.Point(8, 24);
			this.infoLabel.Size = new System.Drawing.Size(224, 56);
			this.infoLabel.Text = "Error has occured during loading data file. Choose your action";
			this.infoLabel.TextAlign = ContentAlignment.TopCenter;
			this.buttonAutoBackup.Location = new System.Drawing.Point(13, 88);
			this.buttonAutoBackup.Size = new System.Drawing.Size(216, 24);
			this.buttonAutoBackup.Text = "Restore from autobackup";			
			this.buttonAutoBackup.Click += new System.EventHandler(this.buttonAutoBackup_Click);
			this.button1.Location = new System.Drawing.Point(13, 123);
			this.button1.Size = new System.Drawing.Size(216, 24);
			this.button1.Text = "Restore from manual backup";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			this.button2.Location = new System.Drawing.Point(14, 160);
			this.button2.Size = new System.Drawing.Size(216, 24);
			this.button2.Text = "Leave program";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			this.BackColor = Color.Red;
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.buttonAutoBackup);
			this.Controls.Add(this.infoLabel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Text = "QUABEVIK";
		}
		#endregion


	

		private void buttonAutoBackup_Click(object sender, System.EventArgs e)
		{
			// Retry means restore from autobackup, Ignore means manual backup and Cancel means
			// leave; the caller relies on this mapping.
			this.DialogResult = DialogResult.Retry; 
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			//manual backup
		 	this.DialogResult = DialogResult.Ignore;
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

	}
}
