/*
 * Shows a balloon-shaped hint saying that a file is password protected. The balloon is a rounded
 * box with a pointer tab either above or below it, and IsTop picks which. CreatePath builds the
 * outline. CreateRegion clips the control to that outline whenever the size or IsTop changes, and
 * OnPaint draws the outline twice as a border. The control starts hidden. Each time it is shown, a
 * timer starts, and the timer tick, the close button or losing focus hides it again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WUL.Base;
using WUL.Forms;

namespace CommonUnit
{
	public class RegionControl : UserControl
	{
		private IContainer components;
		private WSCheckBox cbIsShow;
		private Label lblInfo;
		private WSButton btnClose;
		private Timer TimClose;

		#region BackGroudColor
		/// <summary>
		/// Only RegionControl_Load copies this into BackColor, so a value set after Load is stored
		/// but never shown.
		/// </summary>
		private Color FBackGroudColor;
		public Color BackGroudColor
		{
			get { return FBackGroudColor; }
			set { FBackGroudColor = value; }
		}
		#endregion
		#region borderColor
		private Color FborderColor = Color.FromArgb(160, 164, 168);
		public Color borderColor
		{
			get { return FborderColor; }
			set { FborderColor = value; }
		}
		#endregion
		#region IsTop
		private bool FIsTop = true;
		public bool IsTop
		{
			get { return FIsTop; }
			set
			{
				// The region is rebuilt only on a real change, which moves the pointer tab between
				// the top and the bottom.
				if (FIsTop != value)
				{
					FIsTop = value;
					CreateRegion();
				}
			}
		}
		#endregion

		public RegionControl()
		{
			InitializeComponent();
            
			// The caller must show the control. Showing it fires VisibleChanged, which starts the
			// hide timer.
			this.Visible = false;
            // The checkbox holds the inverse of HintPassword: checked means the hint should not be
            // shown again.
            cbIsShow.Checked = !iniConfig.ProductConfig.HintPassword;
            
			CreateRegion();
		}

		#region Paint
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			CreateRegion();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

			// Create a slightly smaller rectangle we'll use to 
			// create a path of the same size as the Form
			
			// The Form is slightly larger so the end result looks
			// as if the Form has some great border effects
			Rectangle smallerRec = this.ClientRectangle;
			// The one-pixel smaller path is drawn just inside the outer one, which thickens the
			// border.
			smallerRec.Width -= 1;
			smallerRec.Height -= 1;
		

			using (Pen pen = new Pen(FborderColor))
			{
				using (GraphicsPath path = CreatePath(this.ClientRectangle))
				{
					e.Graphics.DrawPath(pen, path);
				}
				using (GraphicsPath path2 = CreatePath(smallerRec))
				{
					e.Graphics.DrawPath(pen, path2);
				}
			}
            
		}
		#endregion

		#region GraphicsPath
		/// <summary>
		/// Create the region the Form should be 
		/// </summary>
		private void CreateRegion()
		{
			using (GraphicsPath path = CreatePath(this.ClientRectangle))
			{
				this.Region = new Region(path);
			}
		}

		/// <summary>
		/// Create the actual Graphics Path that is the shape of the Form
		/// </summary>
		/// <param name="rect"></param>
		/// <returns></returns>
		private GraphicsPath CreatePath(Rectangle rect)
		{
			GraphicsPath path = new GraphicsPath();
			// With the tab on top, the body starts 30 px down and the tab sits at one tenth of the
			// width. For width 262 that is 26, so the tab runs up from (20,30) to a tip at (20,-2)
			// and back down to (40,30).
			if (FIsTop)
			{
				//左上
				path.AddArc(rect.X, rect.Y + 30, 10, 10, 180, 90);
				//箭头向上三角形
				//↑
                path.AddLine(rect.X+rect.Width/10-6,rect.Y+30, rect.X + rect.Width / 10 - 6, rect.Y-2);
				//↖
				path.AddLine(rect.X+rect.Width / 10-6,rect.Y-2,rect.X+rect.Width/10+14,rect.Y+30); //三角形下边
				//右上
				path.AddArc(rect.Right - 11, rect.Y + 30, 10, 10, 270, 90);
				//右下
				path.AddArc(rect.Right - 11, rect.Bottom - 29, 10, 10, 0, 90);
				//左下
				path.AddArc(rect.X, rect.Bottom - 29, 10, 10, 90, 90);
			}
			else
			{
				//右下
				path.AddArc(rect.Right - 11, rect.Bottom - 40, 10, 10, 0, 90);
				//箭头向下三角形
				//↙
                path.AddCurve(new Point[]{new Point(rect.X+rect.Width/10+14,rect.Bottom-30),new Point(rect.X+rect.Width/10+4,rect.Bottom-15),new Point(rect.X+rect.Width/10-6,rect.Bottom)},1);
				//↓
                path.AddCurve(new Point[] { new Point(rect.X + rect.Width / 10 - 6, rect.Bottom), new Point(rect.X + rect.Width / 10 - 6, rect.Bottom - 15), new Point(rect.X + rect.Width / 10 - 6, rect.Bottom - 30) }, 1);
				//左下
				path.AddArc(rect.X, rect.Bottom - 40, 10, 10, 90, 90);				
				//左上
				path.AddArc(rect.X, rect.Y + 25, 10, 10, 180, 90);
				//右上
				path.AddArc(rect.Right - 11, rect.Y + 25, 10, 10, 270, 90);
			}

			

			// Close off the loop to the line drawing
			path.CloseFigure();
			
			return path;
		}
		#endregion

		#region Close Form button handler
		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Hide();
		}
		#endregion

        /// <summary>
        /// Writes the inverse of the checkbox back to HintPassword, so checking the box turns the
        /// hint off.
        /// </summary>
        private void cbIsShow_Click(object sender, EventArgs e)
        {
			iniConfig.ProductConfig.HintPassword = !cbIsShow.Checked;
        }

        private void TimClose_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so it cannot tick again. Hiding also stops it through
            // VisibleChanged.
            TimClose.Enabled = false;
            this.Hide();
        }

        private void RegionControl_Load(object sender, EventArgs e)
        {
            TimClose.Enabled = true;
            this.BringToFront();
            // Replaces the SystemColors.Info background that InitializeComponent sets.
            this.BackColor = this.FBackGroudColor;
        }

        private void RegionControl_Leave(object sender, EventArgs e)
        {
            // The hint hides as soon as focus leaves it.
            this.Hide();
        }

        private void RegionControl_VisibleChanged(object sender, EventArgs e)
        {
            // Each time the hint appears the timer restarts, giving it 6500 ms before it hides
            // itself; hiding stops it.
            TimClose.Enabled = this.Visible;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The timer is created inside components, so Dispose frees it. It starts enabled with a
		/// 6500 ms interval.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.cbIsShow = new WSCheckBox();
			this.lblInfo = new Label();
			this.btnClose = new WSButton();
			this.TimClose = new Timer(this.components);
			this.SuspendLayout();
			// 
			// cbIsShow
			// 
			this.cbIsShow.AutoSize = true;
			this.cbIsShow.BackColor = Color.Transparent;
			this.cbIsShow.Location = new Point(8, 87);
			this.cbIsShow.Name = "cbIsShow";
			this.cbIsShow.Size = new Size(150, 16);
			this.cbIsShow.TabIndex = 27;
			this.cbIsShow.Text = "Don't show this again";
			this.cbIsShow.UseVisualStyleBackColor = true;
			this.cbIsShow.Click += new EventHandler(this.cbIsShow_Click);
			// 
			// lblInfo
			// 
			this.lblInfo.AutoEllipsis = true;
			this.lblInfo.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
			this.lblInfo.Location = new Point(6, 47);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new Size(251, 37);
			this.lblInfo.TabIndex = 26;
			this.lblInfo.Text = "This file is password protected. \r\nYou need enter the password to unlock it.";
			// 
			// btnClose
			// 
			this.btnClose.BackColor = Color.Transparent;
			this.btnClose.BackgroundSkin = "";
			this.btnClose.GlyphSkin = "btnBalloonClose";
			this.btnClose.Location = new Point(235, 28);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(20, 19);
			this.btnClose.Spacing = 1;
			this.btnClose.TabIndex = 28;
			this.btnClose.UseSysBackground = false;
			this.btnClose.UseVisualStyleBackColor = false;
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			// 
			// TimClose
			// 
			this.TimClose.Enabled = true;
			this.TimClose.Interval = 6500;
			this.TimClose.Tick += new EventHandler(this.TimClose_Tick);
			// 
			// RegionControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Info;
			this.Controls.Add(this.cbIsShow);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lblInfo);
			this.Name = "RegionControl";
			this.Padding = new Padding(3, 3, 4, 4);
			this.Size = new Size(262, 135);
			this.Load += new EventHandler(this.RegionControl_Load);
			this.VisibleChanged += new EventHandler(this.RegionControl_VisibleChanged);
			this.Leave += new EventHandler(this.RegionControl_Leave);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
