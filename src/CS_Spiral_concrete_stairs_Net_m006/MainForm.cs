/*
 * Runs a Tekla Structures plugin dialog: a tabbed form whose inputs the PluginFormBase base class
 * binds to plugin attributes, with the button bar handlers passing Apply, Modify, Get and
 * selection toggling straight to that base. The other handlers keep the form consistent as the
 * user edits: combo selections enable, disable or show dependent controls, catalog selectors copy
 * a chosen profile or material into a text box, and a rebar lookup rewrites three reinforcement
 * fields. The fourth tab's opening mode and side-mode combos find their dependent controls by name
 * fragments fetched through StringResolver, so designer control names and those looked-up strings
 * must stay in step. The constructor must run InitializeComponent before the positioning, help and
 * localization helpers, because they use controls it creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Tekla.Structures;
using Tekla.Structures.Datatype;
using Tekla.Structures.Model;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Filtering.Categories;

// The plugin base
using Tekla.Structures.Plugins;

// Dialog
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;

// Tools
using cs_net_lib;
using Model = Tekla.Structures.Model.Model;
using ImageList = System.Windows.Forms.ImageList;

namespace CS_Spiral_concrete_stairs_Net_m006
{
	public partial class MainForm : Tekla.Structures.Dialog.PluginFormBase
	{
		// Component
		private CSLocalization   localization;

		// Form
		private IContainer   components;
		private TableLayoutPanel   mainLayout;
		private TableLayoutPanel   buttonLayout;
		private OkApplyModifyGetOnOffCancel   buttonBar;
		private TabControl   tabs;

		// Tab General
		private TabPage   generalTab;
		private CheckBox   generalCheckA;
		private ComboBox   generalComboA;
		private Label   generalLabelA;
		private CheckBox   generalCheckB;
		private ComboBox   generalComboB;
		private Label   generalLabelB;
		private CheckBox   generalCheckC;
		private ComboBox   generalComboC;
		private Label   generalLabelC;

		// Tab 2
		private TabPage   secondTab;
		private CheckBox   secondCheck1;
		private ComboBox   secondCombo1;
		private Label   secondLabel1;
		private CheckBox   secondCheck2;
		private TextBox   secondText1;
		private CheckBox   secondCheck3;
		private TextBox   secondText2;
		private CheckBox   secondCheck4;
		private TextBox   secondText3;
		private CheckBox   secondCheck5;
		private CheckBox   secondCheck6;
		private CheckBox   secondCheck7;
		private CheckBox   secondCheck8;
		private CheckBox   secondCheck9;
		private CheckBox   secondCheck10;
		private CheckBox   secondCheck11;
		private CheckBox   secondCheck12;
		private CheckBox   secondCheck13;
		private CheckBox   secondCheck14;
		private CheckBox   secondCheck15;
		private CheckBox   secondCheck16;
		private TextBox   secondText4;
		private TextBox   secondText5;
		private TextBox   secondText6;
		private TextBox   secondText7;
		private Label   secondLabel2;
		private Label   secondLabel3;
		private Label   secondLabel4;
		private Label   secondLabel5;
		private Label   secondLabel6;
		/// <summary>
		/// secondText8 and secondText11 follow secondCombo3 in UpdateSwStEnabled, and secondText12
		/// follows secondCombo2 in UpdateSxEnabled.
		/// </summary>
		private TextBox   secondText8;
		private TextBox   secondText9;
		private TextBox   secondText10;
		private TextBox   secondText11;
		private TextBox   secondText12;
		private ComboBox   secondCombo2;
		private ComboBox   secondCombo3;
		private ComboBox   secondCombo4;
		private Label   secondLabel7;
		private CheckBox   secondCheck17;
		private CheckBox   secondCheck18;
		private TextBox   secondText13;
		private Label   secondLabel8;
		/// <summary>
		/// Each catalog selector's choice is copied into a text box by a handler below:
		/// profileSelector into secondText13 and materialSelector into thirdText.
		/// </summary>
		private ProfileCatalog   profileSelector;
		private MaterialCatalog   materialSelector;
		private CheckBox   secondCheck19;
		private ComboBox   secondCombo5;
		private Label   secondLabel9;
		private CheckBox   secondCheck20;
		private TextBox   secondText14;
		private CheckBox   secondCheck21;
		private TextBox   secondText15;
		private CheckBox   secondCheck22;
		private TextBox   secondText16;
		private CheckBox   secondCheck23;
		private TextBox   secondText17;
		private CheckBox   secondCheck24;
		private TextBox   secondText18;
		private Label   secondLabel10;
		private CheckBox   secondCheck25;
		private TextBox   secondText19;
		private Label   secondLabel11;
		/// <summary>
		/// The material chosen here is copied into secondText19 by OnSecondMaterialChanged.
		/// </summary>
		private MaterialCatalog   materialSelectorB;
		private CheckBox   secondCheck26;
		private TextBox   secondText20;
		private Label   secondLabel12;
		private CheckBox   secondCheck27;
		private TextBox   secondText21;
		private Label   secondLabel13;
		private CheckBox   secondCheck28;
		private TextBox   secondText22;
		private Label   secondLabel14;

		// Tab 3
		private TabPage   thirdTab;
		private PictureBox   thirdImage;
		private Label   thirdLabelA;
		private Label   thirdLabelB;
		/// <summary>
		/// Filled in the constructor from cs_net_lib.Constants.GetProtectedVersion.
		/// </summary>
		private Label   versionLabel;
		private TextBox   thirdText;

		// Interface
		private Tekla.Structures.Dialog.UIControls.SaveLoad   saveLoadControl;

		// Dialog Windows
		private HelpProvider   helpProvider;

		// Tab 4
		private TabPage   fourthTab;
		private PictureBox   fourthImageA;
		private PictureBox   fourthImageB;
		private PictureBox   fourthImageC;
		/// <summary>
		/// Each ImageListComboBox wraps an inner ComboBox; change events come from that inner box,
		/// which is why OnImageComboChanged goes through its Parent.
		/// </summary>
		private ImageListComboBox   fourthImageComboA;
		private ImageList   fourthImageListA;
		private ImageListComboBox   fourthImageComboB;
		private ImageList   fourthImageListB;
		private ImageListComboBox   fourthImageComboC;
		private ImageListComboBox   fourthImageComboD;
		private PictureBox   fourthImageD;
		private ImageList   fourthImageListC;
		private CheckBox   fourthCheck1;
		private CheckBox   fourthCheck2;
		private CheckBox   fourthCheck3;
		private CheckBox   fourthCheck4;
		/// <summary>
		/// fourthCombo1 switches between two sets of visible controls (index 0 or 1), and
		/// fourthCombo2's index is cast straight to ViewMode, so the item order in these combos
		/// must match those handlers.
		/// </summary>
		private ComboBox   fourthCombo1;
		private ComboBox   fourthCombo2;
		/// <summary>
		/// fourthText1 is shown or hidden by UpdateFirstStepOptionVisibility and separately enabled
		/// by every opening mode except noOpening in ApplyViewModeChanged.
		/// </summary>
		private TextBox   fourthText1;
		private TextBox   fourthText2;
		private TextBox   fourthText3;
		private TextBox   fourthText4;
		private TextBox   fourthText5;
		private TextBox   fourthText6;
		private TextBox   fourthText7;
		private TextBox   fourthText8;
		private TextBox   fourthText9;
		private TextBox   fourthText10;
		private CheckBox   fourthCheck5;
		private CheckBox   fourthCheck6;
		private CheckBox   fourthCheck7;
		private CheckBox   fourthCheck8;
		private CheckBox   fourthCheck9;
		private CheckBox   fourthCheck10;
		private CheckBox   fourthCheck11;
		private CheckBox   fourthCheck12;
		private CheckBox   fourthCheck13;
		private CheckBox   fourthCheck14;
		private CheckBox   fourthCheck15;
		private CheckBox   fourthCheck16;
		private CheckBox   fourthCheck17;
		private CheckBox   fourthCheck18;
		private CheckBox   fourthCheck19;
		private CheckBox   fourthCheck20;
		private CheckBox   fourthCheck21;
		private CheckBox   fourthCheck22;
		private CheckBox   fourthCheck23;
		private CheckBox   fourthCheck24;
		private CheckBox   fourthCheck25;
		private CheckBox   fourthCheck26;
		private CheckBox   fourthCheck27;
		private CheckBox   fourthCheck28;
		private CheckBox   fourthCheck29;
		private CheckBox   fourthCheck30;
		private CheckBox   fourthCheck31;
		private CheckBox   fourthCheck32;
		private CheckBox   fourthCheck33;
		private CheckBox   fourthCheck34;
		private CheckBox   fourthCheck35;
		/// <summary>
		/// fourthText11 to fourthText28 are enabled and disabled in pairs by UpdateControlStates,
		/// each pair chosen by the name of the image combo that changed.
		/// </summary>
		private TextBox   fourthText11;
		private TextBox   fourthText12;
		private CheckBox   fourthCheck36;
		private TextBox   fourthText13;
		private TextBox   fourthText14;
		private CheckBox   fourthCheck37;
		private TextBox   fourthText15;
		private TextBox   fourthText16;
		private CheckBox   fourthCheck38;
		private CheckBox   fourthCheck39;
		private CheckBox   fourthCheck40;
		private CheckBox   fourthCheck41;
		private CheckBox   fourthCheck42;
		private CheckBox   fourthCheck43;
		private TextBox   fourthText17;
		private TextBox   fourthText18;
		private TextBox   fourthText19;
		private TextBox   fourthText20;
		private TextBox   fourthText21;
		private TextBox   fourthText22;
		private TextBox   fourthText23;
		private TextBox   fourthText24;
		private TextBox   fourthText25;
		private TextBox   fourthText26;
		private TextBox   fourthText27;
		private TextBox   fourthText28;
		private Label   fourthLabel1;
		private Label   fourthLabel2;
		private Label   fourthLabel3;
		private Label   fourthLabel4;
		private Label   fourthLabel5;
		private Label   fourthLabel6;
		private Label   fourthLabel7;
		private Label   fourthLabel8;
		private Label   fourthLabel9;
		private ImageListComboBox   fourthImageComboE;
		private ImageList   fourthImageListD;
		private Label   fourthLabel10;
		private Label   fourthLabel11;
		private ImageListComboBox   fourthImageComboF;
		private ImageListComboBox   fourthImageComboG;
		private ImageListComboBox   fourthImageComboH;
		private ImageListComboBox   fourthImageComboI;
		private ImageListComboBox   fourthImageComboJ;
		private ImageListComboBox   fourthImageComboK;
		private ImageListComboBox   fourthImageComboL;
		private ImageListComboBox   fourthImageComboM;
		private Label   fourthLabel12;
		private Label   fourthLabel13;
		private CheckBox   fourthCheck44;
		private TextBox   fourthText29;
		private TeklaPalette   colorPalette;

		// Tab 5
		private TabPage   fifthTab;
		private PictureBox   fifthImage;
		private CheckBox   fifthCheck1;
		private CheckBox   fifthCheck2;
		private CheckBox   fifthCheck3;
		private CheckBox   fifthCheck4;
		private CheckBox   fifthCheck5;
		private CheckBox   fifthCheck6;
		private CheckBox   fifthCheck7;
		private CheckBox   fifthCheck8;
		private CheckBox   fifthCheck9;
		private CheckBox   fifthCheck10;
		private CheckBox   fifthCheck11;
		private CheckBox   fifthCheck12;
		/// <summary>
		/// fifthText1, fifthText5 and fifthText7 are both read and overwritten by
		/// ConvertAttributes, so their values change whenever that handler runs.
		/// </summary>
		private TextBox   fifthText1;
		private TextBox   fifthText2;
		private TextBox   fifthText3;
		private TextBox   fifthText4;
		private TextBox   fifthText5;
		private TextBox   fifthText6;
		private TextBox   fifthText7;
		private Label   fifthLabel1;
		private Label   fifthLabel2;
		private Label   fifthLabel3;
		private Label   fifthLabel4;
		private Label   fifthLabel5;
		private Label   fifthLabel6;
		private Label   fifthLabel7;
		private Label   fifthLabel8;
		private PictureBox   fifthImageB;
		private CheckBox   fifthCheck13;
		private Label   fifthLabel9;
		private TextBox   fifthText8;
		private ContextMenuStrip   fifthContextMenu;
		private ComboBox   fifthCombo1;
		private TextBox   fifthText9;
		private TextBox   fifthText10;
		private ComboBox   fifthCombo2;
		private TextBox   fifthText11;
		private TextBox   fifthText12;
		private CheckBox   fifthCheck14;
		private Button   fifthButton;
		private TextBox   fifthText13;
		private CheckBox   fifthCheck15;
		private CheckBox   fifthCheck16;
		private TextBox   fifthText14;

		// Tab 6
		private TabPage   sixthTab;
		private TextBox   sixthText1;
		private CheckBox   sixthCheck1;
		private TextBox   sixthText2;
		private CheckBox   sixthCheck2;
		private TextBox   sixthText3;
		private TextBox   sixthText4;
		private TextBox   sixthText5;
		private CheckBox   sixthCheck3;
		private CheckBox   sixthCheck4;
		private CheckBox   sixthCheck5;
		private Label   sixthLabel1;
		private Label   sixthLabel2;
		private Label   sixthLabel3;
		/// <summary>
		/// Its selection goes to sixthText6 both as text and as an attribute value in
		/// OnAbgMaterialChanged.
		/// </summary>
		private MaterialCatalog   sixthMaterialSelector;
		private Label   sixthLabel4;
		private Label   sixthLabel5;
		private Label   sixthLabel6;
		private Label   sixthLabel7;
		private TextBox   sixthText6;
		private CheckBox   sixthCheck6;
		private Label   sixthLabel8;
		private TextBox   sixthText7;
		private CheckBox   sixthCheck7;
		private TextBox   sixthText8;
		private CheckBox   sixthCheck8;
		private CheckBox   sixthCheck9;
		private TextBox   sixthText9;
		private Label   sixthLabel9;
		private CheckBox   sixthCheck10;
		private ComboBox   sixthCombo1;
		private Label   sixthLabel10;
		private ComboBox   sixthCombo2;
		private CheckBox   sixthCheck11;
		private Label   sixthLabel11;
		private CheckBox   sixthCheck12;
		private TextBox   sixthText10;

		// Main Model
		private Model   modelInstance = new Tekla.Structures.Model.Model();
		/// <summary>
		/// The order matters: helpProvider and saveLoadControl are created inside
		/// InitializeComponent, and Localize walks the finished control tree, so neither helper can
		/// run earlier.
		/// </summary>
		public MainForm()
		{

			// The InitializeComponent() call is required for Windows Forms designer support.
			this.InitializeComponent();

			// Set Position
			UIPosition uiPosition = new UIPosition(this, true);
			// The positioning and help helpers are constructed only for their effect on this form;
			// the locals are not used afterwards.
			UIHelp uiHelp = new UIHelp(this, this.helpProvider, this.saveLoadControl, StringResolver.LookupString(8552));
			// for localization
			this.localization = new CSLocalization(StringResolver.LookupString(8557));
			// Localization runs before the version label is set, so the version text is not
			// touched by the localizer.
			this.localization.Localize(this);

			//version label
			versionLabel.Text = cs_net_lib.Constants.GetProtectedVersion();
		}

		// Main model
		private Model ModelHandle
		{
			// modelInstance is created together with the form, so the getter always returns a
			// model object unless the setter replaces it.
			get {return this.modelInstance;}
			set {this.modelInstance = value;}
		}

		private void OnIgnoredEvent(object sender, EventArgs e)
		{
		}

		// looks up the reinforcing bar and writes its values back
		private void ConvertAttributes(object sender, EventArgs e)
		{
			// Reads the current size, grade and bending radius, asks the helper for a matching
			// stirrup bar, then writes what it returns back into the same three fields.
			RebarSelectionHelper rebarHelper = new RebarSelectionHelper();
			// GetAttributeValue reads through the plugin attribute binding rather than raw Text;
			// the bending radius is read as a double.
			RebarSelectionHelper.RebarSettings rebarSettings = new RebarSelectionHelper.RebarSettings(
				base.GetAttributeValue<string>(fifthText5),
				base.GetAttributeValue<string>(fifthText7),
				base.GetAttributeValue<double>(fifthText1),
				RebarSelectionHelper.RebarSettings.RebarKind.Stirrup);
			// The returned settings replace the local ones, so the writes below use the helper's
			// chosen values, not the user's input.
			rebarSettings = rebarHelper.SelectRebar(rebarSettings);

			// Writing through SetAttributeValue updates the bound attributes, not only the visible
			// text; grade goes back to fifthText7, size to fifthText5 and radius to fifthText1.
			base.SetAttributeValue(fifthText7, rebarSettings.Grade);
			base.SetAttributeValue(fifthText5, rebarSettings.Size);
			base.SetAttributeValue(fifthText1, rebarSettings.BendingRadius);
		}

		private void UpdateFirstStepOptionVisibility(object sender, EventArgs e)
		{
			// Index 0 shows fourthText1, fourthCheck33, fourthImageD and fourthImageComboA and
			// hides fourthImageA and fourthImageComboD; index 1 swaps the two sets exactly. Any
			// other index, such as -1 with nothing selected, leaves visibility as it is.
			if (fourthCombo1.SelectedIndex == 0)
			{
				fourthText1.Visible       = true;
				fourthCheck33.Visible     = true;
				fourthImageD.Visible      = true;
				fourthImageComboA.Visible = true;
				fourthImageA.Visible      = false;
				fourthImageComboD.Visible = false;
			}
			else if (fourthCombo1.SelectedIndex == 1)
			{
				fourthImageD.Visible      = false;
				fourthImageComboA.Visible = false;
				fourthText1.Visible       = false;
				fourthCheck33.Visible     = false;
				fourthImageComboD.Visible = true;
				fourthImageA.Visible      = true;
			}
		}

		private void ApplyViewModeChanged(object sender, EventArgs e)
		{
			// The cast does no range check: an index of -1 or past the enum still converts, so the
			// block before the switch runs and no case matches.
			ViewMode viewMode = (ViewMode)fourthCombo2.SelectedIndex;

			// Three lists of the fourth tab's direct children, filtered by three name fragments; a
			// control whose name holds more than one fragment sits in more than one list, and the
			// last Enable or Disable call on it wins.
			List<Control> primaryControls   = GetControlsContaining(fourthTab.Controls, StringResolver.LookupString(8516));
			List<Control> secondaryControls = GetControlsContaining(fourthTab.Controls, StringResolver.LookupString(8507));
			List<Control> tertiaryControls  = GetControlsContaining(fourthTab.Controls, StringResolver.LookupString(8498));

			// For every mode except noOpening, the secondary list first drops the controls the
			// exact-name predicate matches, so the switch below never enables or disables them;
			// then all primary controls are enabled and the matching ones get their layout
			// applied.
			if (viewMode != ViewMode.noOpening)
			{
				secondaryControls.RemoveAll(ControlHandlers.Instance.MatchesExactName);
				primaryControls.ForEach(ControlHandlers.Instance.EnableControl);
				primaryControls.FindAll(ControlHandlers.Instance.NameContainsPrimary).ForEach(ApplyLayoutToControl);
			}

			switch (viewMode)
			{
				// noOpening disables all three groups, primary last, so a control shared with
				// another group ends up disabled.
				case ViewMode.noOpening:
					secondaryControls.ForEach(ControlHandlers.Instance.DisableControl);
					tertiaryControls.ForEach(ControlHandlers.Instance.DisableControl);
					primaryControls.ForEach(ControlHandlers.Instance.DisableControl);
					break;

				// fourthText1 is enabled after the group calls in this and the cases below, so it
				// stays enabled even if a Disable call on one of the lists just reached it.
				case ViewMode.squareOpening_vertical:
					secondaryControls.ForEach(ControlHandlers.Instance.DisableControl);
					tertiaryControls.ForEach(ControlHandlers.Instance.DisableControl);
					fourthText1.Enabled = true;
					break;

				// Opening modes differ in which groups are on: square vertical enables only
				// primary, both vertical adds tertiary, square short adds secondary, both short
				// enables all three.
				case ViewMode.bothOpenings_vertical:
					secondaryControls.ForEach(ControlHandlers.Instance.DisableControl);
					tertiaryControls.ForEach(ControlHandlers.Instance.EnableControl);
					tertiaryControls.FindAll(ControlHandlers.Instance.NameContainsTertiary).ForEach(ApplyStyleToControl);
					fourthText1.Enabled = true;
					break;

				case ViewMode.squareOpening_vertical_short:
					secondaryControls.ForEach(ControlHandlers.Instance.EnableControl);
					tertiaryControls.ForEach(ControlHandlers.Instance.DisableControl);
					secondaryControls.FindAll(ControlHandlers.Instance.NameContainsSecondary).ForEach(ApplyValidationToControl);
					fourthText1.Enabled = true;
					break;

				case ViewMode.bothOpenings_vertical_short:
					secondaryControls.ForEach(ControlHandlers.Instance.EnableControl);
					tertiaryControls.ForEach(ControlHandlers.Instance.EnableControl);
					secondaryControls.FindAll(ControlHandlers.Instance.NameContainsSecondary).ForEach(ApplyBindingToControl);
					tertiaryControls.FindAll(ControlHandlers.Instance.NameContainsTertiary).ForEach(ApplyDefaultsToControl);
					fourthText1.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// ControlCollection has no FindAll, so its direct children (not nested ones) are copied
		/// into a new List first; callers can RemoveAll from the result without touching the form.
		/// </summary>
		private List<Control> GetControlsContaining(Control.ControlCollection controlCollection, string nameFragment)
		{
			NameFilter nameFilter = new NameFilter();
			nameFilter.NameFragment = nameFragment;

			List<Control> controls = new List<Control>();
			foreach (Control control in controlCollection)
			{
				controls.Add(control);
			}

			// The filter object carries the fragment, and its MatchesNameFragment method serves as
			// the Predicate<Control>.
			return controls.FindAll(nameFilter.MatchesNameFragment);
		}

		/// <summary>
		/// Expects to be attached to the inner ComboBox of an ImageListComboBox; if the sender's
		/// parent is not one, combo is null and UpdateControlStates fails on its first line.
		/// </summary>
		private void OnImageComboChanged(object sender, EventArgs e)
		{
			// get the parent image combo
			ImageListComboBox combo = (sender as ComboBox).Parent as ImageListComboBox;
			// and do the code
			UpdateControlStates(combo);
		}

		// start with the first tab-page General
		private void SelectAllTabs(object sender, System.EventArgs e)
		{
			// Selects each page after the first, in order, and ends on page 0; with a single tab
			// the loop is skipped and only the final selection runs.
			int i = 1;
			while (i < tabs.TabCount) // always start with tab nr. 1
			{
				tabs.SelectedTab = tabs.TabPages[i];
				i = i + 1;
			}
			// do last tab | tab 0
			tabs.SelectedTab = tabs.TabPages[0];
		}

		/// <summary>
		/// Copies the chosen material into secondText19 as text only and then gives that box focus.
		/// </summary>
		private void OnSecondMaterialChanged(object sender, EventArgs e)
		{
			secondText19.Text = materialSelectorB.SelectedMaterial;
			secondText19.Select();
		}

		private void OnApplyClick(object sender, EventArgs e)
		{
			// Apply, Modify, Get and ToggleSelection come from the PluginFormBase base class;
			// these handlers only forward the button clicks.
			this.Apply();
		}

		private void OnCloseClick(object sender, EventArgs e)
		{
			this.Close();
		}

		private void OnGetClick(object sender, EventArgs e)
		{
			Get();
		}

		private void OnModifyClick(object sender, EventArgs e)
		{
			this.Modify();
		}

		private void OnApplyAndCloseClick(object sender, EventArgs e)
		{
			// Apply runs before Close so the values are sent while the form and its bound controls
			// still exist.
			this.Apply();
			this.Close();
		}

		private void OnToggleSelectionClick(object sender, EventArgs e)
		{
			ToggleSelection();
		}

		private void UpdateSxEnabled(object sender, EventArgs e)
		{
			// Index 0 disables secondText12 and index 1 enables it; any other index leaves it
			// unchanged.
			if (secondCombo2.SelectedIndex == 0)
			{
				secondText12.Enabled = false;
			}
			else if (secondCombo2.SelectedIndex == 1)
			{
				secondText12.Enabled = true;
			}

		}

		/// <summary>
		/// Same pattern as the other selector handlers: copy the material into thirdText, then
		/// focus it.
		/// </summary>
		private void OnFirstMaterialChanged(object sender, EventArgs e)
		{
			thirdText.Text = materialSelector.SelectedMaterial;
			thirdText.Select();
		}

		private void OnProfileChanged(object sender, EventArgs e)
		{
			secondText13.Text = profileSelector.SelectedProfile;
			secondText13.Select();
		}

		private void UpdateSwStEnabled(object sender, EventArgs e)
		{
			// Case 0 disables both boxes, cases 1 and 2 enable only secondText11, case 3 enables
			// only secondText8; any other index leaves both unchanged.
			switch (secondCombo3.SelectedIndex)
			{
				case 0:
					secondText11.Enabled = false;
					secondText8.Enabled  = false;
					break;
				case 1:
					secondText11.Enabled = true;
					secondText8.Enabled  = false;
					break;
				case 2:
					secondText11.Enabled = true;
					secondText8.Enabled  = false;
					break;
				case 3:
					secondText11.Enabled = false;
					secondText8.Enabled  = true;
					break;
			}
		}

		private void OnUnusedClick(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Adapts a plain Control to UpdateControlStates; a control that is not an
		/// ImageListComboBox becomes null.
		/// </summary>
		private void RefreshImageCombo(Control control)
		{
			UpdateControlStates(control as ImageListComboBox);
		}

		private void UpdateControlStates(ImageListComboBox combo)
		{
			// The combo's index is cast to SideMode, so the image order in each side combo must
			// match that enum.
			SideMode sideMode = (SideMode)combo.SelectedIndex;
			TextBox firstBox;
			TextBox secondBox;

			// pick the pair of text boxes that belongs to the combo
			if (combo.Name.Contains(StringResolver.LookupString(8507)))
			{
				if (combo.Name.Contains(StringResolver.LookupString(8601)))
				{
					firstBox  = fourthText16;
					secondBox = fourthText15;
				}
				else if (combo.Name.Contains(StringResolver.LookupString(8502)))
				{
					firstBox  = fourthText14;
					secondBox = fourthText13;
				}
				else
				{
					firstBox  = fourthText12;
					secondBox = fourthText11;
				}
			}
			else if (combo.Name.Contains(StringResolver.LookupString(8498)))
			{
				if (combo.Name.Contains(StringResolver.LookupString(8601)))
				{
					firstBox  = fourthText28;
					secondBox = fourthText27;
				}
				else if (combo.Name.Contains(StringResolver.LookupString(8502)))
				{
					firstBox  = fourthText26;
					secondBox = fourthText25;
				}
				else
				{
					firstBox  = fourthText18;
					secondBox = fourthText17;
				}
			}
			else
			{
				if (combo.Name.Contains(StringResolver.LookupString(8601)))
				{
					firstBox  = fourthText22;
					secondBox = fourthText21;
				}
				else if (combo.Name.Contains(StringResolver.LookupString(8502)))
				{
					firstBox  = fourthText20;
					secondBox = fourthText19;
				}
				else
				{
					firstBox  = fourthText24;
					secondBox = fourthText23;
				}
			}

			// None disables both boxes, Both enables both, OneSide enables only firstBox; any
			// other value leaves the pair as it was.
			switch (sideMode)
			{
				case SideMode.None:
					firstBox.Enabled  = false;
					secondBox.Enabled = false;
					break;

				case SideMode.Both:
					firstBox.Enabled  = true;
					secondBox.Enabled = true;
					break;

				case SideMode.OneSide:
					firstBox.Enabled  = true;
					secondBox.Enabled = false;
					break;
			}
		}

		private void OnAbgMaterialChanged(object sender, EventArgs e)
		{
			// Unlike the other material handlers, this one also writes the value through
			// SetAttributeValue so the bound attribute changes as well as the text.
			sixthText6.Text = sixthMaterialSelector.SelectedMaterial;
			base.SetAttributeValue(sixthText6, sixthMaterialSelector.SelectedMaterial);
		}

		protected override void Dispose(bool disposing)
		{
			// components exists only when the designer created container-owned components, hence
			// the null check before disposing it.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
