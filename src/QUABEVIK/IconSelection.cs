/*
 * Lets the user pick one of 37 icons from a list and reports the chosen list position after the
 * form closes. The designer code adds items whose ImageIndex and two-digit text both equal their
 * position, 0 to 36. OnLoad fills an ImageList with 37 icons from IconsManager in that same order,
 * so item n shows the nth icon added. OnClose turns the selection into IconIndex, and Dispose
 * releases the ImageList that OnLoad made.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUABEVIK
{
	/// <summary>
	/// Summary description for IconSelection.
	/// </summary>
	public class IconSelection : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ImageList imL;
		/// <summary>
		/// This holds 0, the int default, until OnClose runs, and 0 is a real position (Web), so
		/// IconIndex is meaningful only after the form has closed.
		/// </summary>
		private int iconIndex;
		public int IconIndex
		{
			get { return iconIndex; }
		}
		
		public IconSelection()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Stretches the list over the whole client area, 240×290, replacing the designer's
			// 240×272.
			listView.Size = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Releases the image list that OnLoad makes.
			if(disposing && imL != null)
			{
				imL.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem10 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem11 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem12 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem13 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem14 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem15 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem16 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem17 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem18 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem19 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem20 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem21 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem22 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem23 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem24 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem25 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem26 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem27 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem28 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem29 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem30 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem31 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem32 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem33 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem34 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem35 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem36 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem37 = new System.Windows.Forms.ListViewItem();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(IconSelection));
            this.listView = new System.Windows.Forms.ListView();
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;

            listViewItem1.ImageIndex = 0;
            listViewItem1.Text = "00";
            listViewItem2.ImageIndex = 1;
            listViewItem2.Text = "01";
            listViewItem3.ImageIndex = 2;
            listViewItem3.Text = "02";
            listViewItem4.ImageIndex = 3;
            listViewItem4.Text = "03";
            listViewItem5.ImageIndex = 4;
            listViewItem5.Text = "04";
            listViewItem6.ImageIndex = 5;
            listViewItem6.Text = "05";
            listViewItem7.ImageIndex = 6;
            listViewItem7.Text = "06";
            listViewItem8.ImageIndex = 7;
            listViewItem8.Text = "07";
            listViewItem9.ImageIndex = 8;
            listViewItem9.Text = "08";
            listViewItem10.ImageIndex = 9;
            listViewItem10.Text = "09";
            listViewItem11.ImageIndex = 10;
            listViewItem11.Text = "10";
            listViewItem12.ImageIndex = 11;
            listViewItem12.Text = "11";
            listViewItem13.ImageIndex = 12;
            listViewItem13.Text = "12";
            listViewItem14.ImageIndex = 13;
            listViewItem14.Text = "13";
            listViewItem15.ImageIndex = 14;
            listViewItem15.Text = "14";
            listViewItem16.ImageIndex = 15;
            listViewItem16.Text = "15";
            listViewItem17.ImageIndex = 16;
            listViewItem17.Text = "16";
            listViewItem18.ImageIndex = 17;
            listViewItem18.Text = "17";
            listViewItem19.ImageIndex = 18;
            listViewItem19.Text = "18";
            listViewItem20.ImageIndex = 19;
            listViewItem20.Text = "19";
            listViewItem21.ImageIndex = 20;
            listViewItem21.Text = "20";
            listViewItem22.ImageIndex = 21;
            listViewItem22.Text = "21";
            listViewItem23.ImageIndex = 22;
            listViewItem23.Text = "22";
            listViewItem24.ImageIndex = 23;
            listViewItem24.Text = "23";
            listViewItem25.ImageIndex = 24;
            listViewItem25.Text = "24";
            listViewItem26.ImageIndex = 25;
            listViewItem26.Text = "25";
            listViewItem27.ImageIndex = 26;
            listViewItem27.Text = "26";
            listViewItem28.ImageIndex = 27;
            listViewItem28.Text = "27";
            listViewItem29.ImageIndex = 28;
            listViewItem29.Text = "28";
            listViewItem30.ImageIndex = 29;
            listViewItem30.Text = "29";
            listViewItem31.ImageIndex = 30;
            listViewItem31.Text = "30";
            listViewItem32.ImageIndex = 31;
            listViewItem32.Text = "31";
            listViewItem33.ImageIndex = 32;
            listViewItem33.Text = "32";
            listViewItem34.ImageIndex = 33;
            listViewItem34.Text = "33";
            listViewItem35.ImageIndex = 34;
            listViewItem35.Text = "34";
            listViewItem36.ImageIndex = 35;
            listViewItem36.Text = "35";
            listViewItem37.ImageIndex = 36;
            listViewItem37.Text = "36";

            this.listView.Items.Add(listViewItem1);
            this.listView.Items.Add(listViewItem2);
            this.listView.Items.Add(listViewItem3);
            this.listView.Items.Add(listViewItem4);
            this.listView.Items.Add(listViewItem5);
            this.listView.Items.Add(listViewItem6);
            this.listView.Items.Add(listViewItem7);
            this.listView.Items.Add(listViewItem8);
            this.listView.Items.Add(listViewItem9);
            this.listView.Items.Add(listViewItem10);
            this.listView.Items.Add(listViewItem11);
            this.listView.Items.Add(listViewItem12);
            this.listView.Items.Add(listViewItem13);
            this.listView.Items.Add(listViewItem14);
            this.listView.Items.Add(listViewItem15);
            this.listView.Items.Add(listViewItem16);
            this.listView.Items.Add(listViewItem17);
            this.listView.Items.Add(listViewItem18);
            this.listView.Items.Add(listViewItem19);
            this.listView.Items.Add(listViewItem20);
            this.listView.Items.Add(listViewItem21);
            this.listView.Items.Add(listViewItem22);
            this.listView.Items.Add(listViewItem23);
            this.listView.Items.Add(listViewItem24);
            this.listView.Items.Add(listViewItem25);
            this.listView.Items.Add(listViewItem26);
            this.listView.Items.Add(listViewItem27);
            this.listView.Items.Add(listViewItem28);
            this.listView.Items.Add(listViewItem29);
            this.listView.Items.Add(listViewItem30);
            this.listView.Items.Add(listViewItem31);
            this.listView.Items.Add(listViewItem32);
            this.listView.Items.Add(listViewItem33);
            this.listView.Items.Add(listViewItem34);
            this.listView.Items.Add(listViewItem35);
            this.listView.Items.Add(listViewItem36);
            this.listView.Items.Add(listViewItem37);
            this.listView.Size = new System.Drawing.Size(240, 272);
            this.listView.View = System.Windows.Forms.View.List;

            this.ClientSize = new System.Drawing.Size(240, 290);
            this.Controls.Add(this.listView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Text = "IconSelection";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClose);
            this.Load += new System.EventHandler(this.OnLoad);

        }
		#endregion
		
		/// <summary>
		/// The list position is not an IconsManager constant. The list holds ids 7–16, then 22–33,
		/// then 35–49, skipping 17–21 and 34. So position 10 is Briefcase (22) and position 22 is
		/// Help2 (35).
		/// </summary>
		private void OnLoad(object sender, System.EventArgs e)
		{
			imL = new ImageList();
			
			Icon icon;

			icon = IconsManager.getIcon(IconsManager.Web);
			imL.Images.Add(icon);
			
			icon = IconsManager.getIcon(IconsManager.Email);
			imL.Images.Add(icon);
			
			icon = IconsManager.getIcon(IconsManager.CreditCard);
			imL.Images.Add(icon);
			
			icon = IconsManager.getIcon(IconsManager.Chat);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Info);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Login);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.SerialNumber);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Username);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.GoldBag);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Computer);
			imL.Images.Add(icon);
			
			icon = IconsManager.getIcon(IconsManager.Briefcase);
			imL.Images.Add(icon);
			
			icon = IconsManager.getIcon(IconsManager.Book);
			imL.Images.Add(icon);
			
			icon = IconsManager.getIcon(IconsManager.CD);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Chip);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Colors);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Database);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Doc);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Doc1);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Drive);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Event);
			imL.Images.Add(icon);
			
			icon = IconsManager.getIcon(IconsManager.Exclamation);
			imL.Images.Add(icon);
			
			icon = IconsManager.getIcon(IconsManager.Globophone);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Help2);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Info1);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Link);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Memo);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Mouse);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Palm);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Phone);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Picture);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Properties);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Run);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Save);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Star);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.User2);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Web2);
			imL.Images.Add(icon);

			icon = IconsManager.getIcon(IconsManager.Window);
			imL.Images.Add(icon);
	
			// This is attached after all 37 images are added, and the items' ImageIndex values
			// 0–36 resolve against this list.
			listView.SmallImageList = imL;
		}

		private void OnClose(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// DialogResult.None covers a close with no result set. OK and None both keep the
			// selection, and any other result discards it.
			if (DialogResult.OK == this.DialogResult || this.DialogResult == DialogResult.None)
			{
				// Exactly one selected item is required. With none or several selected, the result
				// is -1, the same as after a cancel.
				if (listView.SelectedIndices.Count == 1)
				{
					iconIndex = listView.SelectedIndices[0];
				}
				else
				{
					iconIndex = -1;
				}
			}
			else
			{
				iconIndex = -1;
			}
		}
	}
}
