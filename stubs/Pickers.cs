// Stand-in for the document-management SDK's pickers: plain WinForms dialogs over the current
// session's store. Controls are named so that a test can find them.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using iManage.Work.Tools.Host;
using iManage.Work.Tools.WPickerData;
using iwForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace iManage.Work.Tools
{
    public class WObject
    {
        readonly JObject Values;

        internal WObject(JObject values)
        {
            Values = values;
        }

        public string ID
        {
            get { return (string)Values["id"]; }
        }

        public string ProfileAsJson
        {
            get { return Values.ToString(Formatting.None); }
        }

        public object GetValueByName(string name)
        {
            return (string)Values[name];
        }
    }

    public class WAction
    {
        internal readonly string Name;

        public WAction(string name, int id)
        {
            Name = name;
        }
    }

    public interface IWFilePicker
    {
        string Caption { get; set; }
        WOpenTypeFilters TypeFilters { get; set; }
        int SelectedTypeFilterIndex { get; set; }
        bool MultipleSelection { get; set; }
        string UrlRoute { get; set; }
        IList<WObject> SelectedDocuments { get; }
        void SetAction(WAction action);
        DialogResult ShowModal();
    }

    public interface IWNewProfilePicker
    {
        string Caption { get; set; }
        string FileNameWithoutExtension { get; set; }
        string OriginalDocumentID { get; set; }
        string StartingLocation { get; set; }
        WSaveTypeFilters TypeFilters { get; set; }
        int SelectedTypeFilterIndex { get; set; }
        WObject SaveLocation { get; }
        WObject NewDocument { get; }
        void SetAction(WAction action);
        DialogResult ShowModal();
    }

    public interface IWNewVersionPicker
    {
        string Caption { get; set; }
        string OriginalDocumentID { get; set; }
        WObject NewVersionDocument { get; }
        DialogResult ShowModal();
    }

    public static class WPickerFactory
    {
        public static IWFilePicker CreateFilePicker(IWPickerServerList serverList)
        {
            return new FilePickerForm(serverList);
        }

        public static IWNewProfilePicker CreateNewProfilePicker(IWPickerServerList serverList)
        {
            return new NewProfileForm(serverList);
        }

        public static IWNewVersionPicker CreateNewVersionPicker(IWHostSession session)
        {
            return new iwNewVersionForm(session);
        }
    }

    /// <summary>
    /// A picker dialog: its fields top to bottom, then the action button and Cancel. Enter takes
    /// the action and Escape cancels.
    /// </summary>
    public abstract class PickerForm : Form
    {
        readonly IWPickerServerList ServerList;
        readonly FlowLayoutPanel Fields = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        protected readonly Button ActionButton = new Button { Name = "action", Text = "OK", DialogResult = DialogResult.OK };
        protected IWHostSession Session;

        protected PickerForm(IWPickerServerList serverList)
        {
            ServerList = serverList;
            Button cancel = new Button { Name = "cancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ActionButton);
            Controls.Add(Fields);
            Controls.Add(buttons);
            AcceptButton = ActionButton;
            CancelButton = cancel;
            ClientSize = new Size(420, 380);
            StartPosition = FormStartPosition.CenterScreen;
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public void SetAction(WAction action)
        {
            ActionButton.Text = action.Name;
        }

        protected void AddField(string label, Control control)
        {
            control.Width = 390;
            Fields.Controls.Add(new Label { Text = label, AutoSize = true });
            Fields.Controls.Add(control);
        }

        // Cancel when there is no server to show, or nothing in it to show.
        public DialogResult ShowModal()
        {
            Session = ServerList.CurrentSession;
            if (Session == null || !Fill(Store.Load(Session.Url)) || ShowDialog() != DialogResult.OK)
            {
                return DialogResult.Cancel;
            }
            Accept();
            return DialogResult.OK;
        }

        protected abstract bool Fill(JObject store);

        protected abstract void Accept();
    }

    class FilePickerForm : PickerForm, IWFilePicker
    {
        readonly ComboBox Filter = new ComboBox { Name = "filter", DropDownStyle = ComboBoxStyle.DropDownList };
        readonly ListBox Documents = new ListBox { Name = "documents", Height = 250 };
        JObject[] All;
        JObject[] Listed;

        public FilePickerForm(IWPickerServerList serverList) : base(serverList)
        {
            AddField("Documents", Documents);
            AddField("Type", Filter);
            Filter.SelectedIndexChanged += (s, e) => ShowDocuments();
            Documents.SelectedIndexChanged += (s, e) => ActionButton.Enabled = Documents.SelectedIndices.Count > 0;
        }

        public WOpenTypeFilters TypeFilters { get; set; }
        public int SelectedTypeFilterIndex { get; set; }
        public bool MultipleSelection { get; set; }
        public string UrlRoute { get; set; }
        public IList<WObject> SelectedDocuments { get; private set; }

        protected override bool Fill(JObject store)
        {
            All = store["documents"].Cast<JObject>().ToArray();
            TypeFilters = TypeFilters ?? new WOpenTypeFilters { new WOpenTypeFilter("All", 0, "") };
            Documents.SelectionMode = MultipleSelection ? SelectionMode.MultiExtended : SelectionMode.One;
            Filter.Items.AddRange(TypeFilters.Select(f => (object)f.Label).ToArray());
            Filter.SelectedIndex = SelectedTypeFilterIndex;
            return true;
        }

        void ShowDocuments()
        {
            Listed = All.Where(TypeFilters[Filter.SelectedIndex].Passes).ToArray();
            Documents.Items.Clear();
            Documents.Items.AddRange(Listed.Select(d => (object)(d["id"] + "  " + d["name"])).ToArray());
            ActionButton.Enabled = false;
        }

        protected override void Accept()
        {
            SelectedDocuments = Documents.SelectedIndices.Cast<int>().Select(i => new WObject(Listed[i])).ToList();
        }
    }

    class NewProfileForm : PickerForm, IWNewProfilePicker
    {
        readonly ComboBox Folder = new ComboBox { Name = "folder", DropDownStyle = ComboBoxStyle.DropDownList };
        readonly TextBox FileName = new TextBox { Name = "name" };
        readonly TextBox Comment = new TextBox { Name = "comment" };
        readonly TextBox Class = new TextBox { Name = "class" };
        readonly TextBox SubClass = new TextBox { Name = "subclass" };
        readonly ComboBox Type = new ComboBox { Name = "type", DropDownStyle = ComboBoxStyle.DropDownList };
        JObject[] Folders;
        JObject Original;

        public NewProfileForm(IWPickerServerList serverList) : base(serverList)
        {
            AddField("Folder", Folder);
            AddField("Name", FileName);
            AddField("Comment", Comment);
            AddField("Class", Class);
            AddField("Subclass", SubClass);
            AddField("Type", Type);
        }

        public string FileNameWithoutExtension { get; set; }
        public string OriginalDocumentID { get; set; }
        public string StartingLocation { get; set; }
        public WSaveTypeFilters TypeFilters { get; set; }
        public int SelectedTypeFilterIndex { get; set; }
        public WObject SaveLocation { get; private set; }
        public WObject NewDocument { get; private set; }

        protected override bool Fill(JObject store)
        {
            Folders = store["folders"].Cast<JObject>().ToArray();
            Folder.Items.AddRange(Folders.Select(f => (object)(string)f["name"]).ToArray());
            Folder.SelectedIndex = 0;
            Original = Store.Document(store, OriginalDocumentID) ?? new JObject();
            FileName.Text = (string)Original["name"] ?? FileNameWithoutExtension;
            Comment.Text = (string)Original["comment"];
            Class.Text = (string)Original["class"];
            SubClass.Text = (string)Original["subclass"];
            if (TypeFilters != null)
            {
                Type.Items.AddRange(TypeFilters.Select(f => (object)f.Label).ToArray());
                Type.SelectedIndex = SelectedTypeFilterIndex;
            }
            return true;
        }

        protected override void Accept()
        {
            JObject folder = Folders[Folder.SelectedIndex];
            SaveLocation = new WObject(folder);
            NewDocument = new WObject(new JObject
            {
                ["name"] = FileName.Text,
                ["comment"] = Comment.Text,
                ["class"] = Class.Text,
                ["subclass"] = SubClass.Text,
                ["database"] = folder["database"],
                ["default_security"] = folder["default_security"],
                ["author"] = Session.UserId,
                ["extension"] = Type.SelectedIndex < 0 ? Original["extension"] : TypeFilters[Type.SelectedIndex].Extension,
            });
        }
    }
}
