using System;
using System.Drawing;
using System.Windows.Forms;
using Tekla.Structures.Dialog.UIControls;
using ImageList = System.Windows.Forms.ImageList;

namespace CS_Spiral_concrete_stairs_Net_m006
{
	public partial class MainForm
	{
		private void InitializeComponent()
		{
			Type I = typeof(int), D = typeof(double), S = typeof(string);
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();

			// Form
			this.mainLayout = Make<TableLayoutPanel>("mainLayout");
			this.buttonLayout = Make<TableLayoutPanel>("buttonLayout");
			this.buttonBar = Make<OkApplyModifyGetOnOffCancel>("buttonBar");
			this.tabs = Make<TabControl>("tabs");
			this.saveLoadControl = Make<SaveLoad>("saveLoadControl");
			this.helpProvider = new HelpProvider();

			// Tab General
			this.generalTab = Make<TabPage>("generalTab");
			this.generalCheckA = Make<CheckBox>("generalCheckA");
			this.generalComboA = Make<ComboBox>("generalComboA");
			this.generalLabelA = Make<Label>("generalLabelA");
			this.generalCheckB = Make<CheckBox>("generalCheckB");
			this.generalComboB = Make<ComboBox>("generalComboB");
			this.generalLabelB = Make<Label>("generalLabelB");
			this.generalCheckC = Make<CheckBox>("generalCheckC");
			this.generalComboC = Make<ComboBox>("generalComboC");
			this.generalLabelC = Make<Label>("generalLabelC");

			// Tab 2
			this.secondTab = Make<TabPage>("secondTab");
			this.secondCheck1 = Make<CheckBox>("secondCheck1");
			this.secondCombo1 = Make<ComboBox>("secondCombo1");
			this.secondLabel1 = Make<Label>("secondLabel1");
			this.secondCheck2 = Make<CheckBox>("secondCheck2");
			this.secondText1 = Make<TextBox>("secondText1");
			this.secondCheck3 = Make<CheckBox>("secondCheck3");
			this.secondText2 = Make<TextBox>("secondText2");
			this.secondCheck4 = Make<CheckBox>("secondCheck4");
			this.secondText3 = Make<TextBox>("secondText3");
			this.secondCheck5 = Make<CheckBox>("secondCheck5");
			this.secondCheck6 = Make<CheckBox>("secondCheck6");
			this.secondCheck7 = Make<CheckBox>("secondCheck7");
			this.secondCheck8 = Make<CheckBox>("secondCheck8");
			this.secondCheck9 = Make<CheckBox>("secondCheck9");
			this.secondCheck10 = Make<CheckBox>("secondCheck10");
			this.secondCheck11 = Make<CheckBox>("secondCheck11");
			this.secondCheck12 = Make<CheckBox>("secondCheck12");
			this.secondCheck13 = Make<CheckBox>("secondCheck13");
			this.secondCheck14 = Make<CheckBox>("secondCheck14");
			this.secondCheck15 = Make<CheckBox>("secondCheck15");
			this.secondCheck16 = Make<CheckBox>("secondCheck16");
			this.secondText4 = Make<TextBox>("secondText4");
			this.secondText5 = Make<TextBox>("secondText5");
			this.secondText6 = Make<TextBox>("secondText6");
			this.secondText7 = Make<TextBox>("secondText7");
			this.secondLabel2 = Make<Label>("secondLabel2");
			this.secondLabel3 = Make<Label>("secondLabel3");
			this.secondLabel4 = Make<Label>("secondLabel4");
			this.secondLabel5 = Make<Label>("secondLabel5");
			this.secondLabel6 = Make<Label>("secondLabel6");
			this.secondText8 = Make<TextBox>("secondText8");
			this.secondText9 = Make<TextBox>("secondText9");
			this.secondText10 = Make<TextBox>("secondText10");
			this.secondText11 = Make<TextBox>("secondText11");
			this.secondText12 = Make<TextBox>("secondText12");
			this.secondCombo2 = Make<ComboBox>("secondCombo2");
			this.secondCombo3 = Make<ComboBox>("secondCombo3");
			this.secondCombo4 = Make<ComboBox>("secondCombo4");
			this.secondLabel7 = Make<Label>("secondLabel7");
			this.secondCheck17 = Make<CheckBox>("secondCheck17");
			this.secondCheck18 = Make<CheckBox>("secondCheck18");
			this.secondText13 = Make<TextBox>("secondText13");
			this.secondLabel8 = Make<Label>("secondLabel8");
			this.profileSelector = Make<ProfileCatalog>("profileSelector");
			this.materialSelector = Make<MaterialCatalog>("materialSelector");
			this.secondCheck19 = Make<CheckBox>("secondCheck19");
			this.secondCombo5 = Make<ComboBox>("secondCombo5");
			this.secondLabel9 = Make<Label>("secondLabel9");
			this.secondCheck20 = Make<CheckBox>("secondCheck20");
			this.secondText14 = Make<TextBox>("secondText14");
			this.secondCheck21 = Make<CheckBox>("secondCheck21");
			this.secondText15 = Make<TextBox>("secondText15");
			this.secondCheck22 = Make<CheckBox>("secondCheck22");
			this.secondText16 = Make<TextBox>("secondText16");
			this.secondCheck23 = Make<CheckBox>("secondCheck23");
			this.secondText17 = Make<TextBox>("secondText17");
			this.secondCheck24 = Make<CheckBox>("secondCheck24");
			this.secondText18 = Make<TextBox>("secondText18");
			this.secondLabel10 = Make<Label>("secondLabel10");
			this.secondCheck25 = Make<CheckBox>("secondCheck25");
			this.secondText19 = Make<TextBox>("secondText19");
			this.secondLabel11 = Make<Label>("secondLabel11");
			this.materialSelectorB = Make<MaterialCatalog>("materialSelectorB");
			this.secondCheck26 = Make<CheckBox>("secondCheck26");
			this.secondText20 = Make<TextBox>("secondText20");
			this.secondLabel12 = Make<Label>("secondLabel12");
			this.secondCheck27 = Make<CheckBox>("secondCheck27");
			this.secondText21 = Make<TextBox>("secondText21");
			this.secondLabel13 = Make<Label>("secondLabel13");
			this.secondCheck28 = Make<CheckBox>("secondCheck28");
			this.secondText22 = Make<TextBox>("secondText22");
			this.secondLabel14 = Make<Label>("secondLabel14");

			// Tab 3
			this.thirdTab = Make<TabPage>("thirdTab");
			this.thirdImage = Make<PictureBox>("thirdImage");
			this.thirdLabelA = Make<Label>("thirdLabelA");
			this.thirdLabelB = Make<Label>("thirdLabelB");
			this.versionLabel = Make<Label>("versionLabel");
			this.thirdText = Make<TextBox>("thirdText");

			// Tab 4
			this.fourthTab = Make<TabPage>("fourthTab");
			this.fourthImageA = Make<PictureBox>("fourthImageA");
			this.fourthImageB = Make<PictureBox>("fourthImageB");
			this.fourthImageC = Make<PictureBox>("fourthImageC");
			this.fourthImageD = Make<PictureBox>("fourthImageD");
			this.fourthImageListA = new ImageList(this.components);
			this.fourthImageListB = new ImageList(this.components);
			this.fourthImageListC = new ImageList(this.components);
			this.fourthImageListD = new ImageList(this.components);
			this.fourthImageComboA = Make<ImageListComboBox>("fourthImageComboA");
			this.fourthImageComboB = Make<ImageListComboBox>("fourthImageComboB");
			this.fourthImageComboC = Make<ImageListComboBox>("fourthImageComboC");
			this.fourthImageComboD = Make<ImageListComboBox>("fourthImageComboD");
			this.fourthImageComboE = Make<ImageListComboBox>("fourthImageComboE");
			this.fourthImageComboF = Make<ImageListComboBox>("fourthImageComboF");
			this.fourthImageComboG = Make<ImageListComboBox>("fourthImageComboG");
			this.fourthImageComboH = Make<ImageListComboBox>("fourthImageComboH");
			this.fourthImageComboI = Make<ImageListComboBox>("fourthImageComboI");
			this.fourthImageComboJ = Make<ImageListComboBox>("fourthImageComboJ");
			this.fourthImageComboK = Make<ImageListComboBox>("fourthImageComboK");
			this.fourthImageComboL = Make<ImageListComboBox>("fourthImageComboL");
			this.fourthImageComboM = Make<ImageListComboBox>("fourthImageComboM");
			this.fourthCombo1 = Make<ComboBox>("fourthCombo1");
			this.fourthCombo2 = Make<ComboBox>("fourthCombo2");
			this.fourthCheck1 = Make<CheckBox>("fourthCheck1");
			this.fourthCheck2 = Make<CheckBox>("fourthCheck2");
			this.fourthCheck3 = Make<CheckBox>("fourthCheck3");
			this.fourthCheck4 = Make<CheckBox>("fourthCheck4");
			this.fourthCheck5 = Make<CheckBox>("fourthCheck5");
			this.fourthCheck6 = Make<CheckBox>("fourthCheck6");
			this.fourthCheck7 = Make<CheckBox>("fourthCheck7");
			this.fourthCheck8 = Make<CheckBox>("fourthCheck8");
			this.fourthCheck9 = Make<CheckBox>("fourthCheck9");
			this.fourthCheck10 = Make<CheckBox>("fourthCheck10");
			this.fourthCheck11 = Make<CheckBox>("fourthCheck11");
			this.fourthCheck12 = Make<CheckBox>("fourthCheck12");
			this.fourthCheck13 = Make<CheckBox>("fourthCheck13");
			this.fourthCheck14 = Make<CheckBox>("fourthCheck14");
			this.fourthCheck15 = Make<CheckBox>("fourthCheck15");
			this.fourthCheck16 = Make<CheckBox>("fourthCheck16");
			this.fourthCheck17 = Make<CheckBox>("fourthCheck17");
			this.fourthCheck18 = Make<CheckBox>("fourthCheck18");
			this.fourthCheck19 = Make<CheckBox>("fourthCheck19");
			this.fourthCheck20 = Make<CheckBox>("fourthCheck20");
			this.fourthCheck21 = Make<CheckBox>("fourthCheck21");
			this.fourthCheck22 = Make<CheckBox>("fourthCheck22");
			this.fourthCheck23 = Make<CheckBox>("fourthCheck23");
			this.fourthCheck24 = Make<CheckBox>("fourthCheck24");
			this.fourthCheck25 = Make<CheckBox>("fourthCheck25");
			this.fourthCheck26 = Make<CheckBox>("fourthCheck26");
			this.fourthCheck27 = Make<CheckBox>("fourthCheck27");
			this.fourthCheck28 = Make<CheckBox>("fourthCheck28");
			this.fourthCheck29 = Make<CheckBox>("fourthCheck29");
			this.fourthCheck30 = Make<CheckBox>("fourthCheck30");
			this.fourthCheck31 = Make<CheckBox>("fourthCheck31");
			this.fourthCheck32 = Make<CheckBox>("fourthCheck32");
			this.fourthCheck33 = Make<CheckBox>("fourthCheck33");
			this.fourthCheck34 = Make<CheckBox>("fourthCheck34");
			this.fourthCheck35 = Make<CheckBox>("fourthCheck35");
			this.fourthCheck36 = Make<CheckBox>("fourthCheck36");
			this.fourthCheck37 = Make<CheckBox>("fourthCheck37");
			this.fourthCheck38 = Make<CheckBox>("fourthCheck38");
			this.fourthCheck39 = Make<CheckBox>("fourthCheck39");
			this.fourthCheck40 = Make<CheckBox>("fourthCheck40");
			this.fourthCheck41 = Make<CheckBox>("fourthCheck41");
			this.fourthCheck42 = Make<CheckBox>("fourthCheck42");
			this.fourthCheck43 = Make<CheckBox>("fourthCheck43");
			this.fourthCheck44 = Make<CheckBox>("fourthCheck44");
			this.fourthText1 = Make<TextBox>("fourthText1");
			this.fourthText2 = Make<TextBox>("fourthText2");
			this.fourthText3 = Make<TextBox>("fourthText3");
			this.fourthText4 = Make<TextBox>("fourthText4");
			this.fourthText5 = Make<TextBox>("fourthText5");
			this.fourthText6 = Make<TextBox>("fourthText6");
			this.fourthText7 = Make<TextBox>("fourthText7");
			this.fourthText8 = Make<TextBox>("fourthText8");
			this.fourthText9 = Make<TextBox>("fourthText9");
			this.fourthText10 = Make<TextBox>("fourthText10");
			this.fourthText11 = Make<TextBox>("fourthText11");
			this.fourthText12 = Make<TextBox>("fourthText12");
			this.fourthText13 = Make<TextBox>("fourthText13");
			this.fourthText14 = Make<TextBox>("fourthText14");
			this.fourthText15 = Make<TextBox>("fourthText15");
			this.fourthText16 = Make<TextBox>("fourthText16");
			this.fourthText17 = Make<TextBox>("fourthText17");
			this.fourthText18 = Make<TextBox>("fourthText18");
			this.fourthText19 = Make<TextBox>("fourthText19");
			this.fourthText20 = Make<TextBox>("fourthText20");
			this.fourthText21 = Make<TextBox>("fourthText21");
			this.fourthText22 = Make<TextBox>("fourthText22");
			this.fourthText23 = Make<TextBox>("fourthText23");
			this.fourthText24 = Make<TextBox>("fourthText24");
			this.fourthText25 = Make<TextBox>("fourthText25");
			this.fourthText26 = Make<TextBox>("fourthText26");
			this.fourthText27 = Make<TextBox>("fourthText27");
			this.fourthText28 = Make<TextBox>("fourthText28");
			this.fourthText29 = Make<TextBox>("fourthText29");
			this.fourthLabel1 = Make<Label>("fourthLabel1");
			this.fourthLabel2 = Make<Label>("fourthLabel2");
			this.fourthLabel3 = Make<Label>("fourthLabel3");
			this.fourthLabel4 = Make<Label>("fourthLabel4");
			this.fourthLabel5 = Make<Label>("fourthLabel5");
			this.fourthLabel6 = Make<Label>("fourthLabel6");
			this.fourthLabel7 = Make<Label>("fourthLabel7");
			this.fourthLabel8 = Make<Label>("fourthLabel8");
			this.fourthLabel9 = Make<Label>("fourthLabel9");
			this.fourthLabel10 = Make<Label>("fourthLabel10");
			this.fourthLabel11 = Make<Label>("fourthLabel11");
			this.fourthLabel12 = Make<Label>("fourthLabel12");
			this.fourthLabel13 = Make<Label>("fourthLabel13");
			this.colorPalette = Make<cs_net_lib.TeklaPalette>("colorPalette");

			// Tab 5
			this.fifthTab = Make<TabPage>("fifthTab");
			this.fifthImage = Make<PictureBox>("fifthImage");
			this.fifthImageB = Make<PictureBox>("fifthImageB");
			this.fifthCheck1 = Make<CheckBox>("fifthCheck1");
			this.fifthCheck2 = Make<CheckBox>("fifthCheck2");
			this.fifthCheck3 = Make<CheckBox>("fifthCheck3");
			this.fifthCheck4 = Make<CheckBox>("fifthCheck4");
			this.fifthCheck5 = Make<CheckBox>("fifthCheck5");
			this.fifthCheck6 = Make<CheckBox>("fifthCheck6");
			this.fifthCheck7 = Make<CheckBox>("fifthCheck7");
			this.fifthCheck8 = Make<CheckBox>("fifthCheck8");
			this.fifthCheck9 = Make<CheckBox>("fifthCheck9");
			this.fifthCheck10 = Make<CheckBox>("fifthCheck10");
			this.fifthCheck11 = Make<CheckBox>("fifthCheck11");
			this.fifthCheck12 = Make<CheckBox>("fifthCheck12");
			this.fifthCheck13 = Make<CheckBox>("fifthCheck13");
			this.fifthCheck14 = Make<CheckBox>("fifthCheck14");
			this.fifthCheck15 = Make<CheckBox>("fifthCheck15");
			this.fifthCheck16 = Make<CheckBox>("fifthCheck16");
			this.fifthText1 = Make<TextBox>("fifthText1");
			this.fifthText2 = Make<TextBox>("fifthText2");
			this.fifthText3 = Make<TextBox>("fifthText3");
			this.fifthText4 = Make<TextBox>("fifthText4");
			this.fifthText5 = Make<TextBox>("fifthText5");
			this.fifthText6 = Make<TextBox>("fifthText6");
			this.fifthText7 = Make<TextBox>("fifthText7");
			this.fifthText8 = Make<TextBox>("fifthText8");
			this.fifthText9 = Make<TextBox>("fifthText9");
			this.fifthText10 = Make<TextBox>("fifthText10");
			this.fifthText11 = Make<TextBox>("fifthText11");
			this.fifthText12 = Make<TextBox>("fifthText12");
			this.fifthText13 = Make<TextBox>("fifthText13");
			this.fifthText14 = Make<TextBox>("fifthText14");
			this.fifthLabel1 = Make<Label>("fifthLabel1");
			this.fifthLabel2 = Make<Label>("fifthLabel2");
			this.fifthLabel3 = Make<Label>("fifthLabel3");
			this.fifthLabel4 = Make<Label>("fifthLabel4");
			this.fifthLabel5 = Make<Label>("fifthLabel5");
			this.fifthLabel6 = Make<Label>("fifthLabel6");
			this.fifthLabel7 = Make<Label>("fifthLabel7");
			this.fifthLabel8 = Make<Label>("fifthLabel8");
			this.fifthLabel9 = Make<Label>("fifthLabel9");
			this.fifthContextMenu = new ContextMenuStrip(this.components);
			this.fifthContextMenu.Name = "fifthContextMenu";
			this.fifthCombo1 = Make<ComboBox>("fifthCombo1");
			this.fifthCombo2 = Make<ComboBox>("fifthCombo2");
			this.fifthButton = Make<Button>("fifthButton");
			this.fifthButton.Text = "...";

			// Tab 6
			this.sixthTab = Make<TabPage>("sixthTab");
			this.sixthText1 = Make<TextBox>("sixthText1");
			this.sixthText2 = Make<TextBox>("sixthText2");
			this.sixthText3 = Make<TextBox>("sixthText3");
			this.sixthText4 = Make<TextBox>("sixthText4");
			this.sixthText5 = Make<TextBox>("sixthText5");
			this.sixthText6 = Make<TextBox>("sixthText6");
			this.sixthText7 = Make<TextBox>("sixthText7");
			this.sixthText8 = Make<TextBox>("sixthText8");
			this.sixthText9 = Make<TextBox>("sixthText9");
			this.sixthText10 = Make<TextBox>("sixthText10");
			this.sixthCheck1 = Make<CheckBox>("sixthCheck1");
			this.sixthCheck2 = Make<CheckBox>("sixthCheck2");
			this.sixthCheck3 = Make<CheckBox>("sixthCheck3");
			this.sixthCheck4 = Make<CheckBox>("sixthCheck4");
			this.sixthCheck5 = Make<CheckBox>("sixthCheck5");
			this.sixthCheck6 = Make<CheckBox>("sixthCheck6");
			this.sixthCheck7 = Make<CheckBox>("sixthCheck7");
			this.sixthCheck8 = Make<CheckBox>("sixthCheck8");
			this.sixthCheck9 = Make<CheckBox>("sixthCheck9");
			this.sixthCheck10 = Make<CheckBox>("sixthCheck10");
			this.sixthCheck11 = Make<CheckBox>("sixthCheck11");
			this.sixthCheck12 = Make<CheckBox>("sixthCheck12");
			this.sixthLabel1 = Make<Label>("sixthLabel1");
			this.sixthLabel2 = Make<Label>("sixthLabel2");
			this.sixthLabel3 = Make<Label>("sixthLabel3");
			this.sixthLabel4 = Make<Label>("sixthLabel4");
			this.sixthLabel5 = Make<Label>("sixthLabel5");
			this.sixthLabel6 = Make<Label>("sixthLabel6");
			this.sixthLabel7 = Make<Label>("sixthLabel7");
			this.sixthLabel8 = Make<Label>("sixthLabel8");
			this.sixthLabel9 = Make<Label>("sixthLabel9");
			this.sixthLabel10 = Make<Label>("sixthLabel10");
			this.sixthLabel11 = Make<Label>("sixthLabel11");
			this.sixthMaterialSelector = Make<MaterialCatalog>("sixthMaterialSelector");
			this.sixthCombo1 = Make<ComboBox>("sixthCombo1");
			this.sixthCombo2 = Make<ComboBox>("sixthCombo2");

			// combo items, in the order of the indexes the code reads (neutral texts)
			AddItems(2, generalComboA, generalComboB, generalComboC, secondCombo1, secondCombo4, secondCombo2,
				fourthCombo1, sixthCombo1, sixthCombo2);
			AddItems(4, secondCombo3, secondCombo5, fifthCombo1, fifthCombo2);
			AddItems(5, fourthCombo2);
			AddImageItems(this.fourthImageListA, 2, fourthImageComboA);
			AddImageItems(this.fourthImageListB, 2, fourthImageComboB);
			AddImageItems(this.fourthImageListC, 2, fourthImageComboC, fourthImageComboD);
			AddImageItems(this.fourthImageListD, 3, fourthImageComboE, fourthImageComboF, fourthImageComboG,
				fourthImageComboH, fourthImageComboI, fourthImageComboJ, fourthImageComboK, fourthImageComboL, fourthImageComboM);

			// Tab General
			AddRow(generalTab, generalCheckA, generalComboA, "crtAsmblyBox", I, generalLabelA);
			AddRow(generalTab, generalCheckB, generalComboB, "antiScrtCbox", I, generalLabelB);
			AddRow(generalTab, generalCheckC, generalComboC, "footAntiBox", I, generalLabelC);

			// Tab 2 (thirdText, the step material, sits here next to its catalog)
			AddRow(secondTab, secondCheck1, secondCombo1, "cutOutBox", I, secondLabel1);
			AddRow(secondTab, secondCheck2, secondText1, "firstStepBox", D);
			AddRow(secondTab, secondCheck3, secondText2, "lastStepBox", D);
			AddRow(secondTab, secondCheck4, secondText3, "depthBox", D);
			AddRow(secondTab, secondCheck5, secondText4, "nameBox", S, secondLabel2);
			AddRow(secondTab, secondCheck6, secondText5, "classBox", S, secondLabel3);
			AddRow(secondTab, secondCheck7, secondText6, "prefixBox", S, secondLabel4);
			AddRow(secondTab, secondCheck8, secondText7, "startNumberBox", I, secondLabel5);
			AddRow(secondTab, secondCheck9, secondText8, "stepLevelBox", D, secondLabel6);
			AddRow(secondTab, secondCheck10, secondText9, "topOffsetBox", D);
			AddRow(secondTab, secondCheck11, secondText10, "bottomOffsetBox", D);
			AddRow(secondTab, secondCheck12, secondText11, "topBox", D);
			AddRow(secondTab, secondCheck13, secondText12, "bottomBox", D);
			AddRow(secondTab, secondCheck14, secondCombo2, "botCBox", I, secondLabel7);
			AddRow(secondTab, secondCheck15, secondCombo3, "topCBox", I);
			AddRow(secondTab, secondCheck16, secondCombo4, "incInCastUBox", I);
			AddRow(secondTab, secondCheck17, secondText13, "profileBox", S, secondLabel8, profileSelector);
			AddRow(secondTab, secondCheck18, thirdText, "materialBox", S, null, materialSelector);
			AddRow(secondTab, secondCheck19, secondCombo5, "rotationCBox", I, secondLabel9);
			AddRow(secondTab, secondCheck20, secondText14, "planeOffBox", D);
			AddRow(secondTab, secondCheck21, secondText15, "depthOffBox", D);
			AddRow(secondTab, secondCheck22, secondText16, "noseStartOffBox", D);
			AddRow(secondTab, secondCheck23, secondText17, "noseEndOffBox", D);
			AddRow(secondTab, secondCheck24, secondText18, "antiSNameBox", S, secondLabel10);
			AddRow(secondTab, secondCheck25, secondText19, "antiSMatBox", S, secondLabel11, materialSelectorB);
			AddRow(secondTab, secondCheck26, secondText20, "antiSClassBox", S, secondLabel12);
			AddRow(secondTab, secondCheck27, secondText21, "antiSPrefixBox", S, secondLabel13);
			AddRow(secondTab, secondCheck28, secondText22, "antiSStartNBox", I, secondLabel14);

			// Tab 3
			AddPicture(thirdTab, thirdImage, 8, 8);
			AddAt(thirdTab, thirdLabelA, 120, 8);
			AddAt(thirdTab, thirdLabelB, 120, 32);
			AddAt(thirdTab, versionLabel, 120, 56);

			// Tab 4 (all controls are direct children of the page: the grouping code scans fourthTab.Controls)
			AddRow(fourthTab, fourthCheck5, fourthCombo1, "FirstStepOption", I, fourthLabel1);
			AddRow(fourthTab, fourthCheck6, fourthCombo2, "ChamferSettings", I, fourthLabel2);
			AddRow(fourthTab, fourthCheck1, fourthImageComboA, "StepBottomS", I, fourthLabel3);
			AddRow(fourthTab, fourthCheck4, fourthImageComboD, "StepBottom", I, fourthLabel4);
			AddRow(fourthTab, fourthCheck33, fourthText1, "BottomStepHeight", D, fourthLabel5);
			AddRow(fourthTab, fourthCheck44, fourthText29, "bottomStepBox", D, fourthLabel13);
			AddRow(fourthTab, fourthCheck2, fourthImageComboB, "MiddleStep", I, fourthLabel6);
			AddRow(fourthTab, fourthCheck3, fourthImageComboC, "StepTop", I, fourthLabel7);
			AddRow(fourthTab, fourthCheck7, fourthText2, "BottomTHeight", D, fourthLabel8);
			AddRow(fourthTab, fourthCheck8, fourthText3, "BottomBHeight", D, fourthLabel9);
			AddRow(fourthTab, fourthCheck9, fourthText4, "BottomWidth", D);
			AddRow(fourthTab, fourthCheck10, fourthText5, "MiddleTHeight", D);
			AddRow(fourthTab, fourthCheck11, fourthText6, "MiddleBHeight", D);
			AddRow(fourthTab, fourthCheck12, fourthText7, "MiddleWidth", D);
			AddRow(fourthTab, fourthCheck13, fourthText8, "TopTHeight", D);
			AddRow(fourthTab, fourthCheck14, fourthText9, "TopBHeight", D);
			AddRow(fourthTab, fourthCheck15, fourthText10, "TopWidth", D);
			AddRow(fourthTab, fourthCheck35, fourthImageComboE, "BottomChamferType1", I, fourthLabel10);
			AddRow(fourthTab, fourthCheck17, fourthText12, "BottomChamferX1", D);
			AddRow(fourthTab, fourthCheck16, fourthText11, "BottomChamferY1", D);
			AddRow(fourthTab, fourthCheck36, fourthImageComboF, "BottomChamferType2", I, fourthLabel11);
			AddRow(fourthTab, fourthCheck19, fourthText14, "BottomChamferX2", D);
			AddRow(fourthTab, fourthCheck18, fourthText13, "BottomChamferY2", D);
			AddRow(fourthTab, fourthCheck37, fourthImageComboG, "BottomChamferType3", I, fourthLabel12);
			AddRow(fourthTab, fourthCheck21, fourthText16, "BottomChamferX3", D);
			AddRow(fourthTab, fourthCheck20, fourthText15, "BottomChamferY3", D);
			AddRow(fourthTab, fourthCheck38, fourthImageComboH, "MiddleChamferType1", I);
			AddRow(fourthTab, fourthCheck29, fourthText24, "MiddleChamferX1", D);
			AddRow(fourthTab, fourthCheck28, fourthText23, "MiddleChamferY1", D);
			AddRow(fourthTab, fourthCheck39, fourthImageComboI, "MiddleChamferType2", I);
			AddRow(fourthTab, fourthCheck25, fourthText20, "MiddleChamferX2", D);
			AddRow(fourthTab, fourthCheck24, fourthText19, "MiddleChamferY2", D);
			AddRow(fourthTab, fourthCheck40, fourthImageComboJ, "MiddleChamferType3", I);
			AddRow(fourthTab, fourthCheck27, fourthText22, "MiddleChamferX3", D);
			AddRow(fourthTab, fourthCheck26, fourthText21, "MiddleChamferY3", D);
			AddRow(fourthTab, fourthCheck41, fourthImageComboK, "TopChamferType1", I);
			AddRow(fourthTab, fourthCheck23, fourthText18, "TopChamferX1", D);
			AddRow(fourthTab, fourthCheck22, fourthText17, "TopChamferY1", D);
			AddRow(fourthTab, fourthCheck42, fourthImageComboL, "TopChamferType2", I);
			AddRow(fourthTab, fourthCheck31, fourthText26, "TopChamferX2", D);
			AddRow(fourthTab, fourthCheck30, fourthText25, "TopChamferY2", D);
			AddRow(fourthTab, fourthCheck43, fourthImageComboM, "TopChamferType3", I);
			AddRow(fourthTab, fourthCheck34, fourthText28, "TopChamferX3", D);
			AddRow(fourthTab, fourthCheck32, fourthText27, "TopChamferY3", D);
			AddPicture(fourthTab, fourthImageA, 520, 8); // fourthImageA and fourthImageD are shown alternately
			AddPicture(fourthTab, fourthImageD, 520, 8);
			AddPicture(fourthTab, fourthImageB, 520, 116);
			AddPicture(fourthTab, fourthImageC, 520, 224);

			// Tab 5 (sixthText10/sixthCheck12, the 17th rebar field, sit here)
			AddRow(fifthTab, fifthCheck1, fifthText1, "RebarBendRadius", D, fifthLabel1);
			AddRow(fifthTab, fifthCheck2, fifthText2, "RebarName", S, fifthLabel2);
			AddRow(fifthTab, fifthCheck3, fifthText3, "RebarClass", I, fifthLabel3);
			AddRow(fifthTab, fifthCheck4, fifthText4, "RebarPrefix", S, fifthLabel4);
			AddRow(fifthTab, fifthCheck5, fifthText5, "RebarSize", S, fifthLabel5, fifthButton);
			AddRow(fifthTab, fifthCheck6, fifthText6, "RebarStartNumber", I, fifthLabel6);
			AddRow(fifthTab, fifthCheck7, fifthText7, "RebarGrade", S, fifthLabel7);
			AddRow(fifthTab, fifthCheck13, fifthText8, "RebarComment", S, fifthLabel9);
			AddRow(fifthTab, fifthCheck8, fifthCombo1, "RebarCreate", I, fifthLabel8);
			AddRow(fifthTab, fifthCheck9, fifthText9, "RebarTopCoverTh", D);
			AddRow(fifthTab, fifthCheck10, fifthText10, "RebarBotCoverTh", D);
			AddRow(fifthTab, fifthCheck11, fifthCombo2, "RebarDistribution", I);
			AddRow(fifthTab, fifthCheck12, fifthText11, "RebarDistanceList", S);
			AddRow(fifthTab, fifthCheck14, fifthText12, "RebarLeftOffset", D);
			AddRow(fifthTab, fifthCheck15, fifthText13, "RebarRightOffset", D);
			AddRow(fifthTab, fifthCheck16, fifthText14, "RebarStartOffset", D);
			AddRow(fifthTab, sixthCheck12, sixthText10, "RebarEndOffset", D);
			AddPicture(fifthTab, fifthImage, 520, 8);
			AddPicture(fifthTab, fifthImageB, 520, 116);

			// Tab 6
			AddRow(sixthTab, sixthCheck1, sixthText1, "CastPLT", I, sixthLabel1);
			AddRow(sixthTab, sixthCheck2, sixthText2, "CastPLPartPref", S, sixthLabel2);
			AddRow(sixthTab, sixthCheck3, sixthText3, "CastPLAssPref", S, sixthLabel3);
			AddRow(sixthTab, sixthCheck4, sixthText4, "CastPLPartNr", I, sixthLabel4);
			AddRow(sixthTab, sixthCheck5, sixthText5, "CastPLStNr", I, sixthLabel5);
			AddRow(sixthTab, sixthCheck6, sixthText6, "CastPLMaterial", S, sixthLabel6, sixthMaterialSelector);
			AddRow(sixthTab, sixthCheck7, sixthText7, "CastPLName", S, sixthLabel7);
			AddRow(sixthTab, sixthCheck8, sixthText8, "CastPLClass", S, sixthLabel8);
			AddRow(sixthTab, sixthCheck9, sixthText9, "CastPLComment", S, sixthLabel9);
			AddRow(sixthTab, sixthCheck10, sixthCombo1, "CastPLConnect", I, sixthLabel10);
			AddRow(sixthTab, sixthCheck11, sixthCombo2, "CastPLCreate", I, sixthLabel11);

			// tabs: generalTab must be the first page; the about-like thirdTab goes last
			foreach (TabPage page in new TabPage[] { generalTab, secondTab, fourthTab, fifthTab, sixthTab, thirdTab })
			{
				page.Text = page.Name;
				page.AutoScroll = true;
				page.Tag = null;
				this.tabs.TabPages.Add(page);
			}
			this.tabs.Dock = DockStyle.Fill;

			// button bar and main layout: save/load on top, the tabs, the buttons at the bottom
			this.buttonBar.Dock = DockStyle.Fill;
			this.buttonLayout.ColumnCount = 1;
			this.buttonLayout.RowCount = 1;
			this.buttonLayout.AutoSize = true;
			this.buttonLayout.Dock = DockStyle.Fill;
			this.buttonLayout.Controls.Add(this.buttonBar, 0, 0);
			this.saveLoadControl.Dock = DockStyle.Fill;
			this.mainLayout.ColumnCount = 1;
			this.mainLayout.RowCount = 3;
			this.mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.mainLayout.Dock = DockStyle.Fill;
			this.mainLayout.Controls.Add(this.saveLoadControl, 0, 0);
			this.mainLayout.Controls.Add(this.tabs, 0, 1);
			this.mainLayout.Controls.Add(this.buttonLayout, 0, 2);

			// colour palette on the class boxes
			this.colorPalette.UsedTextBox01 = this.secondText5;
			this.colorPalette.UsedTextBox02 = this.secondText20;
			this.colorPalette.UsedTextBox03 = this.fifthText3;
			this.colorPalette.UsedTextBox04 = this.sixthText8;
			this.colorPalette.Dialog = this;

			// events (wired after all controls are in place)
			this.buttonBar.OkClicked += new EventHandler(this.OnApplyAndCloseClick);
			this.buttonBar.ApplyClicked += new EventHandler(this.OnApplyClick);
			this.buttonBar.ModifyClicked += new EventHandler(this.OnModifyClick);
			this.buttonBar.GetClicked += new EventHandler(this.OnGetClick);
			this.buttonBar.OnOffClicked += new EventHandler(this.OnToggleSelectionClick);
			this.buttonBar.CancelClicked += new EventHandler(this.OnCloseClick);
			this.profileSelector.SelectionDone += new EventHandler(this.OnProfileChanged);
			this.materialSelector.SelectionDone += new EventHandler(this.OnFirstMaterialChanged);
			this.materialSelectorB.SelectionDone += new EventHandler(this.OnSecondMaterialChanged);
			this.sixthMaterialSelector.SelectionDone += new EventHandler(this.OnAbgMaterialChanged);
			this.fifthButton.Click += new EventHandler(this.ConvertAttributes);
			this.secondCombo2.SelectedIndexChanged += new EventHandler(this.UpdateSxEnabled);
			this.secondCombo3.SelectedIndexChanged += new EventHandler(this.UpdateSwStEnabled);
			this.fourthCombo1.SelectedIndexChanged += new EventHandler(this.UpdateFirstStepOptionVisibility);
			this.fourthCombo2.SelectedIndexChanged += new EventHandler(this.ApplyViewModeChanged);
			foreach (ImageListComboBox chamferType in new ImageListComboBox[] { fourthImageComboE, fourthImageComboF,
				fourthImageComboG, fourthImageComboH, fourthImageComboI, fourthImageComboJ, fourthImageComboK,
				fourthImageComboL, fourthImageComboM })
			{
				chamferType.ComboBox.SelectedIndexChanged += new EventHandler(this.OnImageComboChanged);
			}
			this.Load += new EventHandler(this.SelectAllTabs);

			// MainForm
			this.ClientSize = new Size(680, 620);
			this.Controls.Add(this.mainLayout);
			this.Name = "MainForm";
			this.Text = "MainForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private static T Make<T>(string name) where T : Control, new()
		{
			T control = new T();
			control.Name = name;
			return control;
		}

		/// <summary>Adds one row to the page: the filter check box (showing the attribute name), the value
		/// control, an optional catalog/button next to it and the optional label; binds value and filter.</summary>
		private void AddRow(TabPage page, CheckBox check, Control value, string attribute, Type type,
			Label label = null, Control extra = null)
		{
			int row = page.Tag is int ? (int)page.Tag : 0;
			page.Tag = row + 1;
			int y = 8 + row * 26;
			check.Text = attribute;
			check.AutoSize = true;
			AddAt(page, check, 8, y + 2);
			value.Width = 150;
			AddAt(page, value, 160, y);
			if (extra != null)
			{
				extra.Size = new Size(30, 23);
				AddAt(page, extra, 316, y);
			}
			if (label != null)
			{
				label.AutoSize = true;
				AddAt(page, label, 352, y + 4);
			}
			BindAttribute(value, attribute, type, value is TextBox ? "Text" : "SelectedIndex");
			BindFilter(check, attribute);
		}

		private static void AddAt(Control parent, Control control, int x, int y)
		{
			control.Location = new Point(x, y);
			parent.Controls.Add(control);
		}

		private static void AddPicture(TabPage page, PictureBox picture, int x, int y)
		{
			picture.Size = new Size(100, 100);
			picture.BorderStyle = BorderStyle.FixedSingle;
			AddAt(page, picture, x, y);
		}

		private static void AddItems(int count, params ComboBox[] combos)
		{
			foreach (ComboBox combo in combos)
			{
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
				for (int i = 0; i < count; i++)
					combo.Items.Add(i.ToString());
			}
		}

		private static void AddImageItems(ImageList images, int count, params ImageListComboBox[] combos)
		{
			foreach (ImageListComboBox combo in combos)
			{
				combo.ImageList = images;
				for (int i = 0; i < count; i++)
					combo.Items.Add(i.ToString());
			}
		}
	}
}
