/*
 * Builds a fixed modal dialog that asks for one file's user password, with a note naming the file,
 * a masked edit box, and OK and Cancel buttons. FileUserPass shows the dialog and returns the
 * typed text, so Cancel and an empty password both give "".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WUL.Forms;
using WUL.Localization;

namespace CommonUnit
{
    /// <summary>
    /// Asks the user password of one file.
    /// </summary>
    public class FrmPassWord : SkinForm
    {
        private Label lblNote;
        private WSEdit edtPassword;
        private WSButton btnOK;
        private WSButton btnCancel;

        public FrmPassWord(string FileName)
        {
            lblNote = new Label { Name = "lblNote", Location = new Point(15, 15), Size = new Size(310, 34) };
            // PasswordChar only masks the display; Text returns the characters as typed.
            edtPassword = new WSEdit { Name = "edtPassword", Location = new Point(15, 55), Size = new Size(310, 20), PasswordChar = '*' };
            btnOK = new WSButton { Name = "btnOK", Text = "OK", Location = new Point(169, 90), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            btnCancel = new WSButton { Name = "btnCancel", Text = "Cancel", Location = new Point(250, 90), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { lblNote, edtPassword, btnOK, btnCancel });
            Name = "FrmPassWord";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(340, 125);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = iniConfig.ProductConfig.AppTitle;
            // FileName fills the {0} placeholder of the localized text sInputPassword.
            lblNote.Text = string.Format(ML.GetText("sInputPassword"), FileName);
        }

        /// <summary>
        /// The password typed for the file, or "" on Cancel.
        /// </summary>
        public static string FileUserPass(string FileName)
        {
            using (FrmPassWord Form = new FrmPassWord(FileName))
            {
                // edtPassword is read after ShowDialog returns but before the using block disposes
                // the form.
                return Form.ShowDialog() == DialogResult.OK ? Form.edtPassword.Text : "";
            }
        }
    }
}
