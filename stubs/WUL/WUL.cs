// Stand-in for WUL, the maker's skin UI library, which can't be had here. Each control is a thin
// subclass of the WinForms control it skins; skins are only recorded. ML reads the program's
// Languages/*.dat files and also gives each control of a loading form its caption. WSProductReg is
// a licence check that always refuses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WUL.Base
{
    /// <summary>
    /// Sets each control's text from the language file's "Form.control" key.
    /// </summary>
    public static class SkinText
    {
        public static void Apply(Form form)
        {
            Apply(form.Name, form.Controls);
        }

        private static void Apply(string formName, Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                string text;
                if (WUL.Localization.ML.TryGetText(formName + "." + control.Name, out text))
                {
                    control.Text = text;
                }
                Apply(formName, control.Controls);
            }
        }
    }
}

namespace WUL.Engine
{
    public static class SkinEngine
    {
        public static string SkinName { get; private set; }

        public static void ChangeSkin(string skinName)
        {
            SkinName = skinName;
        }
    }
}

namespace WUL.Localization
{
    /// <summary>
    /// A language file holds "key=value" lines; its "LangId" key names the language. \r, \n and
    /// \t in a value stand for those characters.
    /// </summary>
    public static class ML
    {
        public static string DefaultLanguagesFolder = "Languages";
        private static readonly Dictionary<string, Dictionary<string, string>> Languages = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, string> Current = new Dictionary<string, string>();

        public static void LoadDefaultLanguages(string pattern)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultLanguagesFolder);
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, pattern))
            {
                Dictionary<string, string> texts = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(file))
                {
                    int i = line.IndexOf('=');
                    if (i > 0 && !line.StartsWith(";"))
                    {
                        texts[line.Substring(0, i).Trim()] = line.Substring(i + 1).Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                    }
                }
                string id;
                Languages[texts.TryGetValue("LangId", out id) ? id : Path.GetFileNameWithoutExtension(file)] = texts;
            }
        }

        public static void LoadLangResById(string id)
        {
            Dictionary<string, string> texts;
            if (Languages.TryGetValue(id, out texts))
                Current = texts;
        }

        public static bool TryGetText(string key, out string text)
        {
            return Current.TryGetValue(key, out text);
        }

        /// <summary>
        /// A key that the language lacks comes back as itself.
        /// </summary>
        public static string GetText(string key)
        {
            string text;
            return TryGetText(key, out text) ? text : key;
        }
    }
}

namespace WUL.Reg
{
    /// <summary>
    /// Licence check stand-in: it refuses every key, so Registered stays false.
    /// </summary>
    public static class WSProductReg
    {
        public static bool Registered { get; private set; }
        public static string Email { get; private set; } = "";
        public static string RegCode { get; private set; } = "";
        public static string ProductId { get; private set; }

        public static void Init(uint value1, uint value2, string proId)
        {
            ProductId = proId;
        }

        public static bool DoRegistration(string name, string company, string key)
        {
            return false;
        }

        public static void Save()
        {
        }

        public static void DoUnregistered()
        {
            Registered = false;
            Email = "";
            RegCode = "";
        }
    }
}

namespace WUL.Forms
{
    public delegate void WSGetEditControlEventHandler(object sender, out IntPtr editHandle);
    public delegate void WSListViewItemMouseHoverEventHandler(object sender, WSListViewItemMouseHoverEventArgs e);

    public class WSListViewItemMouseHoverEventArgs : EventArgs
    {
        public WSListViewItem Item { get; set; }
    }

    public class SkinForm : Form
    {
        public bool FullSkin { get; set; }
        public string SkinName { get; set; }
        public bool CompositedPaint { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            WUL.Base.SkinText.Apply(this);
            base.OnLoad(e);
        }
    }

    public class WSButton : Button
    {
        public string BackgroundSkin { get; set; }
        public string GlyphSkin { get; set; }
        public int Spacing { get; set; }
        public bool UseSysBackground { get; set; }
        public bool HideFocusCues { get; set; }
        private bool Pushed;

