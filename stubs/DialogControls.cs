// Stand-in for the host program's dialog API (the host can't be had here): the ready-made controls
// of a plug-in dialog (button bar, save/load of named attribute files, catalog choosers, the rebar
// selection form and an image combo box), written as plain WinForms controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Plugins;

namespace Tekla.Structures.Dialog.UIControls
{
    /// <summary>The button bar of a plug-in dialog.</summary>
    public class OkApplyModifyGetOnOffCancel : UserControl
    {
        public event EventHandler OkClicked, ApplyClicked, ModifyClicked, GetClicked, OnOffClicked, CancelClicked;

        public Button OkButton { get; }
        public Button ApplyButton { get; }
        public Button ModifyButton { get; }
        public Button GetButton { get; }
        public Button OnOffButton { get; }
        public Button CancelButton { get; }

        public OkApplyModifyGetOnOffCancel()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 6, RowCount = 1 };
            OkButton = Add(layout, "OK", () => OkClicked);
            ApplyButton = Add(layout, "Apply", () => ApplyClicked);
            ModifyButton = Add(layout, "Modify", () => ModifyClicked);
            GetButton = Add(layout, "Get", () => GetClicked);
            OnOffButton = Add(layout, "On/Off", () => OnOffClicked);
            CancelButton = Add(layout, "Cancel", () => CancelClicked);
            Controls.Add(layout);
            Size = new Size(480, 32);
        }

        private Button Add(TableLayoutPanel layout, string text, Func<EventHandler> handler)
        {
            var button = new Button { Text = text, Dock = DockStyle.Fill };
            button.Click += (s, e) => handler()?.Invoke(this, EventArgs.Empty);
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / 6));
            layout.Controls.Add(button);
            return button;
        }
    }

    /// <summary>Saves the dialog's values to a named attribute file and loads them back;
    /// loads "standard" (where it exists) when the dialog opens.</summary>
    public class SaveLoad : UserControl
    {
        public const string StandardName = "standard";
        private readonly ComboBox nameBox;
        private Form hookedForm;

        public SaveLoad()
        {
            nameBox = new ComboBox { Text = StandardName, Dock = DockStyle.Fill };
            nameBox.Items.Add(StandardName);
            var save = new Button { Text = "Save", Dock = DockStyle.Right, Width = 70 };
            var load = new Button { Text = "Load", Dock = DockStyle.Right, Width = 70 };
            save.Click += (s, e) => SaveValues(nameBox.Text);
            load.Click += (s, e) => LoadValues(nameBox.Text);
            Controls.Add(nameBox);
            Controls.Add(load);
            Controls.Add(save);
            Size = new Size(320, 26);
        }

        /// <summary>The name in the name box.</summary>
        public string PresetName
        {
            get { return nameBox.Text; }
            set { nameBox.Text = value; }
        }

        /// <summary>Writes the form's bound values to the attribute file of that name.</summary>
        public void SaveValues(string name)
        {
            FormBase form = FindForm() as FormBase;
            if (form == null || string.IsNullOrWhiteSpace(name))
                return;
            AttributeStore.Write(form.PluginName, form.GetBoundValues(), name.Trim());
            if (!nameBox.Items.Contains(name.Trim()))
                nameBox.Items.Add(name.Trim());
        }

        /// <summary>Reads the attribute file of that name into the form; false when there is none.</summary>
        public bool LoadValues(string name)
        {
            FormBase form = FindForm() as FormBase;
            if (form == null || string.IsNullOrWhiteSpace(name))
                return false;
            Dictionary<string, string> values = AttributeStore.Read(form.PluginName, name.Trim());
            if (values.Count == 0)
                return false;
            form.SetBoundValues(values);
            nameBox.Text = name.Trim();
            return true;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            HookForm(this, e);
        }

        // The control may be put into a container before that container is on the form, so
        // watch the topmost parent until a form is found.
        private void HookForm(object sender, EventArgs e)
        {
            Form form = FindForm();
            if (form == null)
            {
                Control top = this;
                while (top.Parent != null)
                    top = top.Parent;
                if (top != this)
                {
                    top.ParentChanged -= HookForm;
                    top.ParentChanged += HookForm;
                }
                return;
            }
            if (form == hookedForm)
                return;
            if (hookedForm != null)
                hookedForm.Load -= OnFormLoad;
            hookedForm = form;
            form.Load += OnFormLoad;
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            LoadValues(StandardName);
        }
    }

    /// <summary>A "..." button choosing a profile of the catalog.</summary>
    public class ProfileCatalog : UserControl
    {
        public event EventHandler SelectionDone;
        public string SelectedProfile { get; set; } = string.Empty;

        public ProfileCatalog()
        {
            CatalogChooser.AddButton(this, () => CatalogChooser.Show(this, "Profiles", CatalogFile.ProfileNames(), SelectedProfile), Choose);
        }

        /// <summary>Sets the selection and raises SelectionDone (what the chooser's OK does).</summary>
        public void Choose(string name)
        {
            SelectedProfile = name;
            SelectionDone?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A "..." button choosing a material of the catalog.</summary>
    public class MaterialCatalog : UserControl
    {
        public event EventHandler SelectionDone;
        public string SelectedMaterial { get; set; } = string.Empty;

        public MaterialCatalog()
        {
            CatalogChooser.AddButton(this, () => CatalogChooser.Show(this, "Materials", CatalogFile.MaterialNames(), SelectedMaterial), Choose);
        }

        /// <summary>Sets the selection and raises SelectionDone (what the chooser's OK does).</summary>
        public void Choose(string name)
        {
            SelectedMaterial = name;
            SelectionDone?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The "..." button and the small modal list dialog of the catalog choosers.</summary>
    internal static class CatalogChooser
    {
        public static void AddButton(UserControl owner, Func<string> show, Action<string> choose)
        {
            var button = new Button { Text = "...", Dock = DockStyle.Fill };
            button.Click += (s, e) =>
            {
                string name = show();
                if (name != null)
                    choose(name);
            };
            owner.Controls.Add(button);
            owner.Size = new Size(30, 23);
        }

        /// <summary>The chosen name, or null when cancelled.</summary>
        public static string Show(IWin32Window owner, string title, List<string> names, string current)
        {
            using (var dialog = new Form { Text = title, Size = new Size(300, 400), StartPosition = FormStartPosition.CenterParent,
                                           MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                var list = new ListBox { Dock = DockStyle.Fill };
                list.Items.AddRange(names.ToArray());
                list.SelectedItem = names.Contains(current) ? current : null;
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                list.DoubleClick += (s, e) => { if (list.SelectedItem != null) dialog.DialogResult = DialogResult.OK; };
                dialog.Controls.Add(list);
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                if (dialog.ShowDialog(owner) != DialogResult.OK || list.SelectedItem == null)
                    return null;
                return (string)list.SelectedItem;
            }
        }
    }

    /// <summary>Lists rebar catalog items; OK takes the selected item's size and grade and the radius in the box.</summary>
    public class ReinforcementSelectionForm : Form
    {
        private readonly List<RebarItem> items;

        /// <summary>One line per given item, in the given order.</summary>
        public ListBox RebarList { get; }
        /// <summary>The bending radius (invariant culture); filled from the selected item.</summary>
        public TextBox RadiusBox { get; }

        public string SelectedSize { get; private set; }
        public string SelectedGrade { get; private set; }
        public double SelectedBendingRadius { get; private set; }

        public ReinforcementSelectionForm(List<RebarItem> items, string size, string grade, double bendingRadius)
        {
            SelectedSize = size;
            SelectedGrade = grade;
            SelectedBendingRadius = bendingRadius;
            Text = "Reinforcement";
            Size = new Size(360, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            this.items = items ?? new List<RebarItem>();
            RebarList = new ListBox { Dock = DockStyle.Fill };
            foreach (RebarItem item in this.items)
                RebarList.Items.Add(Describe(item));
            RadiusBox = new TextBox { Dock = DockStyle.Fill, Text = bendingRadius.ToString(CultureInfo.InvariantCulture) };
            RebarList.SelectedIndexChanged += (s, e) =>
            {
                RebarItem item = Selected();
                if (item != null)
                    RadiusBox.Text = RadiusOf(item).ToString(CultureInfo.InvariantCulture);
            };
            // preselect the passed size and grade, keeping the passed radius
            RebarList.SelectedIndex = this.items.FindIndex(item => SizeOf(item) == size && GradeOf(item) == grade);
            RadiusBox.Text = bendingRadius.ToString(CultureInfo.InvariantCulture);

            var ok = new Button { Text = "OK", Width = 80 };
            var cancel = new Button { Text = "Cancel", Width = 80, DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => Confirm();
            var radiusLabel = new Label { Text = "Bending radius", AutoSize = true, Anchor = AnchorStyles.Left };
            var bottom = new TableLayoutPanel { Dock = DockStyle.Bottom, ColumnCount = 4, RowCount = 1, Height = 32 };
            bottom.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            bottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            bottom.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            bottom.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            bottom.Controls.Add(radiusLabel);
            bottom.Controls.Add(RadiusBox);
            bottom.Controls.Add(ok);
            bottom.Controls.Add(cancel);
            Controls.Add(RebarList);
            Controls.Add(bottom);
            AcceptButton = ok;
            CancelButton = cancel;
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>What OK does: takes the selected item's size and grade and the radius in the box
        /// (an unreadable radius keeps the old one), sets DialogResult.OK.</summary>
        public void Confirm()
        {
            RebarItem item = Selected();
            if (item != null)
            {
                SelectedSize = SizeOf(item);
                SelectedGrade = GradeOf(item);
            }
            double radius;
            if (double.TryParse(RadiusBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out radius))
                SelectedBendingRadius = radius;
            DialogResult = DialogResult.OK; // closes the form when shown modally
        }

        private RebarItem Selected()
        {
            int i = RebarList.SelectedIndex;
            return i >= 0 && i < items.Count ? items[i] : null;
        }

        private static string SizeOf(RebarItem item) { return item.Size; }
        private static string GradeOf(RebarItem item) { return item.Grade; }
        private static double RadiusOf(RebarItem item) { return item.BendRadius; }

        private static string Describe(RebarItem item)
        {
            return SizeOf(item) + "  " + GradeOf(item) + "  r = " + RadiusOf(item).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A combo box whose item i shows image i of ImageList (a missing picture stays blank).</summary>
    public class ImageListComboBox : UserControl
    {
        private ImageList imageList;

        /// <summary>The inner combo box; its Parent is this control.</summary>
        public ComboBox ComboBox { get; }

        public ImageListComboBox()
        {
            ComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, DrawMode = DrawMode.OwnerDrawFixed };
            ComboBox.DrawItem += OnDrawItem;
            ComboBox.DropDown += (s, e) => FillItems();
            Controls.Add(ComboBox);
            Size = new Size(120, ComboBox.Height);
        }

        public ImageList ImageList
        {
            get { return imageList; }
            set
            {
                imageList = value;
                if (value != null)
                    ComboBox.ItemHeight = Math.Max(ComboBox.ItemHeight, value.ImageSize.Height + 2);
                ComboBox.Invalidate();
            }
        }

        public ComboBox.ObjectCollection Items
        {
            get { return ComboBox.Items; }
        }

        public int SelectedIndex
        {
            get { return ComboBox.SelectedIndex; }
            set
            {
                FillItems();
                ComboBox.SelectedIndex = value;
            }
        }

        // One item per image: items missing for the ImageList's images are added as their index.
        private void FillItems()
        {
            if (imageList == null)
                return;
            for (int i = ComboBox.Items.Count; i < imageList.Images.Count; i++)
                ComboBox.Items.Add(i.ToString(CultureInfo.InvariantCulture));
        }

        private void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && imageList != null && e.Index < imageList.Images.Count)
                e.Graphics.DrawImage(imageList.Images[e.Index], e.Bounds.Left + 1, e.Bounds.Top + 1);
            e.DrawFocusRectangle();
        }
    }
}
