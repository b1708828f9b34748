/*
 * Holds the input values of the spiral concrete stairs plugin as public fields, each bound by its
 * StructuresField attribute to a named attribute that Tekla Structures fills from the plugin
 * dialog or a saved attribute set. The class has no behaviour and only carries values. The binding
 * rests entirely on the attribute strings, not on the field names, so a field can be renamed
 * freely but its string must stay as it is. Each field's C# type (int, double or string) must
 * match the kind of value the dialog supplies under that name, or the value will not carry over.
 */
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Plugins;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Dialog;


namespace CS_Spiral_concrete_stairs_Net_m006

{
    /// <summary>
    /// Going by their attribute names, the fields fall into groups: levels and offsets, part naming
    /// and numbering, an anti-slip part, reinforcement, a cast plate, and step chamfers for bottom,
    /// middle and top steps.
    /// </summary>
    public class PluginData
    {
        #region Fields
        
        /// <summary>
        /// The attribute name topCBox differs from the field name. Changing this string breaks the
        /// link to existing dialog values and saved attributes, while renaming the field does not.
        /// </summary>
        [StructuresField("topCBox")]
        public int topComboBoxIndex;

        [StructuresField("botCBox")]
        public int bottomComboBoxIndex;

        [StructuresField("topBox")]
        public double topBoxValue;

        [StructuresField("bottomBox")]
        public double bottomBoxValue;

        [StructuresField("topOffsetBox")]
        public double topOffsetBoxValue;

        [StructuresField("bottomOffsetBox")]
        public double bottomOffsetBoxValue;

        [StructuresField("stepLevelBox")]
        public double stepLevelBoxValue;

        [StructuresField("firstStepBox")]
        public double firstStepBoxValue;

        [StructuresField("lastStepBox")]
        public double lastStepBoxValue;

        /// <summary>
        /// Text fields such as names, materials and classes are strings. Any check on their content
        /// is left to the code that reads them.
        /// </summary>
        [StructuresField("nameBox")]
        public string nameBoxString;

        [StructuresField("materialBox")]
        public string materialBoxString;

        [StructuresField("classBox")]
        public string classBoxString;

        [StructuresField("depthBox")]	
        public double depthBoxValue;

        [StructuresField("prefixBox")]
        public string prefixBoxValue;

        [StructuresField("startNumberBox")]
        public int startNumberBoxValue;

        [StructuresField("crtAsmblyBox")]	
        public int crtAsmblyBoxValue;

        [StructuresField("antiScrtCbox")]
        public int antiScrtCboxValue;

        [StructuresField("footAntiBox")]
        public int footAntiBoxValue;

        [StructuresField("cutOutBox")]
        public int cutOutBoxValue;

        [StructuresField("incInCastUBox")]
        public int incInCastUBoxValue;

        [StructuresField("profileBox")]
        public string profileBoxValue;

        [StructuresField("rotationCBox")]
        public int rotationCBoxValue;

        /// <summary>
        /// Unlike its neighbours, this field keeps the attribute's name with no Value suffix. The
        /// binding is unaffected, because only the attribute string counts.
        /// </summary>
        [StructuresField("planeOffBox")]
        public double planeOffBox;

        [StructuresField("depthOffBox")]
        public double depthOffBoxValue;

        [StructuresField("noseStartOffBox")]
        public double noseStartOffBoxValue;

        [StructuresField("noseEndOffBox")]
        public double noseEndOffBoxValue;

        [StructuresField("antiSNameBox")]
        public string antiSNameBoxValue;

        [StructuresField("antiSMatBox")]
        public string antiSMatBoxValue;

        [StructuresField("antiSClassBox")]
        public string antiSClassBoxValue;

        [StructuresField("antiSPrefixBox")]
        public string antiSPrefixBoxValue;

        [StructuresField("antiSStartNBox")]
        public int antiSStartNBoxValue;  

        /// <summary>
        /// Bound to bottomStepBox although the field is named stairsBottomOffset. Code and dialog
        /// refer to one value under two different names, so search by both when tracing it.
        /// </summary>
        [StructuresField("bottomStepBox")]
        public double stairsBottomOffset;

        /// <summary>
        /// From here on, the reinforcement, cast plate and chamfer fields use attribute strings
        /// spelled exactly like their field names.
        /// </summary>
        [StructuresField("RebarClass")]
        public int RebarClass;

        [StructuresField("RebarCreate")]
        public int RebarCreate;

        [StructuresField("RebarGrade")]
        public string RebarGrade;

        [StructuresField("RebarBendRadius")]
        public double RebarBendRadius;

        [StructuresField("RebarComment")]
        public string RebarComment;

        [StructuresField("RebarName")]
        public string RebarName;

        [StructuresField("RebarPrefix")]
        public string RebarPrefix;

        [StructuresField("RebarStartNumber")]
        public int RebarStartNumber;

        [StructuresField("RebarBotCoverTh")]
        public double RebarBotCoverTh;

        [StructuresField("RebarTopCoverTh")]
        public double RebarTopCoverTh;
        
        /// <summary>
        /// Kept as a single string. Splitting it into separate distances and parsing them is left
        /// to the code that reads it.
        /// </summary>
        [StructuresField("RebarDistanceList")]
        public string RebarDistanceList;

        [StructuresField("RebarLeftOffset")]
        public double RebarLeftOffset;

