/*
 * Builds the settings dialog row by row in code. AddEdit and AddNumber place each label and
 * control at the running top FTop and then move it down, so the order of calls in the constructor
 * is the order on screen, and the buttons and window height follow from the final FTop. The
 * controls start from the project's BookInfoSetting and from the product config's output folder
 * and startup flag. Only btnOK_Click writes values back; Cancel leaves everything as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WUL.Forms;

namespace CommonUnit
{
    /// <summary>
    /// Edits the book's information and the output folder; OK keeps the changes, Cancel drops
    /// them.
    /// </summary>
    public class FrmBookInfoSetting : SkinForm
    {
        private CEpubBuilderProj FProj;
        private WSEdit edtTitle, edtSubject, edtAuthor, edtDate, edtLanguage, edtISBN, edtPublisher, edtDescription, edtOutDir;
        private NumericUpDown nudTop, nudBottom, nudLeft, nudRight, nudLineSpacing, nudPgSpacing;
        private WSButton btnBrowse, btnOK, btnCancel;
        private WSCheckBox cbShowStartUp;
        /// <summary>
        /// Running top of the next row. It starts at 12 and grows by 27 for each edit row and for
        /// each completed pair of number boxes.
        /// </summary>
        private int FTop = 12;

        public FrmBookInfoSetting(CEpubBuilderProj Proj)
        {
            FProj = Proj;
            CEpubBookInfoSetting Setting = Proj.BookInfoSetting;
            edtTitle = AddEdit("Title:", Setting.Title);
            edtSubject = AddEdit("Subject:", Setting.Subject);
            edtAuthor = AddEdit("Author:", Setting.Author);
            edtDate = AddEdit("Date:", Setting.CreateDate);
            edtLanguage = AddEdit("Language:", Setting.Language);
            edtISBN = AddEdit("ISBN:", Setting.ISBN);
            edtPublisher = AddEdit("Publisher:", Setting.Publisher);
            edtDescription = AddEdit("Description:", Setting.Description);
            // Lefts 12 and 212 pair the boxes: a box at 12 keeps FTop, and the box at 212 then
            // ends the row, so the six boxes take three rows.
            nudTop = AddNumber("Top margin (pt):", Setting.Top, 12);
            nudBottom = AddNumber("Bottom margin (pt):", Setting.Bottom, 212);
            nudLeft = AddNumber("Left margin (pt):", Setting.Left, 12);
            nudRight = AddNumber("Right margin (pt):", Setting.Right, 212);
            nudLineSpacing = AddNumber("Line spacing (%):", Setting.LineSpacing, 12);
            nudPgSpacing = AddNumber("Paragraph spacing (pt):", Setting.PgSpacing, 212);
            // The output folder comes from the product config, not from the book settings.
            edtOutDir = AddEdit("Output folder:", iniConfig.ProductConfig.CustomDir);
            // Shrinking the box makes room for Browse, 5 pixels to its right: 125 + 293 - 80 =
            // 338, so Browse spans 343 to 418, the same column as Cancel.
            edtOutDir.Width -= 80;
            btnBrowse = new WSButton { Name = "btnBrowse", Text = "Browse...", Location = new Point(edtOutDir.Right + 5, edtOutDir.Top - 1), Size = new Size(75, 23) };
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            // Placed at the FTop left after the folder row: 12 + 8×27 for the edits, + 3×27 for
            // the number rows, + 27 for the folder gives 336.
            cbShowStartUp = new WSCheckBox { Name = "cbShowStartUp", Text = "Show this window at startup", Location = new Point(12, FTop), Size = new Size(250, 20), Checked = iniConfig.ProductConfig.IsShowStartUp };
            // The buttons sit 30 pixels below the checkbox row.
            btnOK = new WSButton { Name = "btnOK", Text = "OK", Location = new Point(262, FTop + 30), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel = new WSButton { Name = "btnCancel", Text = "Cancel", Location = new Point(343, FTop + 30), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { btnBrowse, cbShowStartUp, btnOK, btnCancel });
            Name = "FrmBookInfoSetting";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            // The extra 65 covers the checkbox, the buttons and a margin; with FTop at 336 the
            // client area is 401 pixels tall.
            ClientSize = new Size(430, FTop + 65);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Settings";
        }

        /// <summary>
        /// The caption sits 3 pixels lower than the box at x 125 so their text lines up, and each
        /// call moves FTop down by 27.
        /// </summary>
        private WSEdit AddEdit(string Caption, string Value)
        {
            Controls.Add(new Label { Text = Caption, Location = new Point(12, FTop + 3), Size = new Size(110, 18) });
            WSEdit Edit = new WSEdit { Location = new Point(125, FTop), Size = new Size(293, 20), Text = Value };
            Controls.Add(Edit);
            FTop += 27;
            return Edit;
        }

        /// <summary>
        /// Number boxes stand two to a row: the right one moves to the next row.
        /// </summary>
        private NumericUpDown AddNumber(string Caption, uint Value, int Left)
        {
            Controls.Add(new Label { Text = Caption, Location = new Point(Left, FTop + 3), Size = new Size(135, 18) });
            // Maximum is assigned before Value; in the other order, any stored value above the
            // default Maximum of 100, such as the line spacing of 150, would throw.
            NumericUpDown Number = new NumericUpDown { Location = new Point(Left + 138, FTop), Size = new Size(55, 20), Maximum = 500, Value = Value };
            Controls.Add(Number);
            // A Left greater than 12 marks the right-hand box of a pair.
            if (Left > 12)
                FTop += 27;
            return Number;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The browser starts at the typed folder, and the typed text is kept when the browser
            // is cancelled.
            using (FolderBrowserDialog Dialog = new FolderBrowserDialog { SelectedPath = edtOutDir.Text })
            {
                if (Dialog.ShowDialog(this) == DialogResult.OK)
                    edtOutDir.Text = Dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Click handlers run before the modal loop ends, so these values are written before
        /// ShowBookInfoSettingForm returns true.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            CEpubBookInfoSetting Setting = FProj.BookInfoSetting;
            // Text fields are trimmed before they are stored, so a field holding only spaces is
            // stored as "".
            Setting.Title = edtTitle.Text.Trim();
            Setting.Subject = edtSubject.Text.Trim();
            Setting.Author = edtAuthor.Text.Trim();
            Setting.CreateDate = edtDate.Text.Trim();
            Setting.Language = edtLanguage.Text.Trim();
            Setting.ISBN = edtISBN.Text.Trim();
            Setting.Publisher = edtPublisher.Text.Trim();
            Setting.Description = edtDescription.Text.Trim();
            // The boxes hold whole numbers from 0 to 500, so casting the decimal Value to uint
            // keeps the number.
            Setting.Top = (uint)nudTop.Value;
            Setting.Bottom = (uint)nudBottom.Value;
            Setting.Left = (uint)nudLeft.Value;
            Setting.Right = (uint)nudRight.Value;
            Setting.LineSpacing = (uint)nudLineSpacing.Value;
            Setting.PgSpacing = (uint)nudPgSpacing.Value;
            // An empty folder box keeps the previous CustomDir rather than clearing it.
            if (edtOutDir.Text.Trim() != "")
                iniConfig.ProductConfig.CustomDir = edtOutDir.Text.Trim();
            // The startup flag is saved even when the folder is left unchanged.
            iniConfig.ProductConfig.IsShowStartUp = cbShowStartUp.Checked;
        }

        /// <summary>
        /// Returns true only when the dialog closes with OK; Esc or the close box gives false and
        /// leaves the project untouched. The form is disposed either way.
        /// </summary>
        public static bool ShowBookInfoSettingForm(CEpubBuilderProj Proj)
        {
            using (FrmBookInfoSetting Form = new FrmBookInfoSetting(Proj))
            {
                return Form.ShowDialog() == DialogResult.OK;
            }
        }
    }
}
