// Stand-in for the document-management SDK's new-version dialog.
using System.Linq;
using System.Windows.Forms;
using iManage.Work.Tools;
using iManage.Work.Tools.Host;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace iwForms
{
    public class iwNewVersionForm : PickerForm, IWNewVersionPicker
    {
        readonly TextBox Document = new TextBox { Name = "document", ReadOnly = true, TabStop = false };
        readonly TextBox Comment = new TextBox { Name = "comment" };
        JObject Original;
        JObject[] Documents;

        public iwNewVersionForm(IWHostSession session) : base(WHostFactory.CreatePickerServerList(new[] { session }))
        {
            AddField("Document", Document);
            AddField("Comment", Comment);
        }

        public string OriginalDocumentID { get; set; }
        public WObject NewVersionDocument { get; private set; }
        public string OutputParamsAsJSON { get; private set; }

        // An id that the store lacks has nothing to show.
        protected override bool Fill(JObject store)
        {
            Documents = store["documents"].Cast<JObject>().ToArray();
            Original = Store.Document(store, OriginalDocumentID);
            Document.Text = OriginalDocumentID + "  " + Original?["name"];
            return Original != null;
        }

        // The new version's id is the highest stored version of the document's number, plus one.
        protected override void Accept()
        {
            string number = OriginalDocumentID.Substring(0, OriginalDocumentID.LastIndexOf('.') + 1);
            int version = Documents.Select(d => (string)d["id"]).Where(id => id.StartsWith(number)).Max(id => int.Parse(id.Substring(number.Length)));
            JObject document = (JObject)Original.DeepClone();
            document["id"] = number + (version + 1);
            document["comment"] = Comment.Text;
            NewVersionDocument = new WObject(document);
            OutputParamsAsJSON = document.ToString(Formatting.None);
        }
    }
}
