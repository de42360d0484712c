/*
 * Builds random passwords in a dialog where four check boxes choose character classes and a
 * spinner sets the length. The constructor fills captions from the multilang table and starting
 * values from prop. button1 shows the result of GetNewPassword for the current controls, and
 * button2 copies that text to the clipboard.
 */
using System;

namespace CybeNex
{
	public class PassGen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button button2;
		
		private short passLength;
		private bool useUpperLetters;
		private bool useLowerLetters;
		private bool useDigits;
		private bool useSpecialSymbols;

		public PassGen(ref multilang ml,ref QUABEVIK.prop p)
		{
			InitializeComponent();
			checkBox1.Text = ml["upper_letters"];
			checkBox2.Text = ml["low_letters"];
			checkBox3.Text = ml["digits"];
			checkBox4.Text = ml["special"];
			label1.Text = ml["pass_len"];
			button1.Text = ml["gen_pass"];
			button2.Text = ml["copy2buffer"];
			// NumericUpDown throws if this value falls outside the 1..64 range set in
			// InitializeComponent.
			numericUpDown1.Value = p.passgen_length;
			checkBox1.Checked = p.passgen_ul;
			checkBox2.Checked = p.passgen_ll;
			checkBox3.Checked = p.passgen_d;
			checkBox4.Checked =	p.passgen_s;
		}

		/// <summary>
		/// Returns a uniform value in 0..maxValue-1 by redrawing any 32-bit value at or above
		/// limit, the largest multiple of range not above uint.MaxValue. For example, with 50,
		/// uint.MaxValue % 50 is 45, so limit is 4294967250. maxValue must be positive.
		/// </summary>
		private static int NextRandom(System.Security.Cryptography.RandomNumberGenerator rng, int maxValue)
		{
			byte[] buf = new byte[4];
			uint range = (uint)maxValue;
			uint limit = uint.MaxValue - uint.MaxValue % range;
			uint v;
			do
			{
				rng.GetBytes(buf);
				v = BitConverter.ToUInt32(buf, 0);
			} while (v >= limit);
			return (int)(v % range);
		}

		public static string GetNewPassword(int length,bool U,bool L,bool D,bool S)
		{
			string r="";
			int rr;
			System.Security.Cryptography.RandomNumberGenerator rnd = new System.Security.Cryptography.RNGCryptoServiceProvider();
			string lw="abcdefghijklmnopqrstuvwxyz";
			string uw="ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			string dg="0123456789";
			string ss="!@#$%^&*+-=_()<>[]{}";
			int maxi = 0;
			int minU=0;
			int maxU=0;
			int minL=0;
			int maxL=0;
			int minD=0;
			int maxD=0;
			int minS=0;
			int maxS=0;
			// Each selected class gets a slice [min,max) of 0..maxi, weighted 30 for each letter
			// case and 20 for digits and symbols, and unselected classes keep 0..0, which matches
			// nothing. With only U and D, uppercase gets 0..29, digits get 30..49, and maxi is 50.
			if(U)
			{
				minU = maxi;
				maxi += 30;
				maxU = maxi;
			}
			if(L)
			{
				minL = maxi;
				maxi += 30;
				maxL = maxi;
			}
			if(D)
			{
				minD = maxi;
				maxi += 20;
				maxD = maxi;
			}
			if(S)
			{
				minS = maxi;
				maxi += 20;
				maxS = maxi;
			}
			// With no class selected the result is empty whatever the length, and NextRandom is
			// never called with zero.
			if(maxi == 0) return "";
			for(int i=0;i<length;i++)
			{
				rr = NextRandom(rnd, maxi);
				if(rr>=minU && rr<maxU)
				{
					// A draw below 259 divided by 10 gives an index from 0 to 25, and digits and
					// symbols use 99 and 199 the same way to get 0..9 and 0..19.
					r += uw[NextRandom(rnd, 259)/10].ToString();
				}
				else if(rr>=minL && rr<maxL)
				{	
					r += lw[NextRandom(rnd, 259)/10].ToString();
				}
				else if(rr>=minD && rr<maxD)
				{	
					r += dg[NextRandom(rnd, 99)/10].ToString();
				}
				else if(rr>=minS && rr<maxS)
				{	
					r += ss[NextRandom(rnd, 199)/10].ToString();
				}
			}
			return r;
		}


