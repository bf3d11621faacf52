/*
 * Checks that the main window opens marked unregistered with its conversion engine built: eight
 * document objects, input and output documents present, and the default cover set as the book's
 * image.
 */
using CommonUnit;
using Xunit;

namespace EPUBBuilder.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensUnregisteredAndCreatesTheEngine()
        {
            TestProgram.Run(() =>
            {
                using (FrmMainEpub Form = TestProgram.OpenMainWindow())
                {
                    Assert.EndsWith("(Unregistered)", Form.Text);
                    Assert.Equal(8, Form.FConvertObj.DocObjList.Count);
                    Assert.NotNull(Form.FConvertObj.FInDoc);
                    Assert.NotNull(Form.FConvertObj.FOutDoc);
                    Assert.EndsWith("DefaultCover.jpg", Form.FProj.BookInfoSetting.ImageFile);
                }
            });
        }
    }
}
