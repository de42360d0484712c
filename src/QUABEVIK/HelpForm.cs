/*
 * Shows a help panel where four 16×16 icons sit beside four command labels, with an info text
 * below them. The constructor builds the controls with English default text and keeps the string
 * table it is given. When the form loads, OnLoad replaces each label's text with the string looked
 * up by key in that table. It then paints each icon from IconsManager onto a bitmap filled with
 * the form's background color. Only the constructor sets the table, so it must be usable before
 * the form is first shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CybeNex;

namespace QUABEVIK
{
	/// <summary>
	/// Summary description for HelpForm.
	/// </summary>
	public class HelpForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.Label labelCNI;
		private System.Windows.Forms.Label labelCNF;
		private System.Windows.Forms.Label labelVI;
		private System.Windows.Forms.Label labelFN;

		private multilang multiLang;

		public HelpForm(ref multilang mLang)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// This copies the caller's reference as it stands now, so reassigning the caller's
			// variable later does not change which table this form reads.
			multiLang = mLang;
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HelpForm));
            this.labelInfo = new System.Windows.Forms.Label();
            this.labelCNI = new System.Windows.Forms.Label();
            this.labelCNF = new System.Windows.Forms.Label();
            this.labelVI = new System.Windows.Forms.Label();
            this.labelFN = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();

            // labelInfo
            this.labelInfo.Location = new System.Drawing.Point(8, 128);
            this.labelInfo.Size = new System.Drawing.Size(224, 128);
            this.labelInfo.Text = "Further product description, help, support, bug-fixes  and also information about future releases and new downloads you can get on the web-site www.obrolix.example. Thank you for using Obrolix Software products ";
            this.labelInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelCNI
            // 
            this.labelCNI.Location = new System.Drawing.Point(40, 16);
            this.labelCNI.Size = new System.Drawing.Size(200, 20);
            this.labelCNI.Text = "Create new item";
            // 
            // labelCNF
            // 
            this.labelCNF.Location = new System.Drawing.Point(40, 40);
            this.labelCNF.Size = new System.Drawing.Size(200, 20);
            this.labelCNF.Text = "Create new folder";
            // 
            // labelVI
            // 
            this.labelVI.Location = new System.Drawing.Point(40, 64);
            this.labelVI.Size = new System.Drawing.Size(200, 20);
            this.labelVI.Text = "View item/open folder";
            // 
            // labelFN
            // 
            this.labelFN.Location = new System.Drawing.Point(40, 88);
            this.labelFN.Size = new System.Drawing.Size(200, 40);
            this.labelFN.Text = "Find next item by keyword";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(16, 16);
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(16, 40);
            this.pictureBox2.Size = new System.Drawing.Size(16, 16);
            // 
            // pictureBox3
            // 
            this.pictureBox3.Location = new System.Drawing.Point(16, 64);
            this.pictureBox3.Size = new System.Drawing.Size(16, 16);
            // 
            // pictureBox4
            // 
            this.pictureBox4.Location = new System.Drawing.Point(16, 88);
            this.pictureBox4.Size = new System.Drawing.Size(16, 16);


			this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.Controls.Add(pictureBox4);
            this.Controls.Add(pictureBox3);
            this.Controls.Add(pictureBox2);
            this.Controls.Add(pictureBox1);
            this.Controls.Add(labelFN);
            this.Controls.Add(labelVI);
            this.Controls.Add(labelCNF);
            this.Controls.Add(labelCNI);
            this.Controls.Add(labelInfo);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Text = "HelpForm";
            this.Load += new System.EventHandler(this.OnLoad);
        }
        #endregion
		
		/// <summary>
		/// This runs on the Load event, so the localized text replaces the designer defaults before
		/// the form first appears.
		/// </summary>
		private void OnLoad(object sender, System.EventArgs e)
		{
			// set localized strings
			labelInfo.Text = multiLang["help_info"];
			labelCNI.Text = multiLang["help_create_new"];
			labelCNF.Text = multiLang["help_create_newf"];
			labelVI.Text = multiLang["help_view"];
			labelFN.Text = multiLang["help_find"];

			// set images
			Icon icon;
			// Each bitmap matches its picture box's 16×16 size. pictureBox1 to 4 sit at y = 16,
			// 40, 64 and 88, the same rows as labels CNI, CNF, VI and FN, so the order of the
			// icons must follow the order of the labels.
			Bitmap imgBtm1 = new Bitmap(16, 16);
			Bitmap imgBtm2 = new Bitmap(16, 16);
			Bitmap imgBtm3 = new Bitmap(16, 16);
			Bitmap imgBtm4 = new Bitmap(16, 16);

			icon = IconsManager.getIcon(IconsManager.NewItem);
			// A null icon leaves this picture box empty, and the remaining icons are still drawn.
			if (icon != null)
			{
                // LightSteelBlue is the form's BackColor, so the transparent parts of the icon
                // show the same color as the form around the picture box.
                Brush fillBrush = new SolidBrush(Color.LightSteelBlue);
                Region srcRegion = new Region(new Rectangle(0, 0, 16, 16));

				Graphics graph;
				graph = Graphics.FromImage(imgBtm1);
                graph.FillRegion(fillBrush, srcRegion);
				graph.DrawIcon(icon, 0, 0);
				// The Graphics, brush and region are released here, but the bitmap is kept because
				// the picture box goes on showing it.
				graph.Dispose();
				fillBrush.Dispose();
				srcRegion.Dispose();
				pictureBox1.Image = imgBtm1;
			}
			
			icon = IconsManager.getIcon(IconsManager.NewFolder);
			if (icon != null)
			{
                Brush fillBrush = new SolidBrush(Color.LightSteelBlue);
                Region srcRegion = new Region(new Rectangle(0, 0, 16, 16));

                Graphics graph;
				graph = Graphics.FromImage(imgBtm2);
                graph.FillRegion(fillBrush, srcRegion);
                graph.DrawIcon(icon, 0, 0);
				graph.Dispose();
				fillBrush.Dispose();
				srcRegion.Dispose();
				pictureBox2.Image = imgBtm2;
			}
			
			icon = IconsManager.getIcon(IconsManager.EditItem);
			if (icon != null)
			{
                Brush fillBrush = new SolidBrush(Color.LightSteelBlue);
                Region srcRegion = new Region(new Rectangle(0, 0, 16, 16));

                Graphics graph;
				graph = Graphics.FromImage(imgBtm3);
                graph.FillRegion(fillBrush, srcRegion);
                graph.DrawIcon(icon, 0, 0);
				graph.Dispose();
				fillBrush.Dispose();
				srcRegion.Dispose();
				pictureBox3.Image = imgBtm3;
			}
			
			icon = IconsManager.getIcon(IconsManager.Find);
			if (icon != null)
			{
                Brush fillBrush = new SolidBrush(Color.LightSteelBlue);
                Region srcRegion = new Region(new Rectangle(0, 0, 16, 16));

                Graphics graph;
				graph = Graphics.FromImage(imgBtm4);
                graph.FillRegion(fillBrush, srcRegion);
                graph.DrawIcon(icon, 0, 0);
				graph.Dispose();
				fillBrush.Dispose();
				srcRegion.Dispose();
				pictureBox4.Image = imgBtm4;
			}
		}
	}
}
