/*
 * A fixed, topmost dialog shown after installation. It holds a message, a picture and an OK button
 * that closes it with DialogResult.OK. The picture box's Paint handler redraws the picture itself,
 * centred and scaled to fit.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace InstallTemplates
{
	/// <summary>
	/// Summary description for ToolBoxInfo.
	/// </summary>
	public class ToolBoxInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ToolBoxInfo()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ToolBoxInfo));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(37, 98);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(399, 396);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(17, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(462, 88);
			this.label1.TabIndex = 1;
			this.label1.Text = "C# and VB.Net item Projects/Templates have been added to all installed versions o" +
				"f Visual Studio.Net. Simply select the desired project/extension from the \'New P" +
				"roject\' / \'Add New Item\' dialog box to generate skeletal code.";
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(139, 505);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(204, 35);
			this.button1.TabIndex = 2;
			this.button1.Text = "OK";
			// 
			// ToolBoxInfo
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(491, 549);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button1,
																		  this.label1,
																		  this.pictureBox1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ToolBoxInfo";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = " Item Temlates added";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.ToolBoxInfo_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void ToolBoxInfo_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Covers the box with the control colour, then draws the bitmap. A bitmap smaller than the
		/// box on both sides is drawn at natural size and centred. Otherwise it is scaled to fit,
		/// keeping its aspect ratio. Any failure, such as an image that is not a Bitmap, is
		/// swallowed.
		/// </summary>
		private void pictureBox1_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				System.Drawing.Bitmap bm = (System.Drawing.Bitmap)this.pictureBox1.Image;
				e.Graphics.FillRectangle(SystemBrushes.Control, this.ClientRectangle);
				if (bm.Width < this.pictureBox1.Width && bm.Height < this.pictureBox1.Height)
				{
					//put image in center
					e.Graphics.DrawImage(bm, (this.pictureBox1.Width - bm.Width)/2, (this.pictureBox1.Height - bm.Height)/2);
				}
				else
				{
					// Cross-multiplying compares aspect ratios without division. For example, an
					// 800x400 image in a 399x396 box gives 316800 > 159600, so width fits: height
					// 400*399/800 = 199, drawn at top (396-199)/2 = 98.
					if (bm.Width * this.pictureBox1.Height> bm.Height * this.pictureBox1.Width)
					{
						int width = this.pictureBox1.Width;
						int height = bm.Height * width / bm.Width;
						int heightPos = (this.pictureBox1.Height - height)/2;
						int widthPos = 0;
						e.Graphics.DrawImage(bm, widthPos, heightPos, width, height);
					}
					else
					{
						int height = this.pictureBox1.Height;
						int width = bm.Width * height / bm.Height;
						int widthPos = (this.pictureBox1.Width - width)/2;
						int heightPos = 0;
						e.Graphics.DrawImage(bm, widthPos, heightPos, width, height);
					}
				}
			}
			catch
			{
			}
		}
	}
}