		protected override void Dispose(bool disposing) 
		{
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager(typeof(PassGen));
			checkBox1 = new System.Windows.Forms.CheckBox();
			checkBox2 = new System.Windows.Forms.CheckBox();
			checkBox3 = new System.Windows.Forms.CheckBox();
			checkBox4 = new System.Windows.Forms.CheckBox();
			numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			label1 = new System.Windows.Forms.Label();
			button1 = new System.Windows.Forms.Button();
			textBox1 = new System.Windows.Forms.TextBox();
			button2 = new System.Windows.Forms.Button();
			// 
			// checkBox1
			// 
			checkBox1.Location = new System.Drawing.Point(16, 16);
			checkBox1.Size = new System.Drawing.Size(216, 20);
			checkBox1.Text = "use upper letters";
			// 
			// checkBox2
			// 
			checkBox2.Location = new System.Drawing.Point(16, 40);
			checkBox2.Size = new System.Drawing.Size(216, 20);
			checkBox2.Text = "use lower letters";
			// 
			// checkBox3
			// 
			checkBox3.Location = new System.Drawing.Point(16, 64);
			checkBox3.Size = new System.Drawing.Size(216, 20);
			checkBox3.Text = "use digits";
			// 
			// checkBox4
			// 
			checkBox4.Location = new System.Drawing.Point(16, 88);
			checkBox4.Size = new System.Drawing.Size(216, 20);
			checkBox4.Text = "use special symbols";
			// 
			// numericUpDown1
			// 
			numericUpDown1.Location = new System.Drawing.Point(128, 111);
			numericUpDown1.Maximum = new decimal(new int[] {
															   64,
															   0,
															   0,
															   0});
			numericUpDown1.Minimum = new decimal(new int[] {
															   1,
															   0,
															   0,
															   0});
			numericUpDown1.Size = new System.Drawing.Size(56, 22);
			numericUpDown1.Value = new decimal(new int[] {
															 8,
															 0,
															 0,
															 0});
			// 
			// label1
			// 
			label1.Location = new System.Drawing.Point(16, 112);
			label1.Size = new System.Drawing.Size(112, 20);
			label1.Text = "Length";
			// 
			// button1
			// 
			button1.Location = new System.Drawing.Point(32, 144);
			button1.Size = new System.Drawing.Size(176, 24);
			button1.Text = "Generate password";
			button1.Click += new System.EventHandler(button1_Click);
			// 
			// textBox1
			// 
			textBox1.Location = new System.Drawing.Point(8, 176);
			textBox1.Size = new System.Drawing.Size(224, 22);
			textBox1.Text = "";
			// 
			// button2
			// 
			button2.Location = new System.Drawing.Point(32, 208);
			button2.Size = new System.Drawing.Size(176, 24);
			button2.Text = "Copy to buffer";
			button2.Click += new System.EventHandler(button2_Click);
			// 
			// PassGen
			// 
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.Controls.Add(button2);
			this.Controls.Add(textBox1);
			this.Controls.Add(button1);
			this.Controls.Add(label1);
			this.Controls.Add(numericUpDown1);
			this.Controls.Add(checkBox4);
			this.Controls.Add(checkBox3);
			this.Controls.Add(checkBox2);
			this.Controls.Add(checkBox1);
			this.Icon = ((System.Drawing.Icon)(rm.GetObject("$this.Icon")));
			this.Text = "PassGen";

		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			textBox1.Text = GetNewPassword((int)numericUpDown1.Value,checkBox1.Checked,checkBox2.Checked,checkBox3.Checked,checkBox4.Checked);
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			ClipBoard.SetClipboardText(textBox1.Text);
		}

	}
}
