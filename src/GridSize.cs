/*
 * Modal dialog that lets the user pick a grid spacing with a scroll bar bounded 1 to 21 and shows
 * the current value in a label. The Ok and Cancel buttons carry DialogResult values, so ShowDialog
 * returns the choice, and the caller then reads iGridSize.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace linefrac
{
	/// <summary>
	/// Allow the user to specify a relevant grid size
	/// </summary>
	public class GridSize : System.Windows.Forms.Form
	{
		private System.Windows.Forms.HScrollBar hScrollBar1;
		private System.Windows.Forms.Label lbGridSize;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GridSize(int gridSize)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Clamp the incoming value into the scroll bar's range, because assigning an
			// out-of-range Value throws; for example 30 becomes 21 and 0 becomes 1.
			if (gridSize > hScrollBar1.Maximum)
			gridSize = hScrollBar1.Maximum;

			if (gridSize < hScrollBar1.Minimum)
			gridSize = hScrollBar1.Minimum;

			hScrollBar1.Value = gridSize;
			lbGridSize.Text = gridSize.ToString();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GridSize));
			this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
			this.lbGridSize = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// hScrollBar1
			// 
			this.hScrollBar1.LargeChange = 2;
			this.hScrollBar1.Location = new System.Drawing.Point(8, 64);
			this.hScrollBar1.Maximum = 21;
			this.hScrollBar1.Minimum = 1;
			this.hScrollBar1.Name = "hScrollBar1";
			this.hScrollBar1.Size = new System.Drawing.Size(160, 24);
			this.hScrollBar1.TabIndex = 0;
			this.hScrollBar1.Value = 1;
			this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
			// 
			// lbGridSize
			// 
			this.lbGridSize.Location = new System.Drawing.Point(176, 64);
			this.lbGridSize.Name = "lbGridSize";
			this.lbGridSize.Size = new System.Drawing.Size(24, 24);
			this.lbGridSize.TabIndex = 1;
			this.lbGridSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 48);
			this.label1.TabIndex = 2;
			this.label1.Text = "Setting the grid size will align the points of your fractal to an invisible grid." +
				"  This makes it easier to line up the points the way you want.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(8, 96);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(56, 24);
			this.button1.TabIndex = 3;
			this.button1.Text = "Ok";
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(136, 96);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(64, 24);
			this.button2.TabIndex = 4;
			this.button2.Text = "Cancel";
			// 
			// GridSize
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(208, 126);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbGridSize);
			this.Controls.Add(this.hScrollBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GridSize";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Point grid size";
			this.ResumeLayout(false);
		}
#endregion

		/// <summary>
		/// Reads the scroll bar directly. With LargeChange 2, user scrolling stops at Maximum minus
		/// LargeChange plus 1, which is 20, so 21 arises only from the constructor.
		/// </summary>
		public int iGridSize
		{ 
			get
			{
				return hScrollBar1.Value;
			}
		}

		private void hScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// Only the label needs updating here, because the scroll bar moves its own Value.
			lbGridSize.Text = e.NewValue.ToString();
		}
	}
}
