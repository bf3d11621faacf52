/*
 * Shows a small tool window that follows a project's file adding. OtherShowProgress creates it,
 * places it and points the project's OnProgress at Progress. Each call then updates the file name,
 * the count and the bar, and a call with Finish 1 detaches the handler and closes the window.
 * Refresh repaints at once, so each update is drawn without waiting for the message loop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WUL.Forms;
using WUL.Localization;

namespace CommonUnit
{
    /// <summary>
    /// A small window beside the owner while files are added; it serves the project's OnProgress.
    /// </summary>
    public class FrmProgress : SkinForm
    {
        private Label lblFile;
        private Label lblCount;
        private WSProgressBar pbProgress;
        private CPDFProj FProj;

        public FrmProgress(CPDFProj Proj)
        {
            FProj = Proj;
            lblFile = new Label { Name = "lblFile", Location = new Point(12, 10), Size = new Size(296, 18), AutoEllipsis = true };
            lblCount = new Label { Name = "lblCount", Location = new Point(12, 30), Size = new Size(296, 18) };
            pbProgress = new WSProgressBar { Name = "pbProgress", Location = new Point(12, 52), Size = new Size(296, 16) };
            Controls.AddRange(new Control[] { lblFile, lblCount, pbProgress });
            Name = "FrmProgress";
            ClientSize = new Size(320, 80);
            // With no control box the window offers no close button; the Finish call closes it.
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = ML.GetText("sAddingFiles");
        }

        private void Progress(string FileName, int Index, int Total, int Finish)
        {
            if (Finish == 1)
            {
                // OnProgress is cleared before Close so the project no longer calls a closed form.
                FProj.OnProgress = null;
                Close();
                return;
            }
            lblFile.Text = System.IO.Path.GetFileName(FileName);
            lblCount.Text = string.Format(ML.GetText("sFileOfTotal"), Index, Total);
            // Max keeps the bar's maximum at least 1 when Total is 0, and Min keeps Value in
            // range; for example, Index 5 with Total 3 shows 3.
            pbProgress.Maximum = Math.Max(Total, 1);
            pbProgress.Value = Math.Min(Index, pbProgress.Maximum);
            Refresh();
        }

        /// <summary>
        /// Shows the window at the owner's right edge and hands it the project's progress; returns
        /// its handle.
        /// </summary>
        public static IntPtr OtherShowProgress(Form Owner, CPDFProj Proj)
        {
            FrmProgress Form = new FrmProgress(Proj);
            // Puts the window 20 pixels inside the owner's right edge and 60 pixels below its top.
            Form.Location = new Point(Owner.Right - Form.Width - 20, Owner.Top + 60);
            Proj.OnProgress = Form.Progress;
            Form.Show(Owner);
            Form.Refresh();
            // PDFUtils.EnableWindow and PostMessage can find the form again from this handle
            // through Control.FromHandle.
            return Form.Handle;
        }
    }
}
