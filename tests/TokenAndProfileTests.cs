/*
 * xUnit tests for the Calc dialogs: each prepares a token or logins, passes Host.Drive a callback
 * that picks an entry and clicks the action control, calls the dialog inside that using block,
 * then checks the out values.
 */
using ClassLibrary1;
using Xunit;

namespace Tests
{
    public class TokenAndProfileTests
    {
        readonly ICalc calc = new Calc();
        /// <summary>
        /// Shared out targets for the dialog calls; each test asserts only the ones it needs.
        /// </summary>
        string user, token, domain, database, id, fileName, extension, server, folder;

        [Fact]
        public void SetTokenHandsTheHostsTokenToTheDialogs()
        {
            Assert.True(calc.Imanage_SetToken(Host.Store, "tok-1", "carl", "LAW"));
            using (Host.Drive(f =>
            {
                Host.Get<System.Windows.Forms.ListBox>(f, "documents").SelectedIndex = 0;
                Host.Click(f, "action");
            }))
            {
                Assert.True(calc.Imanage_OpenDlg(false, false, out database, out id, out fileName, out token, out domain, out user, out extension, out server, ".pdf"));
            }
            // The id is the picked entry plus a trailing pipe; token, user and domain echo
            // Imanage_SetToken.
            Assert.Equal(new[] { "ACTIVE!12.1|", "tok-1", "carl", "LAW" }, new[] { id, token, user, domain });
        }

        [Fact]
        public void ShowProfileDlgReturnsTheCurrentSessionsTokenAndTheChosenFolderAndName()
        {
            Host.Login(calc, Host.Store);
            string second = Host.Login(calc, Host.StoreOf("TAX"));
            using (Host.Drive(f =>
            {
                Host.Get<System.Windows.Forms.ComboBox>(f, "folder").SelectedIndex = 1;
                Host.Click(f, "action");
            }))
            {
                Assert.True(calc.Imanage_ShowProfileDlg("ACTIVE!12.1", out token, out folder, out fileName));
            }
            // The token expected is the second login's, so the dialog must report the newer
            // session rather than the first.
            Assert.Equal(new[] { second, "F-2", "Lease" }, new[] { token, folder, fileName });
        }
    }
}