        [StructuresField("RebarDistribution")]
        public int RebarDistribution;

        [StructuresField("RebarRightOffset")]
        public double RebarRightOffset;

        [StructuresField("RebarSize")]
        public string RebarSize;

        [StructuresField("RebarStartOffset")]
        public double RebarStartOffset;

        [StructuresField("RebarEndOffset")]
        public double RebarEndOffset;

        /// <summary>
        /// Cast plate settings mix int fields (CastPLT, part and start numbers, connect and create)
        /// with string fields for prefixes, material, name, class and comment.
        /// </summary>
        [StructuresField("CastPLT")]
        public int CastPLT;

        [StructuresField("CastPLPartPref")]
        public string CastPLPartPref;

        [StructuresField("CastPLAssPref")]
        public string CastPLAssPref;

        [StructuresField("CastPLPartNr")]
        public int CastPLPartNr;

        [StructuresField("CastPLStNr")]
        public int CastPLStNr;

        [StructuresField("CastPLMaterial")]
        public string CastPLMaterial;

        [StructuresField("CastPLName")]
        public string CastPLName;

        [StructuresField("CastPLClass")]
        public string CastPLClass;

        [StructuresField("CastPLComment")]
        public string CastPLComment;

        [StructuresField("CastPLConnect")]
        public int CastPLConnect;

        [StructuresField("CastPLCreate")]
        public int CastPLCreate;

        /// <summary>
        /// These option fields are plain ints. Which integer selects which behaviour is decided by
        /// the code that reads them, not here.
        /// </summary>
        [StructuresField("ChamferSettings")]
        public int ChamferSettings;

        [StructuresField("FirstStepOption")]
        public int FirstStepOption;

        [StructuresField("StepBottomS")]
        public int StepBottomS;

        [StructuresField("StepBottom")]
        public int StepBottom;

        [StructuresField("MiddleStep")]
        public int MiddleStep;

        [StructuresField("StepTop")]
        public int StepTop;

        [StructuresField("BottomTHeight")]
        public double BottomTHeight;

        [StructuresField("BottomBHeight")]
        public double BottomBHeight;

        [StructuresField("BottomWidth")]
        public double BottomWidth;

        [StructuresField("BottomStepHeight")]
        public double BottomStepHeight;

        [StructuresField("MiddleTHeight")]
        public double MiddleTHeight;

        [StructuresField("MiddleBHeight")]
        public double MiddleBHeight;

        [StructuresField("MiddleWidth")]
        public double MiddleWidth;

        [StructuresField("TopTHeight")]
        public double TopTHeight;

        [StructuresField("TopBHeight")]
        public double TopBHeight;

        [StructuresField("TopWidth")]
        public double TopWidth;

        /// <summary>
        /// Chamfer types come in nine parallel ints, one for each pairing of Bottom, Middle and Top
        /// with suffixes 1 to 3.
        /// </summary>
        [StructuresField("BottomChamferType1")]
        public int BottomChamferType1;

        [StructuresField("BottomChamferType2")]
        public int BottomChamferType2;

        [StructuresField("BottomChamferType3")]
        public int BottomChamferType3;

        [StructuresField("MiddleChamferType1")]
        public int MiddleChamferType1;

        [StructuresField("MiddleChamferType2")]
        public int MiddleChamferType2;

        [StructuresField("MiddleChamferType3")]
        public int MiddleChamferType3;

        [StructuresField("TopChamferType1")]
        public int TopChamferType1;

        [StructuresField("TopChamferType2")]
        public int TopChamferType2;

        [StructuresField("TopChamferType3")]
        public int TopChamferType3;

        /// <summary>
        /// The X and Y doubles follow the same Bottom, Middle, Top and 1 to 3 suffix scheme as the
        /// type fields above. A chamfer's type, X and Y are matched by name only, so all three must
        /// be kept in step when one is added or renamed.
        /// </summary>
        [StructuresField("BottomChamferX1")]
        public double BottomChamferX1;

        [StructuresField("BottomChamferX2")]
        public double BottomChamferX2;

        [StructuresField("BottomChamferX3")]
        public double BottomChamferX3;

        [StructuresField("BottomChamferY1")]
        public double BottomChamferY1;

        [StructuresField("BottomChamferY2")]
        public double BottomChamferY2;

        [StructuresField("BottomChamferY3")]
        public double BottomChamferY3;

        [StructuresField("MiddleChamferX1")]
        public double MiddleChamferX1;

        [StructuresField("MiddleChamferX2")]
        public double MiddleChamferX2;

        [StructuresField("MiddleChamferX3")]
        public double MiddleChamferX3;

        [StructuresField("MiddleChamferY1")]
        public double MiddleChamferY1;

        [StructuresField("MiddleChamferY2")]
        public double MiddleChamferY2;

        [StructuresField("MiddleChamferY3")]
        public double MiddleChamferY3;

        [StructuresField("TopChamferX1")]
        public double TopChamferX1;

        [StructuresField("TopChamferX2")]
        public double TopChamferX2;

        [StructuresField("TopChamferX3")]
        public double TopChamferX3;

        [StructuresField("TopChamferY1")]
        public double TopChamferY1;

        [StructuresField("TopChamferY2")]
        public double TopChamferY2;

        [StructuresField("TopChamferY3")]
        public double TopChamferY3;

        #endregion
    }
}
