/*
 * A registration dialog that shows whether WSProductReg reports the product as registered, and
 * lets the user enter an e-mail and a key to register it. The constructor prepares everything in a
 * fixed order: InitRegister initializes WSProductReg, InitUI sizes the logo and sets the support
 * link, ReadReg fills the fields from the stored registration, and only then is FSysClose set. The
 * static CheckReg and CheckRegForm build a dialog, decide whether to show it, and report
 * WSProductReg.Registered afterwards. FSysClose is the state shared between the dialog and
 * CheckRegForm: the close button and a successful registration clear it, and CheckRegForm turns it
 * into its Value output.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using WUL.Reg;

using static CommonUnit.CHeapLog;
using WUL.Forms;
using System.Diagnostics;
using static CommonUnit.iniConfig; 
using System.IO;
using System.Text.RegularExpressions;
using LiveUpdate;
using WUL.Localization;
using Microsoft.Win32;


namespace CommonUnit
{
    public class FrmReg : SkinForm
    {
        /// <summary>
        /// True when the dialog ended any way other than the close button or a successful
        /// registration, for example by Escape, the title-bar close or the debug button;
        /// CheckRegForm reports it as Value 1.
        /// </summary>
        public bool FSysClose;              //退出整个系统

        private IContainer components;
        private WSSkinImage ImageLogo;
        private WSEdit edtName;
        private Label lblName;
        private WSEdit edtKey;
        private Label lblKey;
        private WSButton btnRegister;
        private WSButton btnOrder;
        private WSButton btnClose;
        private Label lblNote;
        private Label lblNote1;
        private Label lblNote2;
        private Label lblNote3;
        private Button btnDebug;

        public FrmReg(Form FormOnwer)
        {
            InitializeComponent();

            Owner = FormOnwer;
            
            // InitRegister runs first so that WSProductReg has been initialized with this
            // product's numbers and id before ReadReg reads Registered, Email and RegCode.
            InitRegister();
            InitUI();

                        
            ReadReg();
            // Set after ReadReg, so it is true on every new dialog; only the close button and a
            // successful registration clear it.
            FSysClose = true;

            // The remove-registration button is shown only when PDFUtils finds its debug file.
            if (PDFUtils.IsExistsDebugFile())
            {
                btnDebug.Visible = true;
            }
            else
            {
                btnDebug.Visible = false;
            }

            // The icon is optional; without the file the form keeps its default icon.
            String str = System.Windows.Forms.Application.StartupPath + DefineClass.AppIcon;

            if (File.Exists(str))
            {
                Icon = new Icon(str);
            }
        }

        /// <summary>
        /// Registered shows the stored e-mail and code read-only and hides every action button
        /// except close; unregistered leaves the designer-enabled fields empty for typing and keeps
        /// the register and order buttons.
        /// </summary>
        private void ReadReg()
        {            
            if (WSProductReg.Registered)
            {
                edtName.Text = WSProductReg.Email;
                edtKey.Text = WSProductReg.RegCode;    
                edtName.Enabled = false;
                edtKey.Enabled = false;
                btnRegister.Visible = false;
                lblNote1.Visible = false;

                // The register and order buttons are hidden when registered, so the close button
                // is moved 10 pixels right and narrowed to 65 with its own skin.
                btnClose.Left = btnClose.Left + 10;
                btnClose.Width = 65;
                btnClose.BackgroundSkin = "btnClose";

                btnOrder.Visible = false;

                this.Text = ProductConfig.AppTitle; 
            }
            else
            {
                edtKey.Text = "";
                edtName.Text = "";
                btnRegister.Visible = true;

                this.Text = ProductConfig.AppTitle + DefineClass.Unregistered; 
            }
        }




        //检查是否已注册

        public static bool CheckReg(Form FormOnwer, bool CheckOnly, Boolean ShowForm)
        {
            // The dialog is built even when only a status check is wanted, because the constructor
            // runs InitRegister, which calls WSProductReg.Init before Registered is read below.
            FrmReg FrmRegister = new FrmReg(FormOnwer);

            try
            {

                // Read before any dialog is shown, so CheckReg(null, true, false) on an
                // unregistered product returns false without opening anything, though the form has
                // still been built and initialized.
                bool Result = WSProductReg.Registered;
                

               

                // The start position is set even on the CheckOnly path, where it has no effect
                // because the method returns before ShowDialog.
                if (FormOnwer != null)
                {
                    FrmRegister.StartPosition = FormStartPosition.CenterParent;
                }
                else
                {
                    FrmRegister.StartPosition = FormStartPosition.CenterScreen;
                }



                if (CheckOnly)          //只检查是否已注册
                {
                    return Result;
                }



                // With ShowForm false the dialog opens only when unregistered; with ShowForm true
                // it always opens.
                if (!ShowForm)
                {
                    if (Result)
                    {
                        return Result;
                    }
                }
            
                FrmRegister.ShowDialog();


                // Read again after the dialog closes, because the user may have registered or,
                // through the debug button, unregistered in it.
                return WSProductReg.Registered;

            }
            finally
            {        
                // Runs on every path, including the early returns, so each call builds and
                // releases its own dialog.
                FrmRegister.Dispose();
            }                    
        }

        /// <summary>
        /// Like CheckReg with ShowForm false, but the dialog also appears in the taskbar, and Value
        /// tells the caller how it ended. Unregistered and Escape gives false with Value 1, the
        /// close button gives false with Value 0, and a successful registration gives true with
        /// Value 0.
        /// </summary>
        public static bool CheckRegForm(Form FormOnwer, ref int Value)
        {
            FrmReg FrmRegister = new FrmReg(FormOnwer);

            try
            {

                // Overrides the designer's ShowInTaskbar false for this entry point only; CheckReg
                // keeps it hidden from the taskbar.
                FrmRegister.ShowInTaskbar = true;

                if (FormOnwer != null)
                {
                    FrmRegister.StartPosition = FormStartPosition.CenterParent;
                }
                else
                {
                    FrmRegister.StartPosition = FormStartPosition.CenterScreen;
                }



                bool Result = WSProductReg.Registered;

                if (Result)
                {

                    // The dialog was not shown, so FSysClose still holds the true set in the
                    // constructor and Value is always 1 here.
                    if (FrmRegister.FSysClose)
                    {
                        Value = 1;
                    }
                    else
                    {
                        Value = 0;
                    }

                    return true;
                }
               



                FrmRegister.ShowDialog();


                // Value is 0 only if the close button or a successful registration closed the
                // dialog; Escape or the title-bar close leave it at 1.
                if (FrmRegister.FSysClose)
                {
                    Value = 1;
                }
                else
                {
                    Value = 0;
                }


                return WSProductReg.Registered;

            }
            finally
            {        
                FrmRegister.Dispose();
            }                    
        }

        //检查Email是否合法
        private bool CheckEmialValid(string Email)
        {
            // The pattern comes from the public static EMailReg and is compiled on each call, so
            // changing that field changes validation for every later registration attempt.
            Regex r = new Regex(EMailReg);   //设置正则表达式      

            return r.IsMatch(Email);
        }

        //删除Win7注册表中的兼容性信息
        private void DeleteRegInfo()
        {
            RegistryKey regUser = Registry.CurrentUser;
        
            // Opened writable so DeleteValue can remove the entry; if the key does not exist
            // nothing is deleted.
            RegistryKey subReg = regUser.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\AppCompatFlags\\Layers", true);
            // The value is named after Application.ProductName. Its existence is checked first
            // because RegistryKey.DeleteValue(string) throws when the value is missing.
            if (subReg != null && subReg.GetValue(Application.ProductName) != null)
            {
                subReg.DeleteValue(Application.ProductName); 
            }
            
            regUser.Close();                  
        }

        public static string EMailReg = @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

        public static string EmailName = "support@vendor.example";

        /// <summary>
        /// 初始化注册信息
        /// 不能修改该值，否则老用户的注册码将无法使用
        /// </summary>
        public void InitRegister()
        {
            try
            {
                uint Value1 = 0;
                uint Value2 = 0;

                // An empty setting falls back to the built-in number; a non-numeric or
                // out-of-range setting makes ToUInt32 throw.
                if (ProductConfig.Value1 == "")
                {
                    Value1 = System.Convert.ToUInt32("823232903");

                }
                else
                {
                    Value1 = System.Convert.ToUInt32(ProductConfig.Value1);
                }



                if (ProductConfig.Value2 == "")
                {
                    Value2 = System.Convert.ToUInt32("27178813");
                }
                else
                {
                    Value2 = System.Convert.ToUInt32(ProductConfig.Value2);
                }

                string ProId = ProductConfig.ProId;

                // Both numbers and the product id go to WSProductReg together; the registered
                // state that ReadReg and CheckReg read comes from WSProductReg after this call.
                WSProductReg.Init(Value1, Value2, ProId);
            }
            catch
            {
                // A failed conversion or Init is only logged, and the dialog still opens with
                // whatever state WSProductReg already had.
                HeapLog.Log("Init register error");
            }
        }


        private void InitUI()
        {
            // The form width follows the logo image plus 16 pixels; without the file the designer
            // width of 439 stays.
            if (File.Exists(PDFUtils.AddDirChar(AppDomain.CurrentDomain.BaseDirectory) + DefineClass.LOGOIMAGE))
            {
                ImageLogo.ImageLocation = PDFUtils.AddDirChar(AppDomain.CurrentDomain.BaseDirectory) + DefineClass.LOGOIMAGE;
                // Image.FromFile keeps the file open while the image is in use.
                ImageLogo.Image = Image.FromFile(ImageLogo.ImageLocation);
                // The picture box takes the image's own pixel size; the next line derives the form
                // width from it, e.g. a 500-pixel logo gives a 516-pixel form.
                ImageLogo.Height = ImageLogo.Image.Height;
                ImageLogo.Width = ImageLogo.Image.Width;
                Width = ImageLogo.Width + 16;                
            }

            // The label shows the same address that lblNote3_Click opens, so the visible text and
            // the link target always agree.
            lblNote3.Text = ProductConfig.SupportPage;
           
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Clearing the flag is what tells CheckRegForm callers this button was used. The
            // button also has DialogResult Cancel, so the modal dialog ends with Cancel either
            // way.
            FSysClose = false;
            this.Close(); 
        }
        /// <summary>
        /// Only ASCII 'a' to 'z' reject a key; digits, hyphens, uppercase and any other characters
        /// pass. For example, "AB12-CD" passes and "Ab12" fails at index 1. An empty key passes,
        /// but DoRegister rejects it earlier.
        /// </summary>
        private bool CheckRegCode()
        {
            String strTemp = edtKey.Text.Trim();

            // The loop stops one short of the end, so a lowercase letter in the last position does
            // not reject the key.
            for (int i = 0; i < strTemp.Length - 1; i++)
            {
                if ((strTemp[i] >= 'a') && (strTemp[i] <= 'z'))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The checks run in order: empty name, empty key, e-mail format, key casing, then
        /// WSProductReg.DoRegistration with an empty middle argument. The first failing check stops
        /// the rest, so a bad e-mail is reported before the key is examined.
        /// </summary>
        private void DoRegister()
        {
            string sName = edtName.Text.Trim();
            string sKey = edtKey.Text.Trim();

            // Every failed check shows the same message and only moves focus to the field to
            // correct.
            if (sName == "")
            {
                MessageBox.Show(ML.GetText("sRegFaild"), ProductConfig.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                edtName.Focus();                
            }
            else if (sKey == "")
            {
                MessageBox.Show(ML.GetText("sRegFaild"), ProductConfig.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                edtKey.Focus();                
            }
            else if ( CheckEmialValid(sName) == false )
            {
                MessageBox.Show(ML.GetText("sRegFaild"), ProductConfig.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                edtName.Focus();                
            }
            else if (CheckRegCode() == false)
            {
                MessageBox.Show(ML.GetText("sRegFaild"), ProductConfig.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                edtKey.Focus();                
            }
            else if ( WSProductReg.DoRegistration(sName, "", sKey) )  //DoRegistration
            {
                PDFUtils.MsgBox(ML.GetText("sRegSucceed"));
                // Clears this product's entry under the current user's compatibility layers before
                // the registration is saved.
                DeleteRegInfo();
                WSProductReg.Save();
                // Cleared so callers of CheckRegForm get Value 0 after a successful registration,
                // the same as after the close button.
                FSysClose = false;
                // The page from GetCBSReg is opened before the dialog closes, after the
                // registration has already been saved.
                PDFUtils.OpenUrl(ProductConfig.GetCBSReg()); 
                

                this.Close(); 
                
            }
            else 
            {
                // WSProductReg rejected the pair; the same message is shown and focus returns to
                // the e-mail field rather than the key.
                MessageBox.Show(ML.GetText("sRegFaild"), ProductConfig.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                edtName.Focus();                
            }           
        }

        //更新用户的注册信息
        private void UpdateConfigInfo(string Email, string RegCode)
        {
            // Only asks LiveUpdate for configuration when the product supports updates; the Email
            // and RegCode arguments are not used, the stored e-mail is sent instead.
            if (ProductConfig.SupportUpdate == true)
            {
                // The product id is sent as a string along with the e-mail WSProductReg currently
                // holds, using the cmGetConfig method.
                LiveUpdate.LiveUpdate.CheckAppUpdate(this,
                    LiveUpdate.CheckUpdateMethod.cmGetConfig,
                    ProductConfig.ProductID.ToString(),
                    WSProductReg.Email);
            }
        }


        private void btnRegister_Click(object sender, EventArgs e)
        {
            DoRegister();
        }

        /// <summary>
        /// Removes the registration and closes the dialog; reachable only when the debug button is
        /// visible.
        /// </summary>
        private void btnDebug_Click(object sender, EventArgs e)
        {
            //Debug
            WSProductReg.DoUnregistered();

            Close();
        }



        /// <summary>
        /// KeyPreview is true in the designer, so this handler sees keys before the focused
        /// control. Escape and F1 work from any field, and Return in the key field reaches this
        /// handler before edtKey_KeyDown.
        /// </summary>
        private void FrmReg_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Escape closes without touching FSysClose, so it keeps the value it had.
                case Keys.Escape:
                    this.Close();
                    break;

                case Keys.F1:                                        
                    PDFUtils.OpenHelp();                        
                    break;
            }
        }

        private void lblNote3_Click(object sender, EventArgs e)
        {
            PDFUtils.OpenUrl(ProductConfig.SupportPage);
        }

        private void btnOrder_Click(object sender, EventArgs e)
        {
            PDFUtils.OpenUrl(ProductConfig.OrderPage); 
        }

        /// <summary>
        /// Return in the key field registers, the same as the register button.
        /// </summary>
        private void edtKey_KeyDown(object sender, KeyEventArgs e)
        {             
            // Only the key field handles Return; pressing it in the e-mail field does not
            // register.
            if (e.KeyCode == Keys.Return)
            {
                DoRegister();
            }
        }

        /// <summary>
        /// Standard form disposal: the container is released only on an explicit Dispose, and the
        /// base class then releases the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for a 439 by 284 client area with the buttons on one row at y 171.
        /// btnDebug sits between register and order, and its visibility is decided in the
        /// constructor. lblNote3's designer text is replaced in InitUI, and lblNote3 is styled as a
        /// blue underlined link with a hand cursor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ImageLogo = new WSSkinImage();
            this.edtName = new WSEdit();
            this.lblName = new Label();
            this.edtKey = new WSEdit();
            this.lblKey = new Label();
            this.btnRegister = new WSButton();
            this.btnOrder = new WSButton();
            this.btnClose = new WSButton();
            this.lblNote = new Label();
            this.lblNote1 = new Label();
            this.lblNote2 = new Label();
            this.lblNote3 = new Label();
            this.btnDebug = new Button();
            ((ISupportInitialize)(this.ImageLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // ImageLogo
            // 
            this.ImageLogo.BackColor = Color.Transparent;
            this.ImageLogo.Location = new Point(2, 0);
            this.ImageLogo.Name = "ImageLogo";
            this.ImageLogo.Size = new Size(437, 64);
            this.ImageLogo.SkinName = "";
            this.ImageLogo.TabIndex = 0;
            this.ImageLogo.TabStop = false;
            // 
            // edtName
            // 
            this.edtName.Location = new Point(130, 91);
            this.edtName.Name = "edtName";
            this.edtName.Size = new Size(285, 20);
            this.edtName.TabIndex = 1;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.BackColor = Color.Transparent;
            this.lblName.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblName.Location = new Point(24, 93);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(38, 14);
            this.lblName.TabIndex = 2;
            this.lblName.Text = "label1";
            // 
            // edtKey
            // 
            this.edtKey.Location = new Point(130, 131);
            this.edtKey.Name = "edtKey";
            this.edtKey.Size = new Size(285, 20);
            this.edtKey.TabIndex = 2;
            this.edtKey.KeyDown += new KeyEventHandler(this.edtKey_KeyDown);
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.BackColor = Color.Transparent;
            this.lblKey.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblKey.Location = new Point(24, 133);
            this.lblKey.Name = "lblKey";
            this.lblKey.Size = new Size(38, 14);
            this.lblKey.TabIndex = 2;
            this.lblKey.Text = "label1";
            // 
            // btnRegister
            // 
            this.btnRegister.BackColor = Color.Transparent;
            this.btnRegister.BackgroundSkin = "btnRegister";
            this.btnRegister.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnRegister.GlyphSkin = "";
            this.btnRegister.Location = new Point(27, 171);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new Size(75, 22);
            this.btnRegister.TabIndex = 3;
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new EventHandler(this.btnRegister_Click);
            // 
            // btnOrder
            // 
            this.btnOrder.BackColor = Color.Transparent;
            this.btnOrder.BackgroundSkin = "btnOrder";
            this.btnOrder.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnOrder.GlyphSkin = "";
            this.btnOrder.Location = new Point(257, 171);
            this.btnOrder.Name = "btnOrder";
            this.btnOrder.Size = new Size(75, 22);
            this.btnOrder.TabIndex = 4;
            this.btnOrder.UseVisualStyleBackColor = true;
            this.btnOrder.Click += new EventHandler(this.btnOrder_Click);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = Color.Transparent;
            this.btnClose.BackgroundSkin = "btnTrial";
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnClose.GlyphSkin = "";
            this.btnClose.Location = new Point(340, 171);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 22);
            this.btnClose.TabIndex = 5;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.BackColor = Color.Transparent;
            this.lblNote.Font = new Font("Tahoma", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblNote.Location = new Point(24, 209);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new Size(40, 14);
            this.lblNote.TabIndex = 4;
            this.lblNote.Text = "Note:";
            // 
            // lblNote1
            // 
            this.lblNote1.AutoSize = true;
            this.lblNote1.BackColor = Color.Transparent;
            this.lblNote1.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblNote1.Location = new Point(64, 209);
            this.lblNote1.Name = "lblNote1";
            this.lblNote1.Size = new Size(314, 14);
            this.lblNote1.TabIndex = 4;
            this.lblNote1.Text = "Only 3 pages from each file can be converted at a time.";
            // 
            // lblNote2
            // 
            this.lblNote2.BackColor = Color.Transparent;
            this.lblNote2.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblNote2.Location = new Point(24, 223);
            this.lblNote2.Name = "lblNote2";
            this.lblNote2.Size = new Size(395, 38);
            this.lblNote2.TabIndex = 4;
            this.lblNote2.Text = "If you have any problems with the registration code or the software, please visit:";
            // 
            // lblNote3
            // 
            this.lblNote3.AutoSize = true;
            this.lblNote3.BackColor = Color.Transparent;
            this.lblNote3.Cursor = Cursors.Hand;
            this.lblNote3.Font = new Font("Tahoma", 9F, FontStyle.Underline, GraphicsUnit.Point, 0);
            this.lblNote3.ForeColor = Color.Blue;
            this.lblNote3.Location = new Point(90, 237);
            this.lblNote3.Name = "lblNote3";
            this.lblNote3.Size = new Size(314, 14);
            this.lblNote3.TabIndex = 5;
            this.lblNote3.Text = "Only 3 pages from each file can be converted at a time.";
            this.lblNote3.Click += new EventHandler(this.lblNote3_Click);
            // 
            // btnDebug
            // 
            this.btnDebug.Location = new Point(130, 171);
            this.btnDebug.Name = "btnDebug";
            this.btnDebug.Size = new Size(75, 23);
            this.btnDebug.TabIndex = 6;
            this.btnDebug.Text = "CancelReg";
            this.btnDebug.UseVisualStyleBackColor = true;
            this.btnDebug.Click += new EventHandler(this.btnDebug_Click);
            // 
            // FrmReg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(439, 284);
            this.Controls.Add(this.btnDebug);
            this.Controls.Add(this.lblNote3);
            this.Controls.Add(this.lblNote2);
            this.Controls.Add(this.lblNote1);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnOrder);
            this.Controls.Add(this.btnRegister);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.edtKey);
            this.Controls.Add(this.edtName);
            this.Controls.Add(this.ImageLogo);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.FullSkin = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmReg";
            this.ShowInTaskbar = false;
            this.SkinName = "SkinForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "FrmReg";
            this.KeyDown += new KeyEventHandler(this.FrmReg_KeyDown);
            ((ISupportInitialize)(this.ImageLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
    }
}
