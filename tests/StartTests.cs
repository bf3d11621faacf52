using System;
using System.Reflection;
using System.Windows.Forms;
using CommonUnit;
using Xunit;

namespace EPUBBuilder.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensUnregisteredAndCreatesTheEngine()
        {
            TestProgram.Start();
            using (FrmMainEpub form = new FrmMainEpub(false))
            {
                form.Show();
                DateTime until = DateTime.Now.AddSeconds(20);
                while (form.FConvertObj.DocObjList == null && DateTime.Now < until)
                    Application.DoEvents();

                Assert.EndsWith("(Unregistered)", form.Text);
                Assert.Equal(8, form.FConvertObj.DocObjList.Count);
                Assert.NotNull(form.FConvertObj.FInDoc);
                Assert.NotNull(form.FConvertObj.FOutDoc);
                Assert.EndsWith("DefaultCover.jpg", form.FProj.BookInfoSetting.ImageFile);
            }
        }
    }
}
