/*
 * Gathers documents into an ordered list of chapters, lets the user rename them, unlock
 * password-protected ones and pick a cover, and then builds one .epub from them. FProj holds the
 * chapter list (Files) and the book settings, and lstFiles shows Files row by row. FConvertObj
 * inspects each file when it is added or unlocked, and it runs the build. Init prepares the
 * project, the converter and the menus; the Shown handler then starts the update check and
 * converter setup on a worker thread that invokes back to the UI. Files added through the dialog
 * or a drop pass through Addfile and appear after UpdateFileList rebuilds the rows. FConverting is
 * the busy flag that every editing control checks; closing the form saves the book settings, and
 * disposing it saves the product configuration.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Collections.Generic;

using WUL;
using WUL.Forms;
using WUL.Localization;
using WUL.Reg;
using LiveUpdate;
using CommonUnit;

namespace EPUBBuilder
{
    /// <summary>
    /// FrmMainEpub 的摘要说明。
    /// </summary>
    public class FrmMainEpub : WUL.Forms.SkinForm
	{
        /// <summary>
        /// Windows message for a left-button release. It is posted to the list after a rename is
        /// rejected.
        /// </summary>
        private const int WM_LBUTTONUP = 0x0202;
        /// <summary>
        /// While true, GetEditControl supplies no editor. Only the name-column click sets it, and
        /// it sets it to false.
        /// </summary>
        private bool IsFirstColumnEdit = true;
        /// <summary>
        /// Filter index for the add-files dialog, starting at 8. It keeps the user's last filter
        /// choice for the rest of the session.
        /// </summary>
        private int FileFormatIndex = 8;
        /// <summary>
        /// IsShowCoverHint decides whether moving over the cover shows the change-cover tooltip.
        /// IsCoverHintShowed stops that tooltip from being shown again until the pointer leaves.
        /// </summary>
        private bool IsShowCoverHint = true;
        private bool IsCoverHintShowed = false;
        /// <summary>
        /// True while a rename started by a name-column click is open. While it is set, the Delete
        /// key does not remove chapters.
        /// </summary>
        private bool FPageEdit = false;
        /// <summary>
        /// Balloon that points at a newly added locked file. It is hidden when it loses focus, on a
        /// list click and on the mouse wheel.
        /// </summary>
        private CommonUnit.RegionControl BoollonControl;
        /// <summary>
        /// FConvertObj is built around FProj, so both refer to the same chapter list and book
        /// settings.
        /// </summary>
        public CommonUnit.CEpubBookInfoConverter FConvertObj;
	    public CommonUnit.CEpubBuilderProj FProj;

        /// <summary>
        /// Registration state. It is read for the title and the pre-build hint, and it is refreshed
        /// by the Register menu and by ConvertFile.
        /// </summary>
        public bool FReg;
        /// <summary>
        /// Busy flag set by the build button. UpdateUI, the menu-opening handlers, drag, rename and
        /// drop all check it.
        /// </summary>
        public bool FConverting = false;
		///<summary>
		/// 必需的设计器变量。
		///</summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Cover preview. Its ImageLocation holds the path of the shown image and is compared with
        /// the default cover path to choose hint and menu state.
        /// </summary>
        private WUL.Forms.WSSkinImage imgConver;
        private WUL.Forms.WSButton btnBuilder;
        protected System.Windows.Forms.ContextMenuStrip cmHelp;
        protected System.Windows.Forms.ToolStripMenuItem tmHelp;
        protected System.Windows.Forms.ToolStripMenuItem tmProductPage;
        protected System.Windows.Forms.ToolStripMenuItem tmPurchase;
        protected System.Windows.Forms.ToolStripMenuItem tmSupport;
        private System.Windows.Forms.ToolStripMenuItem tmContact;
        protected System.Windows.Forms.ToolStripMenuItem tmUpdate;
        protected System.Windows.Forms.ToolStripMenuItem tmAbout;
        protected System.Windows.Forms.ContextMenuStrip cmFileList;
        protected System.Windows.Forms.ToolStripMenuItem tmAdd;
        protected System.Windows.Forms.ToolStripMenuItem tmRemove;
        protected System.Windows.Forms.ToolStripMenuItem tmClear;
        protected System.Windows.Forms.ToolStripMenuItem tmMoveUp;
        protected System.Windows.Forms.ToolStripMenuItem tmMoveDown;
        protected System.Windows.Forms.ToolStripMenuItem tmUnlock;
        protected System.Windows.Forms.ToolStripMenuItem tmOpenPDF;
        /// <summary>
        /// Chapter list. Row i always mirrors FProj.Files[i], and the row's Tag holds that
        /// CFileInfo.
        /// </summary>
        private WUL.Forms.WSListView lstFiles;
        /// <summary>
        /// One-shot timer: its tick handler disables it before the update check.
        /// </summary>
        protected System.Windows.Forms.Timer TimReg;
        protected System.Windows.Forms.ToolTip ttShowFileName;
        public WUL.Forms.WSSkinImageList wsSkinImageList1;
        public System.Windows.Forms.ImageList imageList1;
        private WUL.Forms.WSColumnHeader chChapter;
        private WUL.Forms.WSColumnHeader chFileName;
        /// <summary>
        /// In-place rename box for the file-name column. Its Tag holds the row index being edited.
        /// </summary>
        private WUL.Forms.WSEdit edtFile;
        private System.Windows.Forms.ContextMenuStrip cmConver;
        private System.Windows.Forms.ToolStripMenuItem tmAddConver;
        private System.Windows.Forms.ToolStripMenuItem tmDeleteConver;
        private System.Windows.Forms.ToolStripMenuItem tmDefaultConver;
        private WUL.Forms.WSButton btnHelp;
        private WUL.Forms.WSButton btnAddFiles;
        private WUL.Forms.WSButton btnSetting;
        private System.Windows.Forms.ToolStripMenuItem tmRegister;
        protected System.Windows.Forms.ToolTip ttInvalidHint;
        /// <summary>
        /// Three-second timer that turns off the invalid-character hint and turns the path tooltip
        /// back on.
        /// </summary>
        private System.Windows.Forms.Timer TimCloseHint;
        protected System.Windows.Forms.ToolTip ttCoverHint;

        /// <summary>
        /// Delegate used to marshal SetButtonEnabled onto the UI thread.
        /// </summary>
        public delegate void SetControlEnabled(WUL.Forms.WSButton btn, bool value);

        /// <summary>
        /// Target of the SetControlEnabled delegate. It must run on the UI thread, so callers on
        /// other threads go through UpdateButtonEnabled.
        /// </summary>
        public void SetButtonEnabled(WUL.Forms.WSButton btn, bool b_Enabled)
        {
            btn.Enabled = b_Enabled;
        }

        /// <summary>
        /// Delegates that let the worker thread started in the Shown handler invoke StartLiveUpdate
        /// and InitConverter.
        /// </summary>
        public delegate void InitLiveUpdate();
        public delegate void InitConverterObject();
        /// <summary>
        /// Runs a background update check only when the product configuration supports updates. The
        /// product ID is passed as text together with the registration email.
        /// </summary>
        private void StartLiveUpdate()
        {
            if (iniConfig.ProductConfig.SupportUpdate)
            {
                LiveUpdate.LiveUpdate.CheckAppUpdate(this, CheckUpdateMethod.BackGround, iniConfig.ProductConfig.ProductID.ToString(), WSProductReg.Email);
            }
        }

        /// <summary>
        /// Prepares the converter object. It is reached only through the worker thread's Invoke.
        /// </summary>
        private void InitConverter()
        {
            FConvertObj.InitObject();
        }

        /// <summary>
        /// Runs on the worker thread started in the Shown handler and marshals both calls onto the
        /// UI thread. Called from the UI thread itself, InvokeRequired is false and nothing runs.
        /// </summary>
        private void InitConverterAndLiveupdate()
        {
            if (this.InvokeRequired)
            {
                InitLiveUpdate ILU = new InitLiveUpdate(StartLiveUpdate);
                // Invoke blocks the worker until the delegate has run, so converter setup starts
                // only after the update-check call returns.
                Invoke(ILU);

                InitConverterObject ICO = new InitConverterObject(InitConverter);
                Invoke(ICO);
            }
        }

        /// <summary>
        /// Row that Addfile marks for the password balloon; -1 means none. UpdateFileList reads it
        /// once and then resets it to -1.
        /// </summary>
        private int FballonIndex = -1;
        /// <summary>
        /// Build needs both an idle form and at least one row. For example, an empty list leaves
        /// Build disabled even when nothing is running.
        /// </summary>
        public void UpdateUI()
        {
            btnBuilder.Enabled = !FConverting && lstFiles.Items.Count > 0;
            btnSetting.Enabled = !FConverting;
            btnAddFiles.Enabled = !FConverting;
        }

        /// <summary>
        /// Drag-reorder state. ItemDrag sets DragItem, MouseMove tracks the row under the pointer
        /// in SelectItem, and MouseUp performs the move and clears both.
        /// </summary>
        private WUL.Forms.WSListViewItem SelectItem;
        private WUL.Forms.WSListViewItem DragItem;
        private bool IsAllowDrag = false;
        private bool IsDrag = false;
        /// <summary>
        /// Stops itself on the first tick, so the update check runs once per enable.
        /// </summary>
        private void TimReg_Tick(object sender, EventArgs e)
        {
            TimReg.Enabled = false;
            if (iniConfig.ProductConfig.SupportUpdate)
            {
                LiveUpdate.LiveUpdate.CheckAppUpdate(this, CheckUpdateMethod.BackGround, iniConfig.ProductConfig.ProductID.ToString(), WSProductReg.Email);
            }
        }

		/// <summary>
		/// The flag passed in is the registration state at startup; it sets the title in the Load
		/// handler and is checked again just before building.
		/// </summary>
		public FrmMainEpub(bool breg)
		{
			InitializeComponent();
            FReg = breg;
            // Init touches controls, so it must follow InitializeComponent.
            Init();
        }

        /// <summary>
        /// Order matters: the project must exist before the converter, because the converter is
        /// built around it, and before the default cover, which writes into the project's book
        /// settings.
        /// </summary>
        private void Init()
        {
            CreateProj();
            CreateConverter();
            // Click handlers are attached here because the designer code does not wire these menu
            // items.
            SetListViewContextMenu();
            // Replaces the designer's item order with the final menus and adds separators.
            ResetMenuPosition();
            // The list is still empty at this point, so Build starts disabled.
            UpdateUI();

            // Enter and leaving the box both commit a rename through editFileName.
            SetEditEven();
            // The window icon is loaded only when the icon file exists next to the executable.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + DefineClass.AppIcon))
            {
                this.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + DefineClass.AppIcon);
            }            
            lstFiles.BorderColor = Color.FromArgb(248, 246, 237);          
            lstFiles.BackColor = Color.FromArgb(248, 246, 237);

            // The balloon starts hidden and without a parent; ShowBallon gives it the form as
            // parent when it is first shown.
            BoollonControl = new CommonUnit.RegionControl();
            BoollonControl.Visible = false;
            // Losing focus hides the balloon and turns CompositedPaint back on.
            BoollonControl.LostFocus += new EventHandler(RegionLostFocusEven);
            lstFiles.MouseWheel += new MouseEventHandler(lstFilesMouseWheel);
            

            // Runs after LoadProj, so when the default cover file exists, its path replaces any
            // ImageFile restored from the saved settings.
            SetDefaultConver();
            // The output folder is created at startup when it is missing.
            if (!System.IO.Directory.Exists(iniConfig.ProductConfig.CustomDir))
            {
                System.IO.Directory.CreateDirectory(iniConfig.ProductConfig.CustomDir);
            }
            this.IsAllowDrag = true;

            // Sizes the rename box to the file-name column; if the column is not there the
            // designer width stays.
            try
            {
                edtFile.Width = lstFiles.Columns[1].Width;
            }
            catch { }
        }

        /// <summary>
        /// The balloon sits at fixed form coordinates, so scrolling the list would leave it beside
        /// the wrong row. It is hidden instead.
        /// </summary>
        private void lstFilesMouseWheel(Object sender, MouseEventArgs e)
        {
            if (BoollonControl != null)
            {
                BoollonControl.Hide();
            }
        }

        /// <summary>
        /// LoadProj fills the settings of the new project, so it must run after the project is
        /// created.
        /// </summary>
        private void CreateProj()
        {
            FProj = new CommonUnit.CEpubBuilderProj();
            LoadProj();
        }

        /// <summary>
        /// Restores only the book settings saved by the closing handler; the chapter list always
        /// starts empty.
        /// </summary>
        private void LoadProj()
        {
            // Same Temp path that the closing handler writes to.
            string FileName = CommonUnit.PDFUtils.AddDirChar(Application.StartupPath) + "Temp\\" + DefineClass.EPUBProjectName;
            if (!File.Exists(FileName))
                return;
            // The loaded settings are copied into FProj's existing settings object rather than
            // replacing it.
            CommonUnit.CEpubBookInfoSetting Br = CommonUnit.CEpubBookInfoSetting.LoadFile(FileName);
            FProj.BookInfoSetting.CopyData(Br);
        }

        /// <summary>
        /// The converter is built from FProj, so the project must exist first.
        /// </summary>
        private void CreateConverter()
        {
            FConvertObj = new CEpubBookInfoConverter(FProj);
        }

        #region CommonEvent
        /// <summary>
        /// Each of these help-menu handlers opens a page URL taken from the product configuration.
        /// </summary>
        private void tmHelp_Click(object sender, EventArgs e)
        {
            CommonUnit.PDFUtils.OpenUrl(CommonUnit.iniConfig.ProductConfig.HelpPage);
        }

        private void tmProductPage_Click(object sender, EventArgs e)
        {
            CommonUnit.PDFUtils.OpenUrl(CommonUnit.iniConfig.ProductConfig.HomePage);
        }

        private void tmPurchase_Click(object sender, EventArgs e)
        {
            CommonUnit.PDFUtils.OpenUrl(CommonUnit.iniConfig.ProductConfig.OrderPage);
        }

        private void tmSupport_Click(object sender, EventArgs e)
        {
            CommonUnit.PDFUtils.OpenUrl(CommonUnit.iniConfig.ProductConfig.SupportPage);
        }

        private void tmContact_Click(object sender, EventArgs e)
        {
            CommonUnit.PDFUtils.OpenUrl(CommonUnit.iniConfig.ProductConfig.ContextPage);
        }

        /// <summary>
        /// The About box is modal.
        /// </summary>
        private void tmAbout_Click(object sender, EventArgs e)
        {
            CommonUnit.FrmAbout AForm = new CommonUnit.FrmAbout();
            AForm.ShowDialog();
        }

        /// <summary>
        /// Unlike the startup check, this one uses the Thread method. It runs only when updates are
        /// supported.
        /// </summary>
        private void tmUpdate_Click(object sender, EventArgs e)
        {
            if (iniConfig.ProductConfig.SupportUpdate)
            {
                LiveUpdate.LiveUpdate.CheckAppUpdate(this, CheckUpdateMethod.Thread, iniConfig.ProductConfig.ProductID.ToString(), WSProductReg.Email);
            }
        }

        /// <summary>
        /// Clears both context menus and refills them in display order, with "-" entries as
        /// separators.
        /// </summary>
        private void ResetMenuPosition()
        {
            cmFileList.Items.Clear();
            cmFileList.Items.Add(this.tmAdd);
            cmFileList.Items.Add(this.tmRemove);
            cmFileList.Items.Add(this.tmClear);
            cmFileList.Items.Add("-");
            cmFileList.Items.Add(this.tmMoveUp);
            cmFileList.Items.Add(this.tmMoveDown);
            cmFileList.Items.Add(this.tmUnlock);

            cmHelp.Items.Clear();
            cmHelp.Items.Add(this.tmHelp);
            cmHelp.Items.Add("-");
            cmHelp.Items.Add(this.tmProductPage);
            cmHelp.Items.Add(this.tmPurchase);
            cmHelp.Items.Add("-");
            cmHelp.Items.Add(this.tmSupport);
            cmHelp.Items.Add(this.tmContact);
            cmHelp.Items.Add("-"); 
            // Register is placed before Update and About in the help menu.
            cmHelp.Items.Add(tmRegister);
            cmHelp.Items.Add(this.tmUpdate);
            cmHelp.Items.Add(this.tmAbout);            
        }

        /// <summary>
        /// The KeyPress filter for invalid characters is wired in the designer; these two handlers
        /// commit the edit.
        /// </summary>
        private void SetEditEven()
        {
            this.edtFile.KeyDown += new KeyEventHandler(edtFile_KeyDown);
            this.edtFile.Leave += new EventHandler(edtFile_Leave);
        }

        /// <summary>
        /// edtFile.Tag holds the row index of the chapter being renamed. Null, a non-int value or
        /// -1 means no edit is open, and an unchanged name is a no-op.
        /// </summary>
        private void editFileName()
        {
            if (this.edtFile.Tag == null)
                return;
            int i;
            try
            {
                // Unboxing a non-int Tag throws, and the catch turns that into "no edit open".
                i = (int)this.edtFile.Tag;
            }
            catch
            {
                return;
            }
            if (i == -1)
                return;
            // Leaving the name unchanged skips validation, the message and the dismissal.
            if (this.edtFile.Text == ((CFileInfo)this.lstFiles.Items[i].Tag).FileMark)
                return;
            // Dragging stays off after a rename until the next click or mouse-up turns it back on.
            IsAllowDrag = false;

            CFileInfo file = (CFileInfo)this.lstFiles.Items[i].Tag;
            // An empty name is accepted as well as a valid one.
            if (PDFUtils.CheckFileNameValid(this.edtFile.Text) || this.edtFile.Text == "")
            {
                // Both the visible cell and the CFileInfo are updated, so the project and the list
                // keep the same name.
                this.lstFiles.Items[i].SubItems[1].Text = this.edtFile.Text;
                file.FileMark = edtFile.Text;                
            }
            else
            {
                PDFUtils.MsgBox(string.Format(ML.GetText("sInvalidFileNameHint"), DefineClass.InvalidFileChar));
                // Posted, not sent, so the list gets the button-up after the message box closes
                // and the handler returns.
                PDFUtils.PostMessage(lstFiles.Handle, WM_LBUTTONUP, 0, 0);
                // On rejection the old name is restored in both the cell and the box. Tag is left
                // set, so a later Leave finds the text unchanged and does nothing.
                this.lstFiles.Items[i].SubItems[1].Text = file.FileMark;
                this.edtFile.Text = file.FileMark;
                this.edtFile.Visible = false;
                return;
            }
            // Clearing Tag after dismissing makes any further Enter or Leave call a no-op.
            this.lstFiles.DismissCustomEdit(true);
            this.edtFile.Tag = null;
        }

        private void edtFile_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // A second DismissCustomEdit follows because editFileName returns early, without
                // dismissing, when the name is unchanged or rejected.
                editFileName();                
                this.lstFiles.DismissCustomEdit(true);
                // Marks Enter as handled so it goes no further.
                e.Handled = true;
            }
        }

        private void edtFile_Leave(object sender, EventArgs e)
        {
           editFileName();
        }

        #endregion

        #region ListViewEvent

        private void SetListViewContextMenu()
        {
            this.tmAdd.Click += new EventHandler(this.MenuAddFiles);
            this.tmRemove.Click += new EventHandler(this.DeleteFile);
            this.tmClear.Click += new EventHandler(this.ClearFiles);
            this.tmMoveUp.Click += new EventHandler(this.MoveUp);
            this.tmMoveDown.Click += new EventHandler(this.MoveDown);
            this.tmUnlock.Click += new EventHandler(this.MenuUnlockItem);
        }

        /// <summary>
        /// Only rows that show the locked image (index 0) are offered the password prompt.
        /// </summary>
        private void MenuUnlockItem(Object sender, EventArgs e)
        {
            if (this.lstFiles.SelectedIndex > -1)
            {
                if (lstFiles.Items[lstFiles.SelectedIndex].ImageIndex == 0)
                {
                    ItemUnLock(lstFiles.Items[lstFiles.SelectedIndex]);
                }
            }
        }

        /// <summary>
        /// Shared by the Add menu item and the Add Files button.
        /// </summary>
        private void MenuAddFiles(object sender, EventArgs e)
        {
            this.AddFormatDocumentFile();
        }

        /// <summary>
        /// lstFiles.Items and FProj.Files are kept in step by index: row i always shows Files[i],
        /// so every move, delete or insert is applied to both at the same position.
        /// </summary>
        private void MoveUp(object sender, EventArgs e)
        {
            if (this.lstFiles.SelectedItems.Count == 1)
            {
                WSListViewItem li = lstFiles.SelectedItems[0];
                // The top row cannot move up.
                if (li.Index == 0)
                    return;
                int iIndex = this.lstFiles.SelectedIndex;
                if (iIndex > 0)
                {
                    // Moves the row above down into the selected slot. For example, with the
                    // selection at 3, row 2 is removed and reinserted at 3, so the selected item
                    // ends up at 2.
                    WSListViewItem iSwap = (WSListViewItem)lstFiles.Items[iIndex - 1].Clone();
                    lstFiles.Items.RemoveAt(iIndex - 1);
                    // The same index is removed from FProj.Files as from the list, so row i still
                    // matches Files[i].
                    FProj.Files.RemoveAt(iIndex - 1);

                    lstFiles.Items.Insert(iIndex, iSwap);
                    // The project entry is re-inserted from the clone's Tag at the same index as
                    // the row.
                    FProj.Files.Insert(iIndex, (CFileInfo)iSwap.Tag);

                    UpdateNum();
                }
            }
        }

        private void MoveDown(object sender, EventArgs e)
        {
            if (this.lstFiles.SelectedItems.Count == 1)
            {
                WSListViewItem li = lstFiles.SelectedItems[0];
                // The bottom row cannot move down.
                if (li.Index == lstFiles.Items.Count - 1)
                    return;
                int iIndex = this.lstFiles.SelectedIndex;
                if (iIndex < lstFiles.Items.Count)
                {
                    // Mirror of the upward move: row iIndex+1 is removed and reinserted at iIndex,
                    // so the selected item shifts down by one.
                    WSListViewItem iSwap = (WSListViewItem)lstFiles.Items[iIndex + 1].Clone();
                    lstFiles.Items.RemoveAt(iIndex + 1);
                    FProj.Files.RemoveAt(iIndex + 1);

                    lstFiles.Items.Insert(iIndex, iSwap);
                    FProj.Files.Insert(iIndex, (CFileInfo)iSwap.Tag);

                    // The "Chapter n" labels follow position, so they are rebuilt after every
                    // reorder.
                    UpdateNum();
                }
            }
        }

        private void ClearFiles(object sender, EventArgs e)
        {
            // An open rename is committed before the confirmation appears.
            if (this.edtFile.Visible)
            {
                this.lstFiles.DismissCustomEdit(true);
            }
            // Answering No leaves both the list and the project untouched.
            if (MessageBox.Show(ML.GetText("sClearFiles"), iniConfig.ProductConfig.AppTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;
            // Rows are removed from last to first, and then the project list is cleared in one
            // call.
            for (int i = lstFiles.Items.Count - 1; i >= 0; --i)
            {
                lstFiles.Items.RemoveAt(i);
            }
            FProj.Files.Clear();
            // The list is now empty, so UpdateUI disables Build.
            UpdateUI();
        }

        /// <summary>
        /// 删除文件列表里的文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteFile(object sender, EventArgs e)
        {
            if (this.edtFile.Visible)
            {
                this.lstFiles.DismissCustomEdit(true);
            }
            // With nothing selected, no prompt appears.
            if (this.lstFiles.SelectedItems.Count < 1)
                return;

            string sConfirmString = ML.GetText("DeleteItems");
            DialogResult Result;
            // Only OK deletes; Cancel or closing the box keeps every row.
            Result = MessageBox.Show(this,sConfirmString, iniConfig.ProductConfig.AppTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            if (Result == DialogResult.OK)
            {
                // Walks backwards so that removing an item does not shift the indices of rows
                // still to be checked.
                for (int i = lstFiles.Items.Count - 1; i >= 0; --i)
                {
                    if (lstFiles.Items[i].Selected)
                    {                        
                        // Files[i] is removed before row i so the two lists shrink at the same
                        // index.
                        FProj.Files.RemoveAt(i);
                        lstFiles.Items.RemoveAt(i);
                    }
                }
                // If a row still has focus, it is selected again so the keyboard keeps a current
                // row.
                if (lstFiles.FocusedItem != null)
                {
                    lstFiles.Focus();
                    lstFiles.Items[lstFiles.FocusedItem.Index].Selected = true;
                }
                // Remaining rows are renumbered, because deleting leaves gaps in the "Chapter n"
                // labels.
                UpdateNum();
                UpdateUI();
            }
        }
        #endregion

        /// <summary>
        /// 用线程更新进度时可能会有点问题，在这里获拖放的文件重新实现一次，不能直接调用multi.cs里的函数
        /// </summary>
        /// <param name="FileNames"></param>
        public void SetFileExtension(string[] FileNames)
        {
            // Drop entry point. It hands over the extension list that the dialog path also matches
            // against.
            DragFileToListView(FileNames, DefineClass.CANADDFILEEXTNAME);
        }

        public void AddFormatDocumentFile()
        {
            // Dialog entry point. The filter string sets the file types offered.
            addfiles(DefineClass.ADDMULTIFILEFILTER);
        }

        /// <summary>
        /// The list holds at most 100 chapters; this returns false and warns once the count reaches
        /// 100.
        /// </summary>
        private bool CheckFileCount()
        {
            if (FProj.Files.Count < 100)
                return true;
            // The limit is formatted into the localized message as text.
            PDFUtils.MsgBox(string.Format(ML.GetText("sFileCountLimit"), 100.ToString()));
            return false;
        }

        /// <summary>
        /// Duplicates are found by exact, case-sensitive comparison of the source path.
        /// </summary>
        private bool CheckFileExists(string FileName)
        {
            // Linear scan over at most 100 entries.
            for (int i = 0; i < FProj.Files.Count; i++)
            {
                string Source = FProj.Files[i].Source;
                if (string.Compare(Source, FileName, false) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false with a message for a duplicate or for a file the converter cannot read.
        /// The message is empty on success.
        /// </summary>
        private bool Addfile(string FileName, out string strMsg)
        {
            if (CheckFileExists(FileName))
            {
                strMsg = string.Format(ML.GetText("sFileAlreadyExists"), FileName);
                return false;
            }
            CFileInfo Info = new CFileInfo();
            Info.Source = FileName;
            Info.FileMark = Path.GetFileNameWithoutExtension(FileName);
            // GetFileInfo inspects the file through the converter. A false result rejects the file
            // with the not-readable message, and nothing is added to FProj.
            if (!FConvertObj.GetFileInfo(Info))
            {
                strMsg = string.Format(ML.GetText("sNotPdfFile"), FileName);
                return false;
            }
            // FileMark, the editable chapter name, starts as the file name without extension.
            Info.PageScore = "All";
            Info.FileMark = Path.GetFileNameWithoutExtension(FileName);
            // Only the project list grows here; the rows are rebuilt later by UpdateFileList.
            FProj.Files.Add(Info);
            // Remembers a newly added password-protected file so the list refresh can point a hint
            // balloon at it; the index is capped at 99, the last slot allowed by the 100-file
            // limit.
            if (Info.UserPass)
            {
                FballonIndex = Math.Min(FProj.Files.Count - 1, 99);
            }
            // Lets pending window messages, such as progress repaints, be handled between files.
            Application.DoEvents();
            strMsg = string.Empty;
            return true;
        }

        /// <summary>
        /// The limit is checked first, so with 100 chapters present the dialog never opens.
        /// </summary>
        private void addfiles(string format)
        {
            if (!CheckFileCount())
                return;
            OpenFileDialog OpenFile = new OpenFileDialog();
            OpenFile.Filter = format;
            OpenFile.Multiselect = true;
            OpenFile.ValidateNames = true;
            OpenFile.FilterIndex = FileFormatIndex;
            // The dialog opens in the folder remembered from the last add, with the filter last
            // used.
            OpenFile.InitialDirectory = iniConfig.ProductConfig.IniDir;
            if (OpenFile.ShowDialog() == DialogResult.OK)
            {
                string[] FileNames = OpenFile.FileNames;
                // The folder of the first chosen file is remembered for the next dialog.
                if (Directory.Exists(Path.GetDirectoryName(FileNames[0])))
                {
                    iniConfig.ProductConfig.IniDir = Path.GetDirectoryName(FileNames[0]);
                }
                // Files are added in sorted name order, not in the order they were selected.
                Array.Sort(FileNames);
                FileFormatIndex = OpenFile.FilterIndex;
                IntPtr prgHandle = IntPtr.Zero;
                System.Int32 Total;
                System.Int32 FileIndex = 1;
                // Input to the form is disabled while adding and enabled again after the loop.
                PDFUtils.EnableWindow(this.Handle, false);
                string strPassMessage = string.Empty;
                // Total is the progress bar length, limited to the slots left. For example, with
                // 95 files present and 10 chosen, Total is 5.
                if (FProj.Files.Count + FileNames.Length >= 100)
                {
                    Total = 100 - FProj.Files.Count;
                }
                else
                {
                    Total = FileNames.Length;
                }
                if (CheckFileCount())
                {
                    string strMessage = "";
                    for (int i = 0; i < FileNames.Length; i++)
                    {
                        string FileName = FileNames[i];
                        // The extension is looked up as a substring of this list, so for example
                        // ".tif" is accepted because it occurs inside ".tiff".
                        int iIndex = DefineClass.CANADDFILEEXTNAME.IndexOf(Path.GetExtension(FileName).ToLower());
                        // Files whose extension is not in the accepted list are skipped without a
                        // message.
                        if (iIndex >= 0)
                        {
                            // The limit can be reached partway through a selection. For example,
                            // with 98 present and 5 chosen, two are added, the third check shows
                            // the limit message and the rest are dropped.
                            if (!CheckFileCount())
                                break;
                            // .doc files are skipped, with one message at the end, when
                            // GetWordVersion returns an empty string.
                            if (Path.GetExtension(FileName).ToLower() == ".doc" && PDFUtils.GetWordVersion() == "")
                            {
                                // Only set here; it is shown once after the loop, however many
                                // .doc files were skipped.
                                strPassMessage = ML.GetText("sCannotLoadDocFile");
                            }
                            else
                            {
                                string strMsg;
                                if (Addfile(FileName, out strMsg))
                                {
                                    // The progress window opens only once the first file has been
                                    // added, so a selection with nothing accepted shows no
                                    // progress window.
                                    if (prgHandle == IntPtr.Zero)
                                    {
                                        prgHandle = FrmProgress.OtherShowProgress(this, FProj);
                                    }
                                    // FileIndex counts only accepted files. For example, with 3
                                    // files chosen and the second a duplicate, progress reports 1
                                    // and 2 out of 3.
                                    FProj.OnProgress(FileName, FileIndex, Total, 0);
                                    FileIndex++;
                                }
                                else if (strMsg != "")
                                {
                                    // Rejection messages are collected with CRLF between them and
                                    // shown together in one box.
                                    strMessage += strMsg + "\r\n";
                                }
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strPassMessage))
                    {
                        PDFUtils.MsgBox(strPassMessage);
                    }
                    if (strMessage != "")
                    {
                        PDFUtils.MsgBox(strMessage);
                    }
                }
                // A last progress call with the final argument 1 is sent only when the progress
                // window was opened.
                if (prgHandle != IntPtr.Zero)
                {
                    FProj.OnProgress("", 0, 0, 1);
                }
                PDFUtils.EnableWindow(this.Handle, true);
                this.Focus();
                // Rebuilding the rows here is what shows the balloon for a newly added locked
                // file.
                UpdateFileList();
                UpdateUI();
            }
            // Repaints even when the dialog was cancelled.
            this.Refresh();
        }

        /// <summary>
        /// Output paths longer than 230 characters are rejected before building.
        /// </summary>
        public bool CheckLongFileName()
        {
            string OutFile = FProj.BookInfoSetting.OutFile;
            // The full output path is compared with the length limit defined in DefineClass.
            if (OutFile.Length > DefineClass.FileNameMaxLength)
            {
                string strMessage = string.Format(ML.GetText("sFileNameOverLong"), OutFile);
                MessageBox.Show(this, strMessage, iniConfig.ProductConfig.AppTitle);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drop handler path: same rules as the dialog path, with the accepted extensions passed
        /// in. Ignored while a build is running.
        /// </summary>
        public void DragFileToListView(string[] FileNames, string Extension)
        {
            // Unlike the dialog path, this one does not update the remembered folder or refocus
            // the form, and it skips names with no extension.
            if (FConverting)
                return;
            if (!CheckFileCount())
                return;

            Array.Sort(FileNames);
            IntPtr prgHandle = IntPtr.Zero;
            System.Int32 Total;
            System.Int32 FileIndex = 1;
            PDFUtils.EnableWindow(this.Handle, false);
            if (FProj.Files.Count + FileNames.Length >= 100)
            {
                Total = 100 - FProj.Files.Count;
            }
            else
            {
                Total = FileNames.Length;
            }
            // If this returns, the window disabled above stays disabled; CheckFileCount at entry
            // already makes this true in practice.
            if (!CheckFileCount())
                return;
            string strMessage = "";
            string strPassMessage = string.Empty;
            foreach (string FileName in FileNames)
            {                
                string Ext = Path.GetExtension(FileName).ToLower();
                if (!string.IsNullOrEmpty(Ext))
                {
                    // Matches by substring against the passed list, as the dialog path does.
                    int iIndex = Extension.IndexOf(Ext);
                    if (iIndex > -1)
                    {
                        // Stops at the chapter limit, with the same limit message as the dialog
                        // path.
                        if (!CheckFileCount())
                            break;
                        if (Ext == ".doc" && PDFUtils.GetWordVersion() == "")
                        {
                            strPassMessage = ML.GetText("sCannotLoadDocFile");
                        }
                        else
                        {
                            string strMsg;
                            if (Addfile(FileName, out strMsg))
                            {
                                if (prgHandle == IntPtr.Zero)
                                {
                                    prgHandle = FrmProgress.OtherShowProgress(this, FProj);
                                }
                                FProj.OnProgress(FileName, FileIndex, Total, 0);
                                FileIndex++;
                            }
                            else if (strMsg != "")
                            {
                                strMessage += strMsg + "\r\n";
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(strPassMessage))
            {
                PDFUtils.MsgBox(strPassMessage);
            }
            if (!string.IsNullOrEmpty(strMessage))
            {
                PDFUtils.MsgBox(strMessage);
            }
            if (prgHandle != IntPtr.Zero)
            {
                FProj.OnProgress("", 0, 0, 1);
            }
            PDFUtils.EnableWindow(this.Handle, true);
            UpdateFileList();
            UpdateUI();
        }

        /// <summary>
        /// Rebuilds every row from FProj.Files, so row order and "Chapter n" labels always match
        /// the project list.
        /// </summary>
        public virtual void UpdateFileList()
        {
            // All rows are cleared first; every row is then created fresh from FProj.Files.
            this.lstFiles.Items.Clear();
            Application.DoEvents();
            int iBallon = -1;
            this.lstFiles.BeginUpdate();
            for (int i = 0; i < FProj.Files.Count; i++)
            {
                CFileInfo FileInfo = FProj.Files[i];
                WSListViewItem Li = new WSListViewItem();
                // Same 1-based label format as UpdateNum.
                Li.Text = "Chapter " + (i + 1).ToString();
                Li.SubItems.Add(FileInfo.FileMark);
                // Handlers cast Tag back to get the chapter's CFileInfo.
                Li.Tag = FileInfo;
                // Lets subitems be styled separately from the row.
                Li.UseItemStyleForSubItems = false;
                // ImageIndex 0 is the image keyed "Lock" and 1 the one keyed "Unlock"; a protected
                // file whose IsPassLock() is true shows as unlocked.
                if (FProj.Files[i].UserPass)
                {
                    if (FProj.Files[i].IsPassLock())
                    {
                        Li.ImageIndex = 1;
                    }
                    else
                    {
                        Li.ImageIndex = 0;
                        if (iniConfig.ProductConfig.HintPassword)
                        {
                            // Only the file marked while adding gets the balloon, and only when
                            // password hints are turned on; the mark is cleared after each
                            // refresh.
                            if (i == FballonIndex)
                            {
                                iBallon = i;
                                FballonIndex = i;
                            }
                        }
                    }
                }
                this.lstFiles.Items.Add(Li);
            }
            if (iBallon > -1 && iniConfig.ProductConfig.HintPassword)
            {
                // CompositedPaint stays off while the balloon is up; RegionLostFocusEven restores
                // it.
                CompositedPaint = false;
                // The row is scrolled into view before ShowBallon reads its position.
                this.lstFiles.Items[iBallon].EnsureVisible();
                ShowBallon(iBallon);
            }
            else
            {
                // Without a balloon, the list takes focus and the first row is selected.
                if (this.lstFiles.CanFocus)
                {
                    lstFiles.Focus();
                }
                if (this.lstFiles.Items.Count > 0)
                    this.lstFiles.Items[0].Selected = true;
            }
            FballonIndex = -1;
            this.lstFiles.EndUpdate();
        }

        /// <summary>
        /// Places the balloon just below the item when it fits above the bottom of the list,
        /// otherwise just above the item.
        /// </summary>
        public void ShowBallon(int iBoollon)
        {
            // Bottom edge of the list in form client coordinates.
            Point ClientPoint = new Point(lstFiles.Left, lstFiles.Top + lstFiles.Height);
            WSListViewItem Selected = lstFiles.Items[iBoollon];
            // The item position is mapped from list to screen to form coordinates, because the
            // balloon's parent is the form.
            Point ItemPoint = lstFiles.PointToScreen(new Point(Selected.Position.X, Selected.Position.Y));
            ItemPoint = this.PointToClient(ItemPoint);
            // For example, with the list bottom at 375, an item at 300 that is 17 high and a
            // balloon 50 high: 375 > 367, so the balloon goes below at 317.
            if (ClientPoint.Y > ItemPoint.Y + Selected.Bounds.Height + BoollonControl.Height)
            {
                BoollonControl.IsTop = true;
            }
            else
            {
                BoollonControl.IsTop = false;
            }
            BoollonControl.BackGroudColor = Color.FromArgb(248, 246, 237);
            BoollonControl.Parent = this;
            if (ClientPoint.Y > ItemPoint.Y + Selected.Bounds.Height + BoollonControl.Height)
            {
                BoollonControl.Top = ItemPoint.Y + Selected.Bounds.Height;
            }
            else
            {
                BoollonControl.Top = ItemPoint.Y - BoollonControl.Height;
            }
            // The balloon is aligned with the item's left edge in form coordinates, shifted 4
            // pixels left.
            BoollonControl.Left = Selected.Bounds.X + lstFiles.Left - 4;
            BoollonControl.Show();
            // Takes focus so that clicking elsewhere fires LostFocus and hides it.
            BoollonControl.Focus();
            BoollonControl.Visible = true;
        }

        public void RegionLostFocusEven(Object Sender, EventArgs e)
        {
            if (BoollonControl != null && BoollonControl.Visible)
            {
                BoollonControl.Hide();
                this.CompositedPaint = true;
            }
        }

        /// <summary>
        /// May be called from a worker thread; the change is marshalled to the UI thread when
        /// needed.
        /// </summary>
        private void UpdateButtonEnabled(WSButton con, bool value)
        {
            // Uses Invoke when the call comes from another thread, and sets Enabled directly when
            // it is already on the UI thread.
            if (con.InvokeRequired)
            {
                SetControlEnabled Tem = new SetControlEnabled(SetButtonEnabled);
                Invoke(Tem, new object[] { con, value });
            }
            else
            {
                con.Enabled = value;
            }
        }

        /// <summary>
        /// 线程
        /// </summary>
        private void Thread_UpdateUI(bool b_Enabled)
        {
            // Sets all three buttons to the same value and ignores the row count that UpdateUI
            // checks.
            UpdateButtonEnabled(this.btnAddFiles, b_Enabled);
            UpdateButtonEnabled(this.btnSetting, b_Enabled);
            UpdateButtonEnabled(this.btnBuilder, b_Enabled);
        }

        /// <summary>
        /// Registration is checked again here, and Start gets the result. If Start returns false
        /// the busy state is cleared at once.
        /// </summary>
        public void ConvertFile()
        {
            // The unregistered notice is formatted from localized text with the company name and
            // the order page, and given to the converter before the build starts.
            FConvertObj.NoRegString = string.Format(ML.GetText("sNoRegString"), iniConfig.ProductConfig.CompanyName, iniConfig.ProductConfig.OrderPage);

            // Build stays disabled while the registration check and the start run.
            btnBuilder.Enabled = false;
            // Registration is read again and stored, so the title flag and the converter see the
            // same value.
            FReg = FrmReg.CheckReg(this, true, false);
            bool b = FConvertObj.Start(FReg);
            // A start that fails leaves nothing running, so the busy state and buttons are reset
            // here.
            if (b == false)
            {
                FConverting = false;
                UpdateUI();
            }
        }

        #region Contextmenu
        /// <summary>
        /// 生成默认输出文件名
        /// </summary>
        private void GetOutFileName()
        {
            // Needs at least one chapter when the title is empty, since Files[0] is read then.
            string DefaultName = "";
            if (!string.IsNullOrEmpty(FProj.BookInfoSetting.Title))
            {
                DefaultName = FProj.BookInfoSetting.Title;
            }
            else
            {
                DefaultName = FProj.Files[0].FileMark;
            }
            FProj.BookInfoSetting.OutFile = CommonUnit.PDFUtils.GetOutputFileName(DefaultName, ".epub");
        }

        /// <summary>
        /// Returns true to abort the build when the target .epub already exists in the output
        /// folder and the user declines to overwrite it. Otherwise it sets OutFile and returns
        /// false.
        /// </summary>
        private bool CheckOutFileExists()
        {
            // Chooses the name from the title, else the first chapter's FileMark, else the first
            // source file name. For example, a title of " My Book " checks CustomDir plus "My
            // Book.epub".
            string strOutFile = "",strDefalutName="";
            if (string.IsNullOrEmpty(FProj.BookInfoSetting.Title))
            {
                if (!string.IsNullOrEmpty(FProj.Files[0].FileMark))
                {
                    strOutFile = CommonUnit.PDFUtils.AddDirChar(iniConfig.ProductConfig.CustomDir) + FProj.Files[0].FileMark.Trim() + ".epub";
                    strDefalutName = FProj.Files[0].FileMark;
                }
                else
                {
                    strOutFile = CommonUnit.PDFUtils.AddDirChar(iniConfig.ProductConfig.CustomDir) + Path.GetFileNameWithoutExtension(FProj.Files[0].Source) + ".epub";
                    strDefalutName = System.IO.Path.GetFileNameWithoutExtension(FProj.Files[0].Source);
                }
            }
            else
            {
                strOutFile = CommonUnit.PDFUtils.AddDirChar(iniConfig.ProductConfig.CustomDir) + FProj.BookInfoSetting.Title.Trim() + ".epub";
                strDefalutName = FProj.BookInfoSetting.Title;
            }
            // The overwrite prompt appears only when that file already exists; answering Yes
            // carries on.
            if (File.Exists(strOutFile))
            {
                if (System.Windows.Forms.MessageBox.Show(string.Format(ML.GetText("sOutFileExists"), Path.GetFileName(strOutFile)), iniConfig.ProductConfig.AppTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return true;
            }
            // The name is trimmed before being passed to GetOutputFileName, which sets OutFile.
            FProj.BookInfoSetting.OutFile = CommonUnit.PDFUtils.GetOutputFileName(strDefalutName.Trim(), ".epub");
            return false;
        }

        #endregion
        #region Mouse
        #region Button
        /// <summary>
        /// 转换按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBuilder_Click(object sender, EventArgs e)
        {
            // Busy is set first so the buttons are disabled during the checks; each early return
            // below clears it again.
            FConverting = true;
            UpdateUI();
            // An invalid output folder stops the build.
            if (!CommonUnit.PDFUtils.CheckOutputDirValid(CommonUnit.iniConfig.ProductConfig.CustomDir))
            {
                FConverting = false;
                UpdateUI();
                return;
            }
            int NoPassFileCount = 0;
            bool IsAllFileLock = false;
            string noConvertFile = "";
            // IsAllFileLock becomes true as soon as any file's IsPassLock() is false.
            // NoPassFileCount counts files whose IsPassLock() is true and whose source still
            // exists; missing files are listed but not counted.
            for (int i = 0; i < FProj.Files.Count; i++)
            {
                if (!FProj.Files[i].IsPassLock())
                {
                    IsAllFileLock = true;
                }
                else
                {
                    if (File.Exists(FProj.Files[i].Source))
                        NoPassFileCount++;
                }
                // Each missing source adds one "not found" line, separated by tab and newline.
                if (!File.Exists(FProj.Files[i].Source))
                {                    
                    noConvertFile = noConvertFile + string.Format(ML.GetText("sFileNotFound"), Path.GetFileName(FProj.Files[i].Source)) + "\t\n";
                }
            }
            if (IsAllFileLock)
            {
                // Answering No at this prompt runs the password prompt for each file whose
                // IsPassLock() is false, and each one unlocked counts as buildable.
                if (MessageBox.Show(ML.GetText("sUnlockFile"), iniConfig.ProductConfig.AppTitle,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    for (int i = 0; i < FProj.Files.Count; i++)
                    {
                        if (!FProj.Files[i].IsPassLock())
                        {
                            // Calls ItemUnLock with row i for Files[i], which depends on the list
                            // and the project staying in step.
                            ItemUnLock(lstFiles.Items[i]);
                            // Image index 1 after the prompt means the password was accepted.
                            if (lstFiles.Items[i].ImageIndex == 1)
                            {
                                NoPassFileCount++;
                            }
                        }
                    }
                }
            }
            // Missing files are reported, but the build goes on if other chapters qualify.
            if (!string.IsNullOrEmpty(noConvertFile))
            {
                PDFUtils.MsgBox(noConvertFile);
            }
            // Nothing is built unless at least one chapter is unlocked and present on disk.
            if (NoPassFileCount < 1)
            {
                FConverting = false;
                UpdateUI();
                return;
            }
            // The user declined to overwrite an existing file.
            if (CheckOutFileExists())
            {
                FConverting = false;
                UpdateUI();
                return;
            }
            if (!CheckLongFileName())
            {
                    FConverting = false;
                    UpdateUI();
                    return;
            }
            // With the default cover or no cover, a cover is drawn from the default image with the
            // title and author; on success Temp\CoverTemp.jpg becomes the book cover.
            if (string.Compare(imgConver.ImageLocation, AppDomain.CurrentDomain.BaseDirectory + DefineClass.DefaultConverPath, true) == 0 || string.IsNullOrEmpty(FProj.BookInfoSetting.ImageFile))
            {
                // If drawing fails, ImageFile keeps its previous value, which the next check may
                // find empty.
                if (PDFUtils.DrawConver(AppDomain.CurrentDomain.BaseDirectory + DefineClass.DefaultConverPath,
                    FProj.BookInfoSetting.Title, FProj.BookInfoSetting.Author))
                {
                    FProj.BookInfoSetting.ImageFile = AppDomain.CurrentDomain.BaseDirectory + DefineClass.CovertPathTmp;
                }
            }
            // There is no cover at all, so the build stops with a message.
            if (string.IsNullOrEmpty(FProj.BookInfoSetting.ImageFile))
            {
                PDFUtils.MsgBox(ML.GetText("sNotSelectedCover"));
                FConverting = false;
                UpdateUI();
                return;
            }
                // Unregistered users see a hint, but the build still proceeds.
                if (!FReg)
                {
                    PDFUtils.MsgBox(ML.GetText("sNoRegHint"));
                }
            ConvertFile();
            
            // ConvertFile clears FConverting when the start fails, so the progress window only
            // opens for a build that actually started.
            if (FConverting)
            {
                // Whatever the result, busy is cleared afterwards. A true result also opens the
                // output folder when IsOpenFolder is set.
                if (FrmConvertProgress.ShowConvertProgress(FConvertObj, FProj))
                {
                    if (FProj.BookInfoSetting.IsOpenFolder)
                    {
                        PDFUtils.OpenDir(CommonUnit.iniConfig.ProductConfig.CustomDir);
                    }
                    FConverting = false;
                    UpdateUI();
                }
                else
                {
                    FConverting = false;
                    UpdateUI();
                }
            }             
        }
        #endregion

        #region ListView
        /// <summary>
        /// Leaving the list hides the path tooltip and resets the cursor, which may still be the
        /// hand from a lock image.
        /// </summary>
        private void lstFiles_MouseLeave(object sender,EventArgs e)
        {
            if (ttShowFileName.Active)
            {
                this.ttShowFileName.Hide(lstFiles);
            }
            this.Cursor = Cursors.Default;
        }

        private void lstFiles_ItemMouseHover(object sender, WSListViewItemMouseHoverEventArgs e)
        {
        }

        private void lstFiles_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes the selected chapters unless a rename is open.
            if (e.KeyCode == Keys.Delete)
            {
                if (!FPageEdit)
                {
                    DeleteFile(null, null);
                }
            }
            else if (e.Control && e.KeyCode == Keys.A)
            {
                // Ctrl+A selects every row.
                for (int i = 0; i < lstFiles.Items.Count; i++)
                {
                    lstFiles.Items[i].Selected = true;
                }
            }
        }

        private void lstFiles_Leave(object sender, EventArgs e)
        {
            if (ttShowFileName.Active)
            {
                this.ttShowFileName.Hide(lstFiles);
            }
        }

        private void lstFiles_MouseClick(object sender, MouseEventArgs e)
        {
            MouseClickListviewItem(sender, e);
        }

        /// <summary>
        /// A click on the file-name column starts a rename. A left click on the lock image of a
        /// locked row asks for its password. Anything else closes the edit box and allows dragging
        /// again.
        /// </summary>
        private void MouseClickListviewItem(object sender, MouseEventArgs e)
        {
            // Any click on the list hides the balloon first.
            if (BoollonControl != null && BoollonControl.Visible)
            {
                BoollonControl.Hide();
            }
            WSListViewItem Li = lstFiles.GetItemAt(e.X, e.Y);
            if (Li != null)
            {
                int SubItemIndex = Li.GetSubItemIndexAt(e.X, e.Y);
                // Renames are refused during a build. The flags set here make GetEditControl
                // return edtFile, and Tag tells editFileName which row to update.
                if (SubItemIndex == 1 && !FConverting)
                {
                    FPageEdit = true;
                    IsFirstColumnEdit = false;
                    Li.BeginEditSubItem(SubItemIndex, Li.SubItems[SubItemIndex].Text);
                    edtFile.Tag = Li.Index;
                    IsAllowDrag = false;
                    return;
                }
                Rectangle hideImageBounds = Li.SubItems[0].Bounds;
                Point point = lstFiles.PointToClient(Cursor.Position);
                // Only rows with the locked image respond to a click on the image.
                if (Li.ImageIndex == 0)
                {
                    // Hit-tests the image area: from the item's left edge to the image width,
                    // within the first cell's vertical bounds.
                    if (Li.Position.X + imageList1.ImageSize.Width >= point.X
                        && hideImageBounds.Top < point.Y && hideImageBounds.Bottom > point.Y
                        && !FConverting && e.Button == MouseButtons.Left)
                    {
                        ItemUnLock(Li);
                        return;
                    }
                }
                FPageEdit = false;
                if (edtFile.Visible)
                {
                    edtFile.Visible = false;
                }
            }
            else if (edtFile.Visible)
            {
                edtFile.Visible = false;
            }
            // Reached for any click that neither starts a rename nor opens the password prompt.
            FPageEdit = false;
            IsAllowDrag = true;
        }

        /// <summary>
        /// The icon only switches to unlocked when a correct password was entered.
        /// </summary>
        public void ItemUnLock(WSListViewItem Item)
        {
            // The row's Tag is the chapter's CFileInfo, so unlocking updates the project entry
            // directly.
            CFileInfo Info = (CFileInfo)Item.Tag;
            if (SetUserPasswdUnLock(Info))
            {
                Item.ImageIndex = 1;
            }
        }

        /// <summary>
        /// Asks again until the password unlocks the file; an empty answer (cancel) returns false
        /// and leaves the file locked.
        /// </summary>
        private bool SetUserPasswdUnLock(CFileInfo FileInfo)
        {
            // The prompt shows the source file name.
            string PassWord = FrmPassWord.FileUserPass(Path.GetFileName(FileInfo.Source));
            if (PassWord == "")
                return false;
            FileInfo.UserPassWord = PassWord;
            // The password is stored on the CFileInfo before the converter reads the file again,
            // so the new IsPassLock() result reflects that password.
            FConvertObj.GetFileInfo(FileInfo);
            if (!FileInfo.IsPassLock())
            {
                PDFUtils.MsgBox(ML.GetText("sReInputPass"));
                // Each wrong attempt calls this method again, so only a correct password or a
                // cancel ends the prompts.
                return SetUserPasswdUnLock(FileInfo);
            }
            return true;
        }

        #endregion
        #endregion

        #region Cover
        /// <summary>
        /// issystemcover is true when the current cover is not the bundled default; Delete and
        /// Default are enabled only for such a cover and never during a build.
        /// </summary>
        private void cmConver_Opening(object sender, CancelEventArgs e)
        {
            // Only adding a cover depends on the busy state alone.
            this.tmAddConver.Enabled = !FConverting;
            bool issystemcover = (imgConver.ImageLocation != AppDomain.CurrentDomain.BaseDirectory + DefineClass.DefaultConverPath);
            // Compared with !=, so case matters here, unlike the case-insensitive checks in the
            // build and cover handlers.
            this.tmDeleteConver.Enabled = FConverting || string.IsNullOrEmpty(imgConver.ImageLocation) ? false : issystemcover;
            // Default is also off when the bundled default image is missing.
            this.tmDefaultConver.Enabled = FConverting || !File.Exists(AppDomain.CurrentDomain.BaseDirectory + DefineClass.DefaultConverPath) ? false : issystemcover;
        }

        private void cmConver_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // When the menu closes, the cover hint is hidden only if the pointer is now outside
            // the image.
            Point client_p = this.PointToClient(Cursor.Position);
            if (!imgConver.Bounds.Contains(client_p))
            {
                ttCoverHint.Hide(imgConver);
                IsCoverHintShowed = false;
            }
        }

        #endregion
        #region FormEvent
        private void FrmMainEpub_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (FConvertObj != null)
            {
                // Set before the exit prompt, and not cleared if the user cancels.
                FConvertObj.CloseForm = true;
            }
            // With no chapters, the form closes without asking.
            if (FProj.Files.Count > 0)
            {
                e.Cancel = (MessageBox.Show(ML.GetText("sExitProgram"), iniConfig.ProductConfig.AppTitle,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel);
            }
            // Saves the book settings to the same Temp file that the project-loading code reads at
            // the next start. Nothing is saved when the user cancels the exit prompt.
            if (!e.Cancel)
            {
                string FilePath = CommonUnit.PDFUtils.AddDirChar(Application.StartupPath) + "Temp\\";
                if (!Directory.Exists(FilePath))
                {
                    Directory.CreateDirectory(FilePath);
                }
                string FileName = FilePath + DefineClass.EPUBProjectName;
                CommonUnit.CEpubBookInfoSetting.SaveFile(FileName, FProj.BookInfoSetting);
            }
        }

        /// <summary>
        /// Invalid file-name characters are swallowed by setting KeyChar to 0. The hint shows for
        /// 3000 ms, and the timer then re-enables the file-name tooltip that was turned off here.
        /// </summary>
        private void edtFile_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Characters rejected as typed.
            string sInvalidString = "\\/:?*\"<>|";
            // Positions the hint under the selected row's name cell, so a selected row is assumed.
            WSListViewItem SelectedItem = lstFiles.SelectedItems[0];
            Rectangle rect = SelectedItem.SubItems[1].Bounds;
            if (sInvalidString.Contains(e.KeyChar.ToString()))
            {
                // While the hint is already showing, further invalid keys are still swallowed but
                // do not show it again.
                if (!ttInvalidHint.Active)
                {
                    ttInvalidHint.Active = true;
                    TimCloseHint.Enabled = true;
                    ttShowFileName.Active = false;
                    ttInvalidHint.Show(string.Format(ML.GetText("sInvalidFileNameHint"), DefineClass.InvalidFileChar), lstFiles, rect.X, rect.Bottom, 3000);
                }
                e.KeyChar = (char)0;
                return;
            }
            else
            {
                // A valid key turns the hint off.
                ttInvalidHint.Active = false;
            }
        }

        private void TimCloseHint_Tick(object sender, EventArgs e)
        {
            // One-shot: the tick disables the timer, hides the hint and turns the path tooltip
            // back on.
            TimCloseHint.Enabled = false;
            ttInvalidHint.Active = false;
            ttShowFileName.Active = true;
        }

        private void lstFiles_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // Changing rows turns off the invalid-character hint.
            this.ttInvalidHint.Active = false;
        }

        private void FrmMainEpub_KeyDown(object sender, KeyEventArgs e)
        {
            //User pressed ESC key    
            if (e.KeyValue == (char)Keys.Escape)
            {
                this.Close();
            }
            else if (e.KeyValue == (char)Keys.F1)
            {
                PDFUtils.OpenHelp();
            }
            else if (e.KeyValue == (char)Keys.F12)
            {
                // F12 opens the log file in the Log folder under the application directory.
                PDFUtils.OpenFile(AppDomain.CurrentDomain.BaseDirectory + @"\Log\Log.txt", false);
            }
        }

        private void FrmMainEpub_Shown(object sender, EventArgs e)
        {
            // A separate STA thread lets the form finish showing before the update check and
            // converter setup run, and both are then invoked back onto the UI thread.
            System.Threading.Thread Ti = new System.Threading.Thread(new System.Threading.ThreadStart(InitConverterAndLiveupdate));
            // The worker is an STA thread; both calls it makes are invoked back onto the UI
            // thread.
            Ti.SetApartmentState(System.Threading.ApartmentState.STA);
            Ti.Start();

            // When the startup option is on, a modal "New Book" settings dialog owned by this form
            // opens. Otherwise focus goes to Add Files.
            if (iniConfig.ProductConfig.IsShowStartUp)
            {
                FrmBookInfoSetting Fbs = new FrmBookInfoSetting(FProj);
                Fbs.Text = "New Book";
                Fbs.Owner = this;
                Fbs.ShowDialog();
            }
            else if(this.btnAddFiles.CanFocus)
            {
                this.btnAddFiles.Focus();
            }
        }

        private void imgConver_MouseLeave(object sender, EventArgs e)
        {  
            // The hint is hidden only when the pointer is really outside the image, measured in
            // form coordinates.
            Point client_p = this.PointToClient(Cursor.Position);
            if (!imgConver.Bounds.Contains(client_p))
            {
                ttCoverHint.Hide(imgConver);
                IsCoverHintShowed = false;
            }
        }

        private void imgConver_MouseMove(object sender, MouseEventArgs e)
        {
            // Shown once per visit, at a sixth of the width and half the height. For a 363 by 515
            // image, that is (60, 257).
            if (IsShowCoverHint && !IsCoverHintShowed)
            {
                Point point1 = new Point(imgConver.Width / 6, imgConver.Height / 2);
                ttCoverHint.Show(ML.GetText("sChangeCoverHint"), imgConver, point1.X, point1.Y);
                IsCoverHintShowed = true;
            }
        }

        private void imgConver_Click(object sender, EventArgs e)
        {
            // Clicking the cover gives it focus when it can take focus.
            if (!imgConver.Focused && imgConver.CanFocus)
            {
                imgConver.Focus();
            }
        }

        private void cmHelp_Opening(object sender, CancelEventArgs e)
        {
            if (!iniConfig.ProductConfig.SupportUpdate)
            {
                // Hides Update when updates are not supported.
                tmUpdate.Visible = false;
            }
        }
        #endregion

        private void imgConver_DoubleClick(object sender, EventArgs e)
        {
            // After the dialog, an empty or default cover turns the hint back on; a custom cover
            // turns it off.
            ChangeConverImage();
            string DefalutCover = AppDomain.CurrentDomain.BaseDirectory + DefineClass.DefaultConverPath;
            if (string.IsNullOrEmpty(imgConver.ImageLocation))
            {
                IsShowCoverHint = true;
                IsCoverHintShowed = false;
            }
            else if (string.Compare(imgConver.ImageLocation, DefalutCover, true) == 0)
            {
                IsShowCoverHint = true;
                IsCoverHintShowed = false;
            }
            else
            {
                IsShowCoverHint = false;
            }
        }

        private void ChangeConverImage()
        {
            OpenFileDialog OpenConver = new OpenFileDialog();
            // The dialog offers only common image types.
            OpenConver.Filter = "All Image File(*.jpg, *.jpeg, *.png, *.bmp, *.gif, *.tiff, *.tif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tiff;*.tif";
            if (OpenConver.ShowDialog() == DialogResult.OK)
            {
                if (!File.Exists(OpenConver.FileName))
                    return;
                // The extension must also be found, as a substring, in DefineClass.ImageExtName.
                if (DefineClass.ImageExtName.IndexOf(Path.GetExtension(OpenConver.FileName).ToLower()) < 0)
                    return;
                try
                {
                    // Read from memory, so the file is not kept locked; the image it replaces is
                    // released.
                    Image OldImage = this.imgConver.Image;
                    // The new image is set before the old one is disposed, so the control never
                    // holds a disposed image.
                    this.imgConver.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(OpenConver.FileName)));
                    if (OldImage != null)
                        OldImage.Dispose();
                    imgConver.ImageLocation = OpenConver.FileName;
                    // The cover path is stored in both the control and the book settings, which
                    // the build reads.
                    FProj.BookInfoSetting.ImageFile = OpenConver.FileName;
                }
                catch
                {
                    // An image that fails to load gets the same not-readable message used for
                    // chapters.
                    PDFUtils.MsgBox(string.Format(ML.GetText("sNotPdfFile"), OpenConver.FileName));
                    return;
                }
            }
        }

        /// <summary>
        /// Returning IntPtr.Zero gives no custom editor, so only the file-name column uses edtFile.
        /// </summary>
        private void lstFiles_GetEditControl(Object sender, out IntPtr editHandle)
        {
            if (!IsFirstColumnEdit)
            {
                // The box is parented to the list so it can be placed over the cell.
                edtFile.Parent = lstFiles;
                editHandle = edtFile.Handle;
            }
            else
            {
                editHandle = IntPtr.Zero;
            }
        }

        private void lstFiles_MouseDown(Object sender, MouseEventArgs e)
        {
            WSListViewItem Li = lstFiles.GetItemAt(e.X, e.Y);
            // A press on empty list space hides the rename box.
            if (Li == null && edtFile.Visible)
            {
                edtFile.Visible = false;
            }
        }

        private void FrmMainEpub_Load(object sender, EventArgs e)
        {
            if (FReg)
            {
                Text = iniConfig.ProductConfig.AppTitle;
            }
            else
            {
                // Unregistered copies get the Unregistered suffix in the title.
                Text = iniConfig.ProductConfig.AppTitle + DefineClass.Unregistered;
            }
            // Shrinks the form by 28 pixels after load.
            base.Height -= 28;
        }

        /// <summary>
        /// Unlike the double-click handler, an empty location here turns the hint off.
        /// </summary>
        private void tmAddConver_Click(object sender, EventArgs e)
        {
            ChangeConverImage();
            string DefalutCover = AppDomain.CurrentDomain.BaseDirectory + DefineClass.DefaultConverPath;
            if (string.Compare(imgConver.ImageLocation, DefalutCover, true) == 0)
            {
                IsShowCoverHint = true;
                IsCoverHintShowed = false;
            }
            else
            {
                IsShowCoverHint = false;
            }            
        }

        private void tmDeleteConver_Click(object sender, EventArgs e)
        {
            // With ImageFile empty, the build draws a cover from the default image.
            imgConver.Image = null;
            imgConver.ImageLocation = String.Empty;
            FProj.BookInfoSetting.ImageFile = String.Empty;
            IsShowCoverHint = true;
        }

        private void SetDefaultConver()
        {
            string DefalutCover = AppDomain.CurrentDomain.BaseDirectory + DefineClass.DefaultConverPath;
            // If the default image file is missing, the cover and ImageFile are left unchanged.
            if (File.Exists(DefalutCover))
            {
                Image OldImage = imgConver.Image;
                imgConver.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(DefalutCover)));
                if (OldImage != null)
                    OldImage.Dispose();
                imgConver.ImageLocation = DefalutCover;
                FProj.BookInfoSetting.ImageFile = DefalutCover;
            }
        }

        private void tmDefaultConver_Click(object sender, EventArgs e)
        {
            SetDefaultConver();
            IsShowCoverHint = true;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // The help menu drops down from the button's bottom-left corner.
            Point point = new Point(btnHelp.Left, btnHelp.Bottom);            
            cmHelp.Show(this.PointToScreen(point));
        }

        private void btnAddFiles_Click(object sender, EventArgs e)
        {
            MenuAddFiles(null, null);
        }

        private void btnSetting_Click(object sender, EventArgs e)
        {
            // Opens the book settings dialog for FProj.
            FrmBookInfoSetting.ShowBookInfoSettingForm(FProj);
        }

        #region listview mouse event
        /// <summary>
        /// Over a locked row's image, the cursor becomes a hand and the path tooltip is hidden.
        /// Over the name column, the full source path is shown, wrapped at 60 characters, and only
        /// re-shown when the text changes.
        /// </summary>
        private void lstFiles_MouseMove(object sender, MouseEventArgs e)
        {
            // The cursor position is taken in list coordinates for the bounds tests, while the
            // item lookup uses the event's X and Y.
            Point point = lstFiles.PointToClient(Cursor.Position);
            WSListViewItem temItem = lstFiles.GetItemAt(e.X, e.Y);
            if (temItem != null)
            {
                // During a drag, the row under the pointer becomes the drop target, and focus
                // follows it as a visual cue.
                if (IsAllowDrag && DragItem != null)
                {
                    SelectItem = temItem;
                    if (IsDrag)
                    {
                        lstFiles.FocusedItem = SelectItem;
                    }
                }
                Rectangle hideImageBounds = temItem.SubItems[0].Bounds;
                Rectangle otherBounds = temItem.SubItems[1].Bounds;
                if (temItem.ImageIndex == 0)
                {
                    if (temItem.Position.X + imageList1.ImageSize.Width >= point.X
                        && hideImageBounds.Top < point.Y && hideImageBounds.Bottom > point.Y)
                    {
                        Cursor = Cursors.Hand;
                        ttShowFileName.Hide(lstFiles);
                        return;
                    }
                }
                if (otherBounds.Contains(point))
                {
                    string showString = ((CFileInfo)temItem.Tag).Source;
                    string temString = PDFUtils.MultiShowStr(showString, 60);
                    // Tag caches the text last shown, compared without case, so the tooltip is not
                    // shown again on every move.
                    if (ttShowFileName.Tag == null || string.Compare(ttShowFileName.Tag.ToString(), temString, true) != 0)
                    {
                        ttShowFileName.Show(temString, lstFiles, otherBounds.X + 3, otherBounds.Bottom + 3);
                        ttShowFileName.Tag = temString;
                    }
                }
                else
                {
                    // Clearing Tag lets the same path show again on the next visit to the cell.
                    ttShowFileName.Tag = null;
                    ttShowFileName.Hide(lstFiles);
                }
                Cursor = Cursors.Default;
            }
            else
            {
                ttShowFileName.Tag = null;
                ttShowFileName.Hide(lstFiles);
                Cursor = Cursors.Default;
            }
        }        

        /// <summary>
        /// Commits any open rename before the menu opens. Move and Unlock need exactly one selected
        /// row, and nothing that edits the list is enabled during a build.
        /// </summary>
        private void cmFileList_Opening(object sender, CancelEventArgs e)
        {
            this.lstFiles.DismissCustomEdit(true);
            tmAdd.Enabled = !FConverting;
            tmRemove.Enabled = !FConverting && !(lstFiles.SelectedItems.Count < 1);
            tmClear.Enabled = !FConverting && (lstFiles.Items.Count > 0);
            // For example, with 3 rows and the third selected, MoveDown is off and MoveUp is on.
            tmMoveDown.Enabled = lstFiles.Items.Count > 1 && lstFiles.SelectedIndex < lstFiles.Items.Count - 1
                && lstFiles.SelectedItems.Count == 1 && !FConverting;
            tmMoveUp.Enabled = lstFiles.SelectedIndex > 0
                && lstFiles.SelectedItems.Count == 1 && !FConverting && lstFiles.Items.Count > 1;
            // Short-circuit order matters: with no single selection, the cast on
            // Items[SelectedIndex] is never reached.
            tmUnlock.Enabled = !FConverting && lstFiles.SelectedItems.Count == 1 && !((CFileInfo)lstFiles.Items[lstFiles.SelectedIndex].Tag).IsPassLock();
            tmOpenPDF.Enabled = lstFiles.SelectedItems.Count == 1;
        }
        private void tmRegister_Click(object sender, EventArgs e)
        {
            // The title changes to show the registration result.
            FReg = FrmReg.CheckReg(this, false, true);
            if (FReg)
            {
                Text = iniConfig.ProductConfig.AppTitle;
            }
            else
            {
                Text = iniConfig.ProductConfig.AppTitle + DefineClass.Unregistered;
            }
        }

        private void lstFiles_DragDrop(Object sender, DragEventArgs e)
        {
            // Dropped file paths go through the same extension and limit rules as the dialog.
            string[] FileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
            SetFileExtension(FileNames);
        }

        private void lstFiles_DragEnter(Object sender, DragEventArgs e)
        {
            // Only file drops are accepted; anything else shows the no-drop effect.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void lstFiles_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // A drag starts only with a single row selected, no build running and no rename open.
            if (lstFiles.SelectedItems.Count != 1 || FConverting)
                return;
            if (!IsAllowDrag)
                return;
            DragItem = (WSListViewItem)e.Item;
            IsDrag = true;
        }

        /// <summary>
        /// Completes a drag reorder. The dragged item is removed at i and inserted at j in both the
        /// list and FProj.Files, so they stay in step.
        /// </summary>
        private void lstFiles_MouseUp(Object sender, MouseEventArgs e)
        {
            // Drag flags are reset first, whatever happens below.
            IsDrag = false;
            IsAllowDrag = true;
            if (SelectItem != null)
            {
                if (DragItem != null)
                {
                    // Dropping on the same row does nothing.
                    if (SelectItem.Index != DragItem.Index && DragItem != null)
                    {
                        int i = lstFiles.Items.IndexOf(DragItem);
                        int j = lstFiles.Items.IndexOf(SelectItem);
                        WSListViewItem objDragItem = (WSListViewItem)DragItem.Clone();
                        // Removing first and then inserting at j puts the item after the target
                        // when moving down and before it when moving up. For example, A B C D with
                        // A dropped on C gives B C A D, and with D dropped on B gives A D B C.
                        lstFiles.Items.RemoveAt(i);
                        FProj.Files.RemoveAt(i);
                        if (i > j)
                        {
                            FProj.Files.Insert(j, (CFileInfo)DragItem.Tag);
                            lstFiles.Items.Insert(j, objDragItem);
                        }
                        else
                        {
                            FProj.Files.Insert(j, (CFileInfo)DragItem.Tag);
                            lstFiles.Items.Insert(j, objDragItem);
                        }
                        // Row i now holds a different item, so it is cleared and only j is
                        // selected and focused.
                        lstFiles.Items[i].Selected = false;
                        lstFiles.Items[i].Focused = false;
                        lstFiles.Items[j].Selected = true;
                        lstFiles.FocusIndex = j;
                        objDragItem = null;
                        // Labels are renumbered to match the new order.
                        UpdateNum();
                    }
                    this.Cursor = Cursors.Default;
                }
            }
            DragItem = null;
            SelectItem = null;
            // An open rename box gets focus back after the mouse-up.
            if (edtFile.Visible)
            {
                edtFile.Focus();
            }
        }
        #endregion
        #region Help
        //刷新ListView的顺序编号
        private void UpdateNum()
        {
            // Only the labels change; the rows and their Tags stay as they are.
            lstFiles.BeginUpdate();
            for (int i = 0; i < lstFiles.Items.Count; i++)
            {
                lstFiles.Items[i].Text = "Chapter " + (i + 1).ToString();
            }
            lstFiles.EndUpdate();
        }
        #endregion

        /// <summary>
        /// The product configuration is saved and the end of the session logged each time the form
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only when disposing is true; the saving and
            // logging below happen in either case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (CommonUnit.iniConfig.ProductConfig != null)
            {
                CommonUnit.iniConfig.ProductConfig.SaveData();
            }
            // Writes an end-of-session line with the app title, then an empty line as a separator.
            CommonUnit.CHeapLog.HeapLog.Log(string.Format("-------------------{0} End.------------------------", CommonUnit.iniConfig.ProductConfig.AppTitle));
            CommonUnit.CHeapLog.HeapLog.Log("");
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds and lays out the controls and wires most events. Image index 0 is keyed "Lock"
        /// and 1 "Unlock", which the row icons and hit tests rely on. The constructor calls it
        /// before Init, which uses these controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMainEpub));
            this.btnAddFiles = new WUL.Forms.WSButton();
            this.lstFiles = new WUL.Forms.WSListView();
            this.chChapter = new WUL.Forms.WSColumnHeader();
            this.chFileName = new WUL.Forms.WSColumnHeader();
            this.cmFileList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tmAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.tmRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.tmClear = new System.Windows.Forms.ToolStripMenuItem();
            this.tmMoveUp = new System.Windows.Forms.ToolStripMenuItem();
            this.tmMoveDown = new System.Windows.Forms.ToolStripMenuItem();
            this.tmUnlock = new System.Windows.Forms.ToolStripMenuItem();
            this.tmOpenPDF = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnSetting = new WUL.Forms.WSButton();
            this.edtFile = new WUL.Forms.WSEdit();
            this.btnBuilder = new WUL.Forms.WSButton();
            this.cmConver = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tmAddConver = new System.Windows.Forms.ToolStripMenuItem();
            this.tmDeleteConver = new System.Windows.Forms.ToolStripMenuItem();
            this.tmDefaultConver = new System.Windows.Forms.ToolStripMenuItem();
            this.cmHelp = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tmHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.tmProductPage = new System.Windows.Forms.ToolStripMenuItem();
            this.tmPurchase = new System.Windows.Forms.ToolStripMenuItem();
            this.tmSupport = new System.Windows.Forms.ToolStripMenuItem();
            this.tmContact = new System.Windows.Forms.ToolStripMenuItem();
            this.tmUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.tmAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.tmRegister = new System.Windows.Forms.ToolStripMenuItem();
            this.TimReg = new System.Windows.Forms.Timer(this.components);
            this.ttShowFileName = new System.Windows.Forms.ToolTip(this.components);
            this.wsSkinImageList1 = new WUL.Forms.WSSkinImageList();
            this.btnHelp = new WUL.Forms.WSButton();
            this.ttInvalidHint = new System.Windows.Forms.ToolTip(this.components);
            this.TimCloseHint = new System.Windows.Forms.Timer(this.components);
            this.ttCoverHint = new System.Windows.Forms.ToolTip(this.components);
            this.imgConver = new WUL.Forms.WSSkinImage();
            this.cmFileList.SuspendLayout();
            this.cmConver.SuspendLayout();
            this.cmHelp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgConver)).BeginInit();
            this.SuspendLayout();
            // 
            // btnAddFiles
            // 
            this.btnAddFiles.BackColor = System.Drawing.Color.Transparent;
            this.btnAddFiles.BackgroundSkin = "btnAddFile";
            this.btnAddFiles.GlyphSkin = "";
            this.btnAddFiles.Location = new System.Drawing.Point(446, 38);
            this.btnAddFiles.Name = "btnAddFiles";
            this.btnAddFiles.Size = new System.Drawing.Size(95, 22);
            this.btnAddFiles.TabIndex = 0;
            this.btnAddFiles.UseVisualStyleBackColor = true;
            this.btnAddFiles.Click += new System.EventHandler(this.btnAddFiles_Click);
            // 
            // lstFiles
            // 
            this.lstFiles.AllowDrop = true;
            this.lstFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lstFiles.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lstFiles.Columns.AddRange(new WUL.Forms.WSColumnHeader[] {
            this.chChapter,
            this.chFileName});
            this.lstFiles.ContextMenuStrip = this.cmFileList;
            this.lstFiles.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstFiles.FullRowSelect = true;
            this.lstFiles.GridLines = true;
            this.lstFiles.HeaderHeight = 0;
            this.lstFiles.HeaderSkin = "Head";
            this.lstFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstFiles.Location = new System.Drawing.Point(446, 127);
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Size = new System.Drawing.Size(323, 248);
            this.lstFiles.SmallImageList = this.imageList1;
            this.lstFiles.TabIndex = 5;
            this.lstFiles.TileSize = new System.Drawing.Size(0, 0);
            this.lstFiles.View = System.Windows.Forms.View.Details;
            this.lstFiles.GetEditControl += new WUL.Forms.WSGetEditControlEventHandler(this.lstFiles_GetEditControl);
            this.lstFiles.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstFiles_MouseClick);
            this.lstFiles.ItemMouseHover += new WUL.Forms.WSListViewItemMouseHoverEventHandler(this.lstFiles_ItemMouseHover);
            this.lstFiles.SelectedIndexChanged += new System.EventHandler(this.lstFiles_SelectedIndexChanged);
            this.lstFiles.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstFiles_MouseUp);
            this.lstFiles.Leave += new System.EventHandler(this.lstFiles_Leave);
            this.lstFiles.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstFiles_DragDrop);
            this.lstFiles.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstFiles_MouseMove);
            this.lstFiles.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstFiles_MouseDown);
            this.lstFiles.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstFiles_DragEnter);
            this.lstFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstFiles_KeyDown);
            this.lstFiles.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lstFiles_ItemDrag);
            this.lstFiles.MouseLeave += new System.EventHandler(this.lstFiles_MouseLeave);
            // 
            // chChapter
            // 
            this.chChapter.DisplayIndex = 0;
            this.chChapter.Name = "chChapter";
            this.chChapter.Text = "Item";
            this.chChapter.Width = 100;
            // 
            // chFileName
            // 
            this.chFileName.DisplayIndex = 1;
            this.chFileName.Name = "chFileName";
            this.chFileName.Text = "FileName";
            this.chFileName.Width = 202;
            // 
            // cmFileList
            // 
            this.cmFileList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tmAdd,
            this.tmRemove,
            this.tmClear,
            this.tmMoveUp,
            this.tmMoveDown,
            this.tmUnlock,
            this.tmOpenPDF});
            this.cmFileList.Name = "cmFileList";
            this.cmFileList.Size = new System.Drawing.Size(119, 158);
            this.cmFileList.Opening += new System.ComponentModel.CancelEventHandler(this.cmFileList_Opening);
            // 
            // tmAdd
            // 
            this.tmAdd.Name = "tmAdd";
            this.tmAdd.Size = new System.Drawing.Size(118, 22);
            this.tmAdd.Text = "Add";
            // 
            // tmRemove
            // 
            this.tmRemove.Name = "tmRemove";
            this.tmRemove.Size = new System.Drawing.Size(118, 22);
            this.tmRemove.Text = "Remove";
            // 
            // tmClear
            // 
            this.tmClear.Name = "tmClear";
            this.tmClear.Size = new System.Drawing.Size(118, 22);
            this.tmClear.Text = "Clear";
            // 
            // tmMoveUp
            // 
            this.tmMoveUp.Name = "tmMoveUp";
            this.tmMoveUp.Size = new System.Drawing.Size(118, 22);
            this.tmMoveUp.Text = "MoveUp";
            // 
            // tmMoveDown
            // 
            this.tmMoveDown.Name = "tmMoveDown";
            this.tmMoveDown.Size = new System.Drawing.Size(118, 22);
            this.tmMoveDown.Text = "MoveDown";
            // 
            // tmUnlock
            // 
            this.tmUnlock.Name = "tmUnlock";
            this.tmUnlock.Size = new System.Drawing.Size(118, 22);
            this.tmUnlock.Text = "Unlock";
            // 
            // tmOpenPDF
            // 
            this.tmOpenPDF.Name = "tmOpenPDF";
            this.tmOpenPDF.Size = new System.Drawing.Size(118, 22);
            this.tmOpenPDF.Text = "Open PDF";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Lock");
            this.imageList1.Images.SetKeyName(1, "Unlock");
            // 
            // btnSetting
            // 
            this.btnSetting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSetting.BackColor = System.Drawing.Color.Transparent;
            this.btnSetting.BackgroundSkin = "btnSetting";
            this.btnSetting.GlyphSkin = "";
            this.btnSetting.HideFocusCues = true;
            this.btnSetting.Location = new System.Drawing.Point(669, 532);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new System.Drawing.Size(32, 33);
            this.btnSetting.TabIndex = 2;
            this.btnSetting.UseVisualStyleBackColor = true;
            this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // edtFile
            // 
            this.edtFile.Location = new System.Drawing.Point(548, 381);
            this.edtFile.Name = "edtFile";
            this.edtFile.Size = new System.Drawing.Size(203, 23);
            this.edtFile.TabIndex = 3;
            this.edtFile.Visible = false;
            this.edtFile.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edtFile_KeyPress);
            // 
            // btnBuilder
            // 
            this.btnBuilder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBuilder.BackColor = System.Drawing.Color.Transparent;
            this.btnBuilder.BackgroundSkin = "btnConvert";
            this.btnBuilder.GlyphSkin = "";
            this.btnBuilder.HideFocusCues = true;
            this.btnBuilder.Location = new System.Drawing.Point(701, 491);
            this.btnBuilder.Name = "btnBuilder";
            this.btnBuilder.Size = new System.Drawing.Size(74, 74);
            this.btnBuilder.TabIndex = 2;
            this.btnBuilder.UseVisualStyleBackColor = true;
            this.btnBuilder.Click += new System.EventHandler(this.btnBuilder_Click);
            // 
            // cmConver
            // 
            this.cmConver.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tmAddConver,
            this.tmDeleteConver,
            this.tmDefaultConver});
            this.cmConver.Name = "cmConver";
            this.cmConver.Size = new System.Drawing.Size(155, 70);
            this.cmConver.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.cmConver_Closed);
            this.cmConver.Opening += new System.ComponentModel.CancelEventHandler(this.cmConver_Opening);
            // 
            // tmAddConver
            // 
            this.tmAddConver.Name = "tmAddConver";
            this.tmAddConver.Size = new System.Drawing.Size(154, 22);
            this.tmAddConver.Text = "Add a conver";
            this.tmAddConver.Click += new System.EventHandler(this.tmAddConver_Click);
            // 
            // tmDeleteConver
            // 
            this.tmDeleteConver.Name = "tmDeleteConver";
            this.tmDeleteConver.Size = new System.Drawing.Size(154, 22);
            this.tmDeleteConver.Text = "Delete conver";
            this.tmDeleteConver.Click += new System.EventHandler(this.tmDeleteConver_Click);
            // 
            // tmDefaultConver
            // 
            this.tmDefaultConver.Name = "tmDefaultConver";
            this.tmDefaultConver.Size = new System.Drawing.Size(154, 22);
            this.tmDefaultConver.Text = "Default conver";
            this.tmDefaultConver.Click += new System.EventHandler(this.tmDefaultConver_Click);
            // 
            // cmHelp
            // 
            this.cmHelp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tmHelp,
            this.tmProductPage,
            this.tmPurchase,
            this.tmSupport,
            this.tmContact,
            this.tmUpdate,
            this.tmAbout,
            this.tmRegister});
            this.cmHelp.Name = "cmHelp";
            this.cmHelp.Size = new System.Drawing.Size(215, 180);
            this.cmHelp.Text = "Help";
            this.cmHelp.Opening += new System.ComponentModel.CancelEventHandler(this.cmHelp_Opening);
            // 
            // tmHelp
            // 
            this.tmHelp.Name = "tmHelp";
            this.tmHelp.Size = new System.Drawing.Size(214, 22);
            this.tmHelp.Text = "Help";
            this.tmHelp.Click += new System.EventHandler(this.tmHelp_Click);
            // 
            // tmProductPage
            // 
            this.tmProductPage.Name = "tmProductPage";
            this.tmProductPage.Size = new System.Drawing.Size(214, 22);
            this.tmProductPage.Text = "Product Page";
            this.tmProductPage.Click += new System.EventHandler(this.tmProductPage_Click);
            // 
            // tmPurchase
            // 
            this.tmPurchase.Name = "tmPurchase";
            this.tmPurchase.Size = new System.Drawing.Size(214, 22);
            this.tmPurchase.Text = "Purchase";
            this.tmPurchase.Click += new System.EventHandler(this.tmPurchase_Click);
            // 
            // tmSupport
            // 
            this.tmSupport.Name = "tmSupport";
            this.tmSupport.Size = new System.Drawing.Size(214, 22);
            this.tmSupport.Text = "Support Center";
            this.tmSupport.Click += new System.EventHandler(this.tmSupport_Click);
            // 
            // tmContact
            // 
            this.tmContact.Name = "tmContact";
            this.tmContact.Size = new System.Drawing.Size(214, 22);
            this.tmContact.Text = "Contact Customer Service";
            this.tmContact.Click += new System.EventHandler(this.tmContact_Click);
            // 
            // tmUpdate
            // 
            this.tmUpdate.Name = "tmUpdate";
            this.tmUpdate.Size = new System.Drawing.Size(214, 22);
            this.tmUpdate.Text = "Online Update";
            this.tmUpdate.Click += new System.EventHandler(this.tmUpdate_Click);
            // 
            // tmAbout
            // 
            this.tmAbout.Name = "tmAbout";
            this.tmAbout.Size = new System.Drawing.Size(214, 22);
            this.tmAbout.Text = "About";
            this.tmAbout.Click += new System.EventHandler(this.tmAbout_Click);
            // 
            // tmRegister
            // 
            this.tmRegister.Name = "tmRegister";
            this.tmRegister.Size = new System.Drawing.Size(214, 22);
            this.tmRegister.Text = "Register";
            this.tmRegister.Click += new System.EventHandler(this.tmRegister_Click);
            // 
            // TimReg
            // 
            this.TimReg.Interval = 500;
            this.TimReg.Tick += new System.EventHandler(this.TimReg_Tick);
            // 
            // ttShowFileName
            // 
            this.ttShowFileName.UseAnimation = false;
            // 
            // wsSkinImageList1
            // 
            this.wsSkinImageList1.ImageList = this.imageList1;
            this.wsSkinImageList1.SkinName = "ImageList";
            // 
            // btnHelp
            // 
            this.btnHelp.BackColor = System.Drawing.Color.Transparent;
            this.btnHelp.BackgroundSkin = "btnHelp";
            this.btnHelp.GlyphSkin = "";
            this.btnHelp.HideFocusCues = true;
            this.btnHelp.Location = new System.Drawing.Point(681, 0);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(37, 17);
            this.btnHelp.TabIndex = 4;
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // ttInvalidHint
            // 
            this.ttInvalidHint.Active = false;
            this.ttInvalidHint.AutoPopDelay = 500;
            this.ttInvalidHint.InitialDelay = 500;
            this.ttInvalidHint.ReshowDelay = 100;
            this.ttInvalidHint.UseAnimation = false;
            // 
            // TimCloseHint
            // 
            this.TimCloseHint.Interval = 3000;
            this.TimCloseHint.Tick += new System.EventHandler(this.TimCloseHint_Tick);
            // 
            // ttCoverHint
            // 
            this.ttCoverHint.AutoPopDelay = 500;
            this.ttCoverHint.InitialDelay = 500;
            this.ttCoverHint.ReshowDelay = 100;
            this.ttCoverHint.UseAnimation = false;
            // 
            // imgConver
            // 
            this.imgConver.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.imgConver.BackColor = System.Drawing.Color.Transparent;
            this.imgConver.ContextMenuStrip = this.cmConver;
            this.imgConver.Cursor = System.Windows.Forms.Cursors.Default;
            this.imgConver.Location = new System.Drawing.Point(20, 42);
            this.imgConver.Name = "imgConver";
            this.imgConver.Size = new System.Drawing.Size(363, 515);
            this.imgConver.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgConver.SkinName = "";
            this.imgConver.TabIndex = 0;
            this.imgConver.TabStop = false;
            this.imgConver.DoubleClick += new System.EventHandler(this.imgConver_DoubleClick);
            this.imgConver.MouseLeave += new System.EventHandler(this.imgConver_MouseLeave);
            this.imgConver.MouseMove += new System.Windows.Forms.MouseEventHandler(this.imgConver_MouseMove);
            this.imgConver.Click += new System.EventHandler(this.imgConver_Click);
            // 
            // FrmMainEpub
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(797, 579);
            this.Controls.Add(this.btnAddFiles);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnSetting);
            this.Controls.Add(this.btnBuilder);
            this.Controls.Add(this.lstFiles);
            this.Controls.Add(this.imgConver);
            this.Controls.Add(this.edtFile);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.FullSkin = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FrmMainEpub";
            this.SkinName = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FrmMainEpub";
            this.Load += new System.EventHandler(this.FrmMainEpub_Load);
            this.Shown += new System.EventHandler(this.FrmMainEpub_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMainEpub_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmMainEpub_KeyDown);
            this.cmFileList.ResumeLayout(false);
            this.cmConver.ResumeLayout(false);
            this.cmHelp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgConver)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
