/*
 * xUnit tests for the main window's help and account actions: the menu items that open web
 * addresses, the F12 and Escape keys, the About box, online update, and the registration dialog.
 * FakeOpener replaces xdg-open on the PATH with a script that logs its argument, so the test can
 * read back what the program tried to open without launching anything. The PATH change stays in
 * effect for the rest of the test process. Opened waits for that log and returns its lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonUnit;
using WUL.Forms;
using Xunit;

namespace EPUBBuilder.Tests
{
    public class HelpTests
    {
        /// <summary>
        /// Puts an xdg-open first on the PATH that records what it is asked to open.
        /// </summary>
        private static string FakeOpener()
        {
            string Folder = TestProgram.TempFolder();
            string Opened = Path.Combine(Folder, "opened.txt");
            // The script appends its first argument to the log, so each open adds one line.
            File.WriteAllText(Path.Combine(Folder, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + Opened + "'\n");
            // The script must be executable for a PATH lookup to run it.
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(Folder, "xdg-open") + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("PATH", Folder + ":" + Environment.GetEnvironmentVariable("PATH"));
            return Opened;
        }

        private static string[] Opened(string Log)
        {
            TestProgram.Pump(() => File.Exists(Log), 3);
            // Gives an empty array when nothing was opened within the wait.
            return File.Exists(Log) ? File.ReadAllLines(Log) : new string[0];
        }

        [Fact]
        public void AddressItemsOpenOnlyConfiguredAddresses()
        {
            TestProgram.Run(() =>
            {
                string Log = FakeOpener();
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    // With an empty home page the product page item opens nothing. Only the order
                    // page should reach the log.
                    iniConfig.ProductConfig.HomePage = "";
                    iniConfig.ProductConfig.OrderPage = "http://example.invalid/buy";
                    TestProgram.Field<ToolStripMenuItem>(Form, "tmProductPage").PerformClick();
                    TestProgram.Field<ToolStripMenuItem>(Form, "tmPurchase").PerformClick();
                    // ProductConfig is reached through iniConfig rather than the form, so the
                    // order page is emptied again before the test ends.
                    iniConfig.ProductConfig.OrderPage = "";

                    Assert.Equal(new[] { "http://example.invalid/buy" }, Opened(Log));
                }
            });
        }

        [Fact]
        public void F12OpensTheLogAndEscapeAsksBeforeClosingWithChapters()
        {
            TestProgram.Run(() =>
            {
                string Log = FakeOpener();
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    // Calls the form's private key handler directly with F12. The handler must
                    // open the program's log file.
                    TestProgram.Call(Form, "FrmMainEpub_KeyDown", Form, new KeyEventArgs(Keys.F12));
                    Assert.EndsWith("/Log/Log.txt", Opened(Log).Single());

                    Form.SetFileExtension(new[] { TestProgram.Data("Paper.pdf") });
                    // With a chapter in the list, Escape asks once; answering Cancel must keep the
                    // window open.
                    Assert.Single(TestProgram.AnswerDialogs(() => TestProgram.Call(Form, "FrmMainEpub_KeyDown", Form, new KeyEventArgs(Keys.Escape)), DialogResult.Cancel));
                    Assert.True(Form.Visible);
                }
            });
        }

        [Fact]
        public void AboutShowsTheTitleAndVersion()
        {
            TestProgram.Run(() =>
            {
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    string Texts = "";
                    // The callback joins the text of every control on the About dialog with "|",
                    // so both strings can be searched in one value.
                    TestProgram.AnswerDialogs(() => TestProgram.Field<ToolStripMenuItem>(Form, "tmAbout").PerformClick(), DialogResult.OK,
                        Dialog => Texts = string.Join("|", Dialog.Controls.Cast<Control>().Select(c => c.Text)));

                    Assert.Contains(iniConfig.ProductConfig.AppTitle, Texts);
                    Assert.Contains("Version 1.0.0", Texts);
                }
            });
        }

        [Fact]
        public void OnlineUpdateSaysSoAndRegisterRefusesAMadeUpKey()
        {
            TestProgram.Run(() =>
            {
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    // Online update answers with one dialog.
                    Assert.Single(TestProgram.AnswerDialogs(() => TestProgram.Field<ToolStripMenuItem>(Form, "tmUpdate").PerformClick()));

                    var Dialogs = TestProgram.AnswerDialogs(() => TestProgram.Field<ToolStripMenuItem>(Form, "tmRegister").PerformClick(), DialogResult.Cancel, Dialog =>
                    {
                        if (Dialog is FrmReg)
                        {
                            TestProgram.Field<WSEdit>(Dialog, "edtName").Text = "user@example.com";
                            TestProgram.Field<WSEdit>(Dialog, "edtKey").Text = "ABCD-1234-EFGH";
                            // Fills in the name and key, then presses Register through its private
                            // handler.
                            TestProgram.Call(Dialog, "btnRegister_Click", null, EventArgs.Empty);
                        }
                    });

                    // The refused key brings a message box after the registration dialog, and the
                    // title must still show the program as unregistered.
                    Assert.Equal(new[] { "FrmReg", "MessageBoxForm" }, Dialogs);
                    Assert.EndsWith("(Unregistered)", Form.Text);
                }
            });
        }

        [Fact]
        public void RegistrationDialogShowsCancelRegOnlyWithTheDebugFile()
        {
            TestProgram.Run(() =>
            {
                string Debug = AppDomain.CurrentDomain.BaseDirectory + "Debug.txt";
                // Checks the button once with Debug.txt present and once without it, so the file
                // is deleted when the loop ends.
                foreach (bool Present in new[] { true, false })
                {
                    if (Present)
                        File.WriteAllText(Debug, "");
                    else
                        File.Delete(Debug);
                    using (FrmReg Reg = new FrmReg(null))
                    {
                        Reg.Show();
                        Assert.Equal(Present, TestProgram.Field<Button>(Reg, "btnDebug").Visible);
                    }
                }
            });
        }
    }
}
