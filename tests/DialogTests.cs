using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CS_Spiral_concrete_stairs_Net_m006;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Plugins;
using Xunit;

namespace Tests
{
    /// <summary>The dialog edits the plug-in's attributes through the bound controls.</summary>
    public class DialogTests
    {
        /// <summary>
        /// Reads a private control field by name. A misspelt name makes GetField return null, and
        /// GetValue then throws.
        /// </summary>
        private static T C<T>(MainForm form, string field)
        {
            return (T)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// File.Delete does nothing if the file is missing, so this also works after a test that
        /// failed before writing anything.
        /// </summary>
        private static void Delete(string preset = null)
        {
            File.Delete(AttributeStore.FileName(TestSupport.PluginName, preset));
        }

        [Fact]
        public void OpensWithTabsAndVersionLabel()
        {
            using (var form = new MainForm())
            {
                form.Show();
                TabControl tabs = C<TabControl>(form, "tabs");
                // Six pages: general, second, fourth, fifth, sixth, then third last.
                Assert.Equal(6, tabs.TabCount);
                Assert.Same(C<TabPage>(form, "generalTab"), tabs.TabPages[0]);
                // The general page is both first and selected on opening.
                Assert.Same(tabs.TabPages[0], tabs.SelectedTab);
                Assert.Equal(typeof(MainForm).Assembly.GetName().Version.ToString(), C<Label>(form, "versionLabel").Text);
                form.Close();
            }
        }

        [Fact]
        public void ApplyGetAndModifyGoThroughTheStoredAttributes()
        {
            using (var form = new MainForm())
            {
                form.Show(); // the button bar's clicks need a shown form
                OkApplyModifyGetOnOffCancel bar = C<OkApplyModifyGetOnOffCancel>(form, "buttonBar");
                TextBox depth = C<TextBox>(form, "secondText3"), name = C<TextBox>(form, "secondText4");
                ComboBox top = C<ComboBox>(form, "secondCombo3");
                ImageListComboBox chamfer = C<ImageListComboBox>(form, "fourthImageComboE");
                depth.Text = "250.5";
                name.Text = "STEP";
                top.SelectedIndex = 3;
                chamfer.SelectedIndex = 2;
                bar.ApplyButton.PerformClick();
                // Reads back the stored attributes rather than the controls, so this checks what
                // Apply actually wrote.
                PluginData data = (PluginData)AttributeStore.CreateData(typeof(PluginData), TestSupport.PluginName);
                Assert.Equal(250.5, data.depthBoxValue);
                Assert.Equal("STEP", data.nameBoxString);
                Assert.Equal(3, data.topComboBoxIndex);
                Assert.Equal(2, data.BottomChamferType1);
                Assert.Equal(int.MinValue, data.bottomComboBoxIndex); // no selection: unset

                depth.Text = "1";
                name.Text = "";
                top.SelectedIndex = 0;
                chamfer.SelectedIndex = 0;
                // Get overwrites the edits above with the values Apply stored.
                bar.GetButton.PerformClick();
                Assert.Equal("250.5", depth.Text);
                Assert.Equal("STEP", name.Text);
                Assert.Equal(3, top.SelectedIndex);
                Assert.Equal(2, chamfer.SelectedIndex);

                depth.Text = "300";
                name.Text = "OTHER";
                // Modify writes only the attributes whose filter box is checked. That is why
                // nameBox keeps "STEP" although the text now says "OTHER".
                C<CheckBox>(form, "secondCheck4").Checked = true; // depthBox only
                bar.ModifyButton.PerformClick();
                data = (PluginData)AttributeStore.CreateData(typeof(PluginData), TestSupport.PluginName);
                Assert.Equal(300, data.depthBoxValue);
                Assert.Equal("STEP", data.nameBoxString);
                Assert.Equal(3, data.topComboBoxIndex);
                form.Close();
            }
            Delete();
        }

        [Fact]
        public void SaveThenLoadRestoresAPreset()
        {
            try
            {
                using (var form = new MainForm())
                {
                    SaveLoad saveLoad = C<SaveLoad>(form, "saveLoadControl");
                    TextBox size = C<TextBox>(form, "fifthText5"), radius = C<TextBox>(form, "fifthText1");
                    ComboBox create = C<ComboBox>(form, "fifthCombo1");
                    size.Text = "16";
                    radius.Text = "64";
                    create.SelectedIndex = 2;
                    saveLoad.SaveValues("preset1");
                    size.Text = "8";
                    radius.Text = "";
                    create.SelectedIndex = 0;
                    // Loading an unknown preset returns false and leaves the controls as they
                    // were.
                    Assert.False(saveLoad.LoadValues("missing"));
                    Assert.Equal("8", size.Text);
                    Assert.True(saveLoad.LoadValues("preset1"));
                    Assert.Equal("16", size.Text);
                    Assert.Equal("64", radius.Text);
                    Assert.Equal(2, create.SelectedIndex);
                    Assert.Equal("preset1", saveLoad.PresetName);
                    // The standard preset is what a newly opened dialog loads, as the second form
                    // checks.
                    saveLoad.SaveValues(SaveLoad.StandardName);
                }
                using (var form = new MainForm())
                {
                    form.Show(); // "standard" is loaded when the dialog opens
                    Assert.Equal("16", C<TextBox>(form, "fifthText5").Text);
                    Assert.Equal(2, C<ComboBox>(form, "fifthCombo1").SelectedIndex);
                    form.Close();
                }
            }
            finally
            {
                // Runs even when an assert fails, so no preset leaks into other tests.
                Delete("preset1");
                Delete(SaveLoad.StandardName);
            }
        }

        [Fact]
        public void EnableRulesFollowTheCombos()
        {
            using (var form = new MainForm())
            {
                form.Show();
                ComboBox bottom = C<ComboBox>(form, "secondCombo2"), top = C<ComboBox>(form, "secondCombo3");
                TextBox bottomBox = C<TextBox>(form, "secondText12"), topBox = C<TextBox>(form, "secondText11"), levelBox = C<TextBox>(form, "secondText8");
                bottom.SelectedIndex = 0;
                Assert.False(bottomBox.Enabled);
                bottom.SelectedIndex = 1;
                Assert.True(bottomBox.Enabled);
                bottom.SelectedIndex = -1; // other indices keep the state
                Assert.True(bottomBox.Enabled);

                // Each tuple is (top index, topBox enabled, levelBox enabled).
                foreach (var c in new[] { (0, false, false), (1, true, false), (2, true, false), (3, false, true) })
                {
                    top.SelectedIndex = c.Item1;
                    Assert.Equal(c.Item2, topBox.Enabled);
                    Assert.Equal(c.Item3, levelBox.Enabled);
                }

                // the first-step option swaps the bottom-step controls (visibility is read on the shown page)
                C<TabControl>(form, "tabs").SelectedTab = C<TabPage>(form, "fourthTab");
                ComboBox firstStep = C<ComboBox>(form, "fourthCombo1");
                Control[] withFirst = { C<Control>(form, "fourthText1"), C<Control>(form, "fourthCheck33"), C<Control>(form, "fourthImageD"), C<Control>(form, "fourthImageComboA") };
                Control[] withSecond = { C<Control>(form, "fourthImageA"), C<Control>(form, "fourthImageComboD") };
                // Going back to 0 checks that the swap reverses, not just that it happens once.
                foreach (int option in new[] { 0, 1, 0 })
                {
                    firstStep.SelectedIndex = option;
                    Assert.All(withFirst, c => Assert.Equal(option == 0, c.Visible));
                    Assert.All(withSecond, c => Assert.Equal(option == 1, c.Visible));
                }

                // a chamfer-type combo (middle set, chamfer 1) enables its X/Y boxes: none, both, one side
                ImageListComboBox type = C<ImageListComboBox>(form, "fourthImageComboH");
                TextBox x = C<TextBox>(form, "fourthText24"), y = C<TextBox>(form, "fourthText23");
                // Each tuple is (chamfer type, X enabled, Y enabled). Type 1 comes first so that
                // type 0 has to disable boxes that are enabled.
                foreach (var c in new[] { (1, true, true), (0, false, false), (2, true, false) })
                {
                    type.SelectedIndex = c.Item1;
                    Assert.Equal(c.Item2, x.Enabled);
                    Assert.Equal(c.Item3, y.Enabled);
                }
                form.Close();
            }
        }

        [Fact]
        public void CatalogChoiceFillsItsTextBox()
        {
            using (var form = new MainForm())
            {
                // The form is not shown; choosing in a catalog still fills its bound text box.
                C<ProfileCatalog>(form, "profileSelector").Choose("HEA200");
                C<MaterialCatalog>(form, "materialSelector").Choose("C30/37");
                C<MaterialCatalog>(form, "materialSelectorB").Choose("C25/30");
                C<MaterialCatalog>(form, "sixthMaterialSelector").Choose("S235");
                Assert.Equal("HEA200", form.GetAttributeValue<string>(C<TextBox>(form, "secondText13")));
                Assert.Equal("C30/37", form.GetAttributeValue<string>(C<TextBox>(form, "thirdText")));
                Assert.Equal("C25/30", form.GetAttributeValue<string>(C<TextBox>(form, "secondText19")));
                Assert.Equal("S235", form.GetAttributeValue<string>(C<TextBox>(form, "sixthText6")));
            }
        }

        [Fact]
        public void RebarSelectionWritesSizeGradeAndRadiusBack()
        {
            using (var form = new MainForm())
            {
                TextBox size = C<TextBox>(form, "fifthText5"), grade = C<TextBox>(form, "fifthText7"), radius = C<TextBox>(form, "fifthText1");
                size.Text = "12";
                grade.Text = "B500A";
                radius.Text = "50";
                string preselected = null;
                bool driven = false;
                EventHandler drive = null;
                // ConvertAttributes does not return while the selection dialog is open, so the
                // dialog is driven from Application.Idle. The flag and the unsubscribe keep it to
                // one pass even though Idle fires repeatedly.
                drive = (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<ReinforcementSelectionForm>().FirstOrDefault();
                    if (dialog == null || driven)
                        return;
                    driven = true;
                    Application.Idle -= drive;
                    preselected = dialog.RebarList.SelectedItem + " / " + dialog.RadiusBox.Text;
                    // List entries use two spaces between size and grade, as the preselected text
                    // shows. FindIndex returns -1 if no entry matches.
                    dialog.RebarList.SelectedIndex = dialog.RebarList.Items.Cast<string>().ToList().FindIndex(i => i.StartsWith("16  B500B"));
                    dialog.Confirm();
                    dialog.Close();
                };
                Application.Idle += drive;
                try
                {
                    typeof(MainForm).GetMethod("ConvertAttributes", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(form, new object[] { null, EventArgs.Empty });
                }
                finally
                {
                    // Detach again here in case the dialog never opened, so the handler cannot
                    // fire during later tests.
                    Application.Idle -= drive;
                }
                // Fails if the selection dialog was never shown.
                Assert.True(driven);
                Assert.Equal("12  B500A  r = 48 / 50", preselected); // the passed radius is kept
                Assert.Equal("16", size.Text);
                Assert.Equal("B500B", grade.Text);
                // The radius comes from the chosen entry and overwrites the 50 typed in before.
                Assert.Equal("64", radius.Text);
            }
        }
    }
}