        /// <summary>
        /// Paints its own face, as a skinned button does: mono draws no caption on a button whose
        /// height is near the font's.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawButton(e.Graphics, ClientRectangle, !Enabled ? ButtonState.Inactive : Pushed ? ButtonState.Pushed : ButtonState.Normal);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Pushed = e.Button == MouseButtons.Left;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Pushed = false;
            base.OnMouseUp(e);
        }
    }

    public class WSEdit : TextBox { }
    public class WSPanel : Panel
    {
        public string BackgroundSkin { get; set; }
    }
    public class WSCheckBox : CheckBox { }
    public class WSProgressBar : ProgressBar
    {
        public WSProgressBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
    }
    public class WSColumnHeader : ColumnHeader { }

    public class WSSkinImage : PictureBox
    {
        public string SkinName { get; set; }

        /// <summary>
        /// Only records the path; the image itself is set by the caller.
        /// </summary>
        public new string ImageLocation { get; set; }
    }

    public class WSSkinImageList : Component
    {
        public ImageList ImageList { get; set; }
        public string SkinName { get; set; }
    }

    public class WSListViewItem : ListViewItem
    {
        public override object Clone()
        {
            WSListViewItem item = new WSListViewItem();
            item.Text = Text;
            for (int i = 1; i < SubItems.Count; i++)
                item.SubItems.Add(SubItems[i].Text);
            item.ImageIndex = ImageIndex;
            item.Tag = Tag;
            item.UseItemStyleForSubItems = UseItemStyleForSubItems;
            return item;
        }

        public int GetSubItemIndexAt(int x, int y)
        {
            for (int i = SubItems.Count - 1; i >= 0; i--)
            {
                if (SubItems[i].Bounds.Contains(x, y))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Asks the list for its editor and lays it over the sub-item with the given text.
        /// </summary>
        public void BeginEditSubItem(int subItemIndex, string text)
        {
            WSListView list = (WSListView)ListView;
            Control editor = list.RaiseGetEditControl();
            if (editor == null)
                return;
            list.CustomEditor = editor;
            // The list's own item area lies over its children, so the editor sits on the list's
            // parent, over the sub-item.
            Rectangle bounds = SubItems[subItemIndex].Bounds;
            editor.Parent = list.Parent;
            editor.Bounds = new Rectangle(list.Parent.PointToClient(list.PointToScreen(bounds.Location)), bounds.Size);
            editor.Text = text;
            editor.Visible = true;
            editor.BringToFront();
            editor.Focus();
        }
    }

    public class WSListViewItemCollection : IEnumerable
    {
        private readonly ListView.ListViewItemCollection items;

        public WSListViewItemCollection(ListView.ListViewItemCollection items)
        {
            this.items = items;
        }

        public WSListViewItem this[int index] { get { return (WSListViewItem)items[index]; } }
        public int Count { get { return items.Count; } }
        public void Add(WSListViewItem item) { items.Add(item); }
        public void Insert(int index, WSListViewItem item) { items.Insert(index, item); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public int IndexOf(WSListViewItem item) { return items.IndexOf(item); }
        public void Clear() { items.Clear(); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class WSSelectedItemCollection
    {
        private readonly ListView.SelectedListViewItemCollection items;

        public WSSelectedItemCollection(ListView.SelectedListViewItemCollection items)
        {
            this.items = items;
        }

        public WSListViewItem this[int index] { get { return (WSListViewItem)items[index]; } }
        public int Count { get { return items.Count; } }
    }

    public class WSListView : ListView
    {
        public event WSGetEditControlEventHandler GetEditControl;
        public event WSListViewItemMouseHoverEventHandler ItemMouseHover;

        public Color BorderColor { get; set; }
        public int HeaderHeight { get; set; }
        public string HeaderSkin { get; set; }
        /// <summary>
        /// Recorded only: the designer's empty size is the skin's "none", which mono's ListView
        /// refuses.
        /// </summary>
        public new Size TileSize { get; set; }
        internal Control CustomEditor;

        public new WSListViewItemCollection Items { get { return new WSListViewItemCollection(base.Items); } }
        public new WSSelectedItemCollection SelectedItems { get { return new WSSelectedItemCollection(base.SelectedItems); } }

        public new WSListViewItem FocusedItem
        {
            get { return (WSListViewItem)base.FocusedItem; }
            set { base.FocusedItem = value; }
        }

        public new WSListViewItem GetItemAt(int x, int y)
        {
            return (WSListViewItem)base.GetItemAt(x, y);
        }

        public int SelectedIndex
        {
            get { return base.SelectedIndices.Count > 0 ? base.SelectedIndices[0] : -1; }
        }

        public int FocusIndex
        {
            get { return base.FocusedItem == null ? -1 : base.FocusedItem.Index; }
            set { base.FocusedItem = base.Items[value]; }
        }

        /// <summary>
        /// Opens no update: mono's list lays out no item while one is open, and its callers read
        /// item positions inside an update, as the skinned list allows.
        /// </summary>
        public new void BeginUpdate() { }
        public new void EndUpdate() { }

        internal Control RaiseGetEditControl()
        {
            IntPtr handle = IntPtr.Zero;
            if (GetEditControl != null)
                GetEditControl(this, out handle);
            return handle == IntPtr.Zero ? null : Control.FromHandle(handle);
        }

        /// <summary>
        /// Hides the editor that BeginEditSubItem showed.
        /// </summary>
        public void DismissCustomEdit(bool accept)
        {
            if (CustomEditor != null)
            {
                CustomEditor.Visible = false;
                CustomEditor = null;
            }
        }
    }
}
