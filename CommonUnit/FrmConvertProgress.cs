/*
 * Shows a modal progress dialog for a running EPUB conversion and turns the converter's progress
 * events into UI updates. The converter raises OnProgress and VirtualProgress, possibly on another
 * thread. MsgProgress and MsgVirtualProgress send each message type to a handler, going through
 * Invoke when they are called off the UI thread. FConverting is the shared state: it is true from
 * construction until the build finishes, fails or is cancelled, and while it is true any attempt
 * to close the form asks the user to confirm cancelling. When the build finishes, the dialog
 * either swaps to a panel asking whether to open the target folder or closes itself with OK, and
 * ShowConvertProgress treats OK as success.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WSHeapLogLib;
using System.IO;

namespace CommonUnit
{
    public partial class FrmConvertProgress : WUL.Forms.SkinForm
    {
        public delegate void SetButtonEnabled(bool value);
        public delegate void SetProgressbarValue(int value);
        public delegate void SetLabelText(string text);
        /// <summary>
        /// Matches the (WParam, LParam) pair carried by converter messages, so the four fields
        /// below can be passed to Invoke with those two ints as arguments.
        /// </summary>
        public delegate void ProgressSchedule(int WParam, int LParam);
        /// <summary>
        /// These delegates are the Invoke targets used when a converter message arrives off the UI
        /// thread. SetDelegateProgress binds each one to its Msg handler.
        /// </summary>
        public ProgressSchedule lProgressFinish;
        public ProgressSchedule lProgressProc;
        public ProgressSchedule lPFileError;
        public ProgressSchedule lPFinishProc;

        public SetLabelText SetConvertFileText;
        public CEpubBookInfoConverter FConvert { get; set; }
        public CEpubBuilderProj FProj { get; set; }      
        /// <summary>
        /// True while a build is running. FrmConvertProgress_FormClosing reads it to decide whether
        /// closing must first cancel the conversion. It is cleared on finish, on error and on a
        /// confirmed cancel.
        /// </summary>
        public bool FConverting;
        /// <summary>
        /// 构造函数
        /// </summary>
        public FrmConvertProgress(CEpubBookInfoConverter convert,CEpubBuilderProj proj)
        {
            InitializeComponent();
            FProj = proj;
            FConvert = convert;
            // Reading Handle creates the window handle if it does not exist yet and passes it to
            // the converter. This needs InitializeComponent to have run first.
            FConvert.MsgHandle = this.Handle;
            // Init reads FConvert and FProj, so both must be assigned before this call.
            Init();
            FConverting = true;
        }

        /// <summary>
        /// 初始化每次转换的控件显示
        /// </summary>
        public void Init()
        {
            this.Text = iniConfig.ProductConfig.AppTitle;
            SetDelegateProgress();

            // Each call of Init adds another subscription. The constructor calls Init once, and
            // FrmConvertProgress_FormClosing removes one subscription of each handler.
            FConvert.OnProgress += new ProegressEvenHandle(MsgProgress);
            FConvert.VirtualProgress += new ProegressEvenHandle(MsgVirtualProgress);
            this.Icon = new Icon(Application.StartupPath + DefineClass.AppIcon);
            // Prepares the finish text in advance, with the output file name shortened to 20
            // characters by PDFUtils.TrunStr.
            lblFileName.Text = string.Format(WUL.Localization.ML.GetText("sConvertFinished"), PDFUtils.TrunStr(Path.GetFileName(FProj.BookInfoSetting.OutFile), 20));

        }
        /// <summary>
        /// 设定代理的数值
        /// </summary>
        public void SetDelegateProgress()
        {
            this.lProgressFinish += new ProgressSchedule(this.MsgFinish);
            this.lProgressProc += new ProgressSchedule(this.MsgProc);
            this.lPFileError += new ProgressSchedule(this.MsgError);
            this.lPFinishProc += new ProgressSchedule(this.MsgFinishProc);
            this.SetConvertFileText += new SetLabelText(this.SetNoteFileName);           
        }

        //设置提示的文件名
        private void SetNoteFileName(String text)
        {
            lblNote.Text = string.Format(WUL.Localization.ML.GetText("sConvertedFilename"), text);
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        /// <returns>如果转换成功返回真</returns>
        public static bool ShowConvertProgress(CEpubBookInfoConverter convert, CEpubBuilderProj proj)
        {
            // The using block disposes the form after ShowDialog returns. Only an OK result counts
            // as success; that result is set by btnYes, btnLater or the automatic close in
            // MsgFinish. A cancel or an error therefore yields false.
            using (FrmConvertProgress frmProg = new FrmConvertProgress(convert, proj))
            {
                return frmProg.ShowDialog() == DialogResult.OK;
            }
        }

        private bool CancelConvert()
        {
            // Pauses the converter while the question box is open, so no progress arrives during
            // the prompt. Answering No resumes it.
            FConvert.Pause();
            bool isCel = (MessageBox.Show(WUL.Localization.ML.GetText("sCancelBuild"), iniConfig.ProductConfig.AppTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                == DialogResult.Yes);
            
            if (isCel) 
            {
                FConvert.Stop();
                // FConverting is cleared before returning, so the close that follows does not ask
                // again.
                FConverting = false;
                return true;
            }
            else
                FConvert.Resume();
            return false;
        }


        
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult to Cancel closes the modal form, and FConverting is already
            // false, so FormClosing lets the close through. If the user declines, DialogResult
            // None keeps the dialog open.
            if (CancelConvert())
            {
                DialogResult = DialogResult.Cancel;
                return;
            }
            DialogResult = DialogResult.None;
        }

        private void MsgFinish(int WParam,int LParam)
        {
            // An LParam of 1 or more marks the end of the whole build. Smaller values only pump
            // pending messages.
            if (LParam >= 1)
            {
                FConverting = false;
                if (FProj.BookInfoSetting.IsShowFinishedHint)
                {
                    pnlProgress.Visible=false;
                    // In the designer, pnlOpenFolder is a child of pnlProgress, so it is moved
                    // onto the form itself. Otherwise hiding pnlProgress would hide it too.
                    pnlOpenFolder.Parent = this;
                    pnlOpenFolder.Visible = true;
                    if (btnYes.CanFocus)
                        btnYes.Focus();
                }
                else
                {
                    btnCancel.Visible = false;
                    // Without the hint, the dialog closes at once with OK. FConverting is already
                    // false, so FormClosing does not prompt.
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }            
            Application.DoEvents();
        }


        private void MsgError(int WParam,int LParam)
        { 
            PDFUtils.MsgBox(WUL.Localization.ML.GetText("sFileAdpaderFaild")); 
            // FConverting is cleared before Close so the closing handler does not offer to cancel
            // a build that has already failed. Closing a modal form this way leaves DialogResult
            // as Cancel, so ShowConvertProgress returns false.
            FConverting = false;
            this.Close();
        }

        private void MsgFinishProc(int WParam, int LParamm)
        { 
            Application.DoEvents();        
        }

        /// <summary>
        /// 设置按键状态
        /// </summary>
        /// <param name="value"></param>
        private void ButtonStatus(bool value)
        {
            btnCancel.Enabled = value;
        }

        public void MsgProc(int WParam,int LParam)
        {
            // LParam is a percentage capped at 100, so 130 shows as 100. WParam indexes
            // FProj.Files to name the file being converted.
            pbProgress.Value = Math.Min(LParam,100);
            String nText = PDFUtils.TrunStr(Path.GetFileName(FProj.Files[WParam].Source),30);
            if(lblNote.InvokeRequired)
                lblNote.Invoke(SetConvertFileText, nText);
            else
                SetNoteFileName(nText);
            Application.DoEvents();
        }

        public void SetNoteText(string note)
        {
            lblNote.Text = string.Format(WUL.Localization.ML.GetText("sConvertedFilename"), note);
        }

        public void MsgProgress(Object Sender,int MsgType, int WParam, int LParam)
        {
            // Dispatches by message type. Every branch checks InvokeRequired and then calls Invoke
            // with the matching delegate field, which blocks the converter's thread until the UI
            // handler returns.
            if (MsgType == (int)EvenType.etFinished)
            {
                // A finished message whose LParam equals SchedType.gsFileConvert is dropped here,
                // so it never reaches MsgFinish.
                if (LParam == (int)SchedType.gsFileConvert)
                    return;
                if (pbProgress.InvokeRequired)
                    base.Invoke(lProgressFinish, WParam, LParam);
                else
                    MsgFinish(WParam, LParam);
            }
            else if (MsgType == (int)EvenType.etProgress)
            {
                if (pbProgress.InvokeRequired)
                    base.Invoke(lProgressProc, WParam, LParam);
                else
                    MsgProc(WParam, LParam);
            }
            else if (MsgType == (int)EvenType.etFileError)
            {
                if (pbProgress.InvokeRequired)
                    base.Invoke(lPFileError, WParam, LParam);
                else
                    MsgError(WParam, LParam);
            }
            else 
            {
                // Any other message type only pumps the message queue through MsgFinishProc.
                if (btnCancel.InvokeRequired)
                    base.Invoke(lPFinishProc, WParam, LParam);
                else
                    MsgFinishProc(WParam, LParam);
            }

            
        }
        public void ProgressBarValue(int value)
        {
            pbProgress.Value = value;
        }

        /// <summary>
        /// A second progress channel that only moves the bar. Message types other than etProgress
        /// are ignored, and the file label is left unchanged.
        /// </summary>
        public void MsgVirtualProgress(Object Sender, int MsgType, int WParam, int LParam)
        {
            if (MsgType == (int)EvenType.etProgress)
            {
                if (pbProgress.InvokeRequired)
                {
                    SetProgressbarValue sPV = new SetProgressbarValue(ProgressBarValue);
                    pbProgress.Invoke(sPV, Math.Min(LParam, 100));
                }
                else
                {
                    pbProgress.Value = Math.Min(LParam, 100);
                }
                Application.DoEvents();
            }
        }

        private void btnLater_Click(object sender, EventArgs e)
        {
            // Records the user's choice in the project setting, where the caller can read it after
            // the dialog closes with OK.
            FProj.BookInfoSetting.IsOpenFolder = false;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            FProj.BookInfoSetting.IsOpenFolder = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void FrmConvertProgress_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While converting, any close, whether from the title bar or from code, triggers the
            // cancel prompt. Declining sets e.Cancel, and the conversion resumes.
            if (FConverting)   //正在转换的过程中
                e.Cancel = !CancelConvert();//如果用户不同意取消继续转换
            // Handlers are removed only when the form really closes, so a declined cancel keeps
            // progress updates flowing.
            if (!e.Cancel)      //用户取消转换，才卸载处理函数
            {
                this.FConvert.OnProgress -= this.MsgProgress;
                this.FConvert.VirtualProgress -= this.MsgVirtualProgress;
            }
        }

        private void cbHint_Click(object sender, EventArgs e)
        {
            // Checking the box turns off the finish hint in the project settings. A later build
            // then skips the open-folder panel in MsgFinish and closes with OK directly.
            if (cbHint.Checked)
                FProj.BookInfoSetting.IsShowFinishedHint = false;
            else
                FProj.BookInfoSetting.IsShowFinishedHint = true;
        }

    }
}
