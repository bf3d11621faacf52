// Stand-in for LiveUpdate, the maker's online update service, which can't be reached from here.
// A check the user asked for says so; background checks find nothing.
using System.Windows.Forms;

namespace LiveUpdate
{
    public enum CheckUpdateMethod
    {
        BackGround,
        Thread,
        cmGetConfig
    }

    public static class LiveUpdate
    {
        public static void CheckAppUpdate(Form owner, CheckUpdateMethod method, string productId, string email)
        {
            if (method == CheckUpdateMethod.Thread)
            {
                MessageBox.Show(owner, "No update service can be reached from here.", owner.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
