/*
 * A dialog with a slider from 0 (Clear) to 255 (Opaque) and Ok and Cancel buttons whose
 * DialogResult values close it. The constructor seeds the slider with the caller's opacity, the
 * slider's change handler copies each new value into the numeric label, and iOpacity reads the
 * slider back afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace linefrac
{
	/// <summary>
	/// Summary description for OpacityDlg.
	/// </summary>
	public class OpacityDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TrackBar trackBar1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label Opaque;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lbValue;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OpacityDlg(int Opacity)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The slider's range is 0 to 255, so a value outside it makes TrackBar throw.
			this.trackBar1.Value = Opacity;
			// The label is set directly because the slider starts at 0, so an Opacity of 0 raises
			// no ValueChanged and would leave the label at "255".
			this.lbValue.Text = Opacity.ToString();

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
		/// <summary>
		/// Returns the slider position whichever button closed the dialog.
		/// </summary>
		public int iOpacity
		{
			get
			{
				return this.trackBar1.Value;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.trackBar1 = new System.Windows.Forms.TrackBar();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.Opaque = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lbValue = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
			this.SuspendLayout();
			// 
			// trackBar1
			// 
			this.trackBar1.LargeChange = 20;
			this.trackBar1.Location = new System.Drawing.Point(8, 8);
			this.trackBar1.Maximum = 255;
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new System.Drawing.Size(240, 45);
			this.trackBar1.TabIndex = 0;
			this.trackBar1.ValueChanged += new System.EventHandler(this.trackBar1_ValueChanged);
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button1.Location = new System.Drawing.Point(160, 80);
			this.button1.Name = "button1";
			this.button1.TabIndex = 2;
			this.button1.Text = "Cancel";
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button2.Location = new System.Drawing.Point(16, 80);
			this.button2.Name = "button2";
			this.button2.TabIndex = 1;
			this.button2.Text = "Ok";
			// 
			// Opaque
			// 
			this.Opaque.Location = new System.Drawing.Point(176, 56);
			this.Opaque.Name = "Opaque";
			this.Opaque.Size = new System.Drawing.Size(56, 16);
			this.Opaque.TabIndex = 3;
			this.Opaque.Text = "Opaque";
			this.Opaque.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Clear";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// lbValue
			// 
			this.lbValue.Location = new System.Drawing.Point(104, 84);
			this.lbValue.Name = "lbValue";
			this.lbValue.Size = new System.Drawing.Size(40, 16);
			this.lbValue.TabIndex = 5;
			this.lbValue.Text = "255";
			this.lbValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// OpacityDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(248, 110);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lbValue,
																		  this.label1,
																		  this.Opaque,
																		  this.button2,
																		  this.button1,
																		  this.trackBar1});
			this.Name = "OpacityDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "OpacityDlg";
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void trackBar1_ValueChanged(object sender, System.EventArgs e)
		{
			this.lbValue.Text = this.trackBar1.Value.ToString();	
		}
	}
}
