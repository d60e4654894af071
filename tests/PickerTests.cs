/*
 * Drives each picker dialog that Calc shows and checks the out values it returns. Each test
 * instance signs in to the sample store in its constructor and keeps the token. The helpers Open,
 * SaveNew and SaveNewVersion arm a Host.Drive timer that acts on the next visible form, make the
 * blocking Calc call, and then dispose the timer. The out values land in shared instance fields,
 * which each test compares with the sample store's contents.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClassLibrary1;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class PickerTests
    {
        readonly ICalc calc = new Calc();
        /// <summary>
        /// These fields only receive the out values of whichever Calc call ran last, so a test must
        /// read them before its next call.
        /// </summary>
        string user, token, domain, database, id, fileName, extension, server, folder, comment, security, cls, subClass, author, json;
        string caption;

        public PickerTests()
        {
            // xUnit builds a new instance for each test, so every test starts signed in with a
            // fresh Calc and token.
            token = Host.Login(calc, Host.Store);
        }

        bool Open(bool select, string ext, Action<Form> act)
        {
            // The call below overwrites token through its out parameter, so the signed-in value is
            // kept here for the check.
            string signedIn = token;
            // The caption is recorded before act runs, so it holds the dialog's title even when
            // act closes the dialog.
            using (Host.Drive(f => { caption = f.Text; act(f); }))
            {
                bool ok = calc.Imanage_OpenDlg(select, true, out database, out id, out fileName, out token, out domain, out user, out extension, out server, ext);
                // A true result is expected to hand back the signed-in token; a false one is
                // expected to hand back an empty string.
                Assert.Equal(ok ? signedIn : "", token);
                return ok;
            }
        }

        [Fact]
        public void OpenDlgReturnsEveryChosenDocument()
        {
            // Open always passes true for multiple selection, so the list lets rows 0 and 2 both
            // be picked.
            Assert.True(Open(false, ".pdf", f =>
            {
                ListBox documents = Host.Get<ListBox>(f, "documents");
                documents.SetSelected(0, true);
                documents.SetSelected(2, true);
                Host.Click(f, "action");
            }));
            Assert.Equal("Open [LAW]", caption);
            // Each chosen document adds its value and a "|", so two picks give two entries and a
            // trailing separator.
            Assert.Equal("ACTIVE!12.1|ACTIVE!15.1|", id);
            Assert.Equal("Lease|Deed|", fileName);
            Assert.Equal("pdf|pdf|", extension);
            Assert.Equal("ACTIVE", database);
            Assert.Equal("LAW", domain);
            Assert.Equal(Environment.UserName, user);
            Assert.Equal(Host.Store, server);
        }

        [Fact]
        public void OpenDlgForABinderListsOnlyBinderProjectsAndCancelReturnsFalse()
        {
            string[] listed = null;
            // The select flag is expected to change the caption, and the "case.bdrzip" extension
            // is expected to list only the binder project; Cancel makes the call return false.
            Assert.False(Open(true, "case.bdrzip", f =>
            {
                listed = Host.Get<ListBox>(f, "documents").Items.Cast<string>().ToArray();
                Host.Click(f, "cancel");
            }));
            Assert.Equal("Select the file to update [LAW]", caption);
            Assert.Equal(new[] { "ACTIVE!20.1  Case binder" }, listed);
        }

        bool SaveNew(string ext, Action<Form> act)
        {
            using (Host.Drive(act))
            {
                // "Memo" is the starting file name, and ext is the last argument, after all the
                // outs.
                return calc.Imanage_SaveNewDocDlg("Memo", out user, out database, out folder, out fileName, out comment, out token, out domain, out security, out cls, out subClass, out author, out server, out json, ext);
            }
        }

        [Fact]
        public void SaveNewDocDlgReturnsTheNewProfile()
        {
            string startName = null;
            Assert.True(SaveNew(".pdf", f =>
            {
                // This reads the name field before any edit, when no original document exists and
                // the form is expected to show the passed name.
                startName = Host.Get<TextBox>(f, "name").Text;
                Host.Get<ComboBox>(f, "folder").SelectedIndex = 1;
                Host.Get<TextBox>(f, "comment").Text = "draft";
                Host.Get<TextBox>(f, "class").Text = "MEMO";
                Host.Click(f, "action");
            }));
            Assert.Equal("Memo", startName);
            // Database and security are expected to come from the chosen second folder, and author
            // from the signed-in user.
            Assert.Equal(new[] { "F-2", "Memo", "draft", "MEMO", "ARCHIVE", "private", Environment.UserName },
                new[] { folder, fileName, comment, cls, database, security, author });
            JObject profile = JObject.Parse(json);
            Assert.Equal(new[] { "Memo", "draft", "MEMO", "ARCHIVE", "private", Environment.UserName, "pdf" },
                new[] { "name", "comment", "class", "database", "default_security", "author", "extension" }.Select(k => (string)profile[k]));

            // This second save accepts every default, and the extension is expected to be taken
            // from "case.bdrlink".
            Assert.True(SaveNew("case.bdrlink", f => Host.Click(f, "action")));
            Assert.Equal("bdrlink", (string)JObject.Parse(json)["extension"]);
        }

        bool SaveNewVersion(string docId, Action<Form> act)
        {
            using (Host.Drive(act))
            {
                return calc.Imanage_SaveNewVersionDocDlg(docId, out user, out author, out database, out folder, out fileName, out comment, out token, out domain, out security, out cls, out subClass, out server, out json);
            }
        }

        [Fact]
        public void SaveNewVersionDocDlgReturnsTheNextVersion()
        {
            Assert.True(SaveNewVersion("ACTIVE!12.1", f =>
            {
                Host.Get<TextBox>(f, "comment").Text = "redlined";
                Host.Click(f, "action");
            }));
            // The new version's id comes back in folder, and author is expected to be the stored
            // author "ann" rather than the signed-in user.
            Assert.Equal(new[] { "ACTIVE!12.3", "Lease", "redlined", "ann" }, new[] { folder, fileName, comment, author });
            JObject output = JObject.Parse(json);
            Assert.Equal("ACTIVE!12.3", (string)output["id"]);
            Assert.Equal("redlined", (string)output["comment"]);

            caption = null;
            // An empty document id is expected to fail without showing any dialog, so caption
            // stays null.
            Assert.False(SaveNewVersion("", f => { caption = f.Text; Host.Click(f, "cancel"); }));
            Assert.Null(caption);
        }

        [Fact]
        public void SaveNewVersionSelectReturnsTheChosenDocument()
        {
            using (Host.Drive(f =>
            {
                Host.Get<ListBox>(f, "documents").SelectedIndex = 2;
                Host.Click(f, "action");
            }))
            {
                Assert.True(calc.Imanage_SaveNewVersionSelect(out user, out author, out database, out id, out token, out domain, out cls, out subClass, out server));
            }
            // Row 2 is ACTIVE!15.1, which also matches the second row picked in
            // OpenDlgReturnsEveryChosenDocument.
            Assert.Equal(new[] { "ACTIVE!15.1", "ACTIVE", "bob", "DOC", "DEED" }, new[] { id, database, author, cls, subClass });
        }

        [Fact]
        public void DialogsWithNobodySignedInShowAnErrorAndFail()
        {
            // Signing out first means each dialog call below finds no session and is expected to
            // show a message box instead.
            Assert.True(calc.Imanage_DisLogin(Host.Store));
            Action<Form> readMessage = f =>
            {
                // Mono's message box keeps its text in this field.
                caption = f.Text + ": " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                // Closing the box lets the blocked Calc call return.
                f.Close();
            };
            Assert.False(SaveNewVersion("ACTIVE!12.1", readMessage));
            Assert.Equal("Result: error: connection failed", caption);

            caption = null;
            Assert.False(SaveNew(".pdf", readMessage));
            Assert.Equal("Result: error: connection failed", caption);

            caption = null;
            using (Host.Drive(readMessage))
            {
                Assert.False(calc.Imanage_ShowProfileDlg("ACTIVE!12.1", out token, out folder, out fileName));
            }
            Assert.Equal("Result: error: connection failed", caption);
        }
    }
}
