/*
 * Builds a fixed About dialog in code, with three labels and one OK button filled from the product
 * config and the application's product version.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WUL.Forms;

namespace CommonUnit
{
    /// <summary>
    /// The program's title, version and company, closed with OK.
    /// </summary>
    public class FrmAbout : SkinForm
    {
        private Label lblTitle;
        private Label lblVersion;
        private Label lblCompany;
        private WSButton btnOK;

        public FrmAbout()
        {
            lblTitle = new Label { Name = "lblTitle", Location = new Point(20, 20), Size = new Size(300, 20), Font = new Font("Tahoma", 10F, FontStyle.Bold) };
            lblVersion = new Label { Name = "lblVersion", Location = new Point(20, 50), Size = new Size(300, 18) };
            lblCompany = new Label { Name = "lblCompany", Location = new Point(20, 75), Size = new Size(300, 18) };
            btnOK = new WSButton { Name = "btnOK", Text = "OK", Location = new Point(245, 110), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { lblTitle, lblVersion, lblCompany, btnOK });
            Name = "FrmAbout";
            // OK serves as both accept and cancel button, so Enter, Esc and a click all close the
            // dialog with DialogResult.OK.
            AcceptButton = btnOK;
            CancelButton = btnOK;
            ClientSize = new Size(340, 145);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            Text = "About";
            lblTitle.Text = iniConfig.ProductConfig.AppTitle;
            // Application.ProductVersion is read from the entry assembly's version attributes.
            lblVersion.Text = "Version " + Application.ProductVersion;
            lblCompany.Text = "Copyright (C) " + iniConfig.ProductConfig.CompanyName;
        }
    }
}
