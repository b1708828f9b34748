/*
 * Lets the user pick a reinforcing bar size, grade and bending radius from the catalog through the
 * Tekla reinforcement selection form. SelectRebar fills a static list of catalog rebar items on
 * first use via LoadReinforcementTable, then opens the form preset with the given settings. It
 * writes the chosen values back into the same RebarSettings object only when the form closes with
 * OK. The cached list is shared by every instance and is not reloaded once created.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Datatype;

using System.Windows.Forms;

class RebarSelectionHelper
{
    /// <summary>
    /// Null means the catalog has not been read yet. After loading, the list is non-null even if
    /// the catalog returned no items, so an empty catalog is not queried again.
    /// </summary>
    private static List <RebarItem> modelRebarSize = null;
   

    //Plugins - Events and Methods
    public RebarSelectionHelper.RebarSettings SelectRebar(RebarSelectionHelper.RebarSettings reinforcementItem)
    {
        if (RebarSelectionHelper.modelRebarSize == null)
        {
            RebarSelectionHelper.LoadReinforcementTable();
        }
        // The form is preset with the caller's Size, Grade and BendingRadius, so it opens showing
        // the current choice.
        Tekla.Structures.Dialog.UIControls.ReinforcementSelectionForm reinforcementSelectionForm = new Tekla.Structures.Dialog.UIControls.ReinforcementSelectionForm(RebarSelectionHelper.modelRebarSize, reinforcementItem.Size, reinforcementItem.Grade, reinforcementItem.BendingRadius);
        reinforcementSelectionForm.ShowDialog();
        // On cancel, the same object is returned unchanged. Kind is never altered by the form.
        if (DialogResult.OK == reinforcementSelectionForm.DialogResult)
        {
            reinforcementItem.Size = reinforcementSelectionForm.SelectedSize;
            reinforcementItem.Grade = reinforcementSelectionForm.SelectedGrade;
            reinforcementItem.BendingRadius = reinforcementSelectionForm.SelectedBendingRadius;
        }
        return reinforcementItem;
    }

    private static void LoadReinforcementTable()
    {
        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
        // The list is assigned before enumeration begins, so any later call sees it as loaded.
        RebarSelectionHelper.modelRebarSize = new List<RebarItem>();
        CatalogHandler catalogHandler = new CatalogHandler();
        RebarItemEnumerator rebarItems = catalogHandler.GetRebarItems();
        while (rebarItems.MoveNext())
        {
            try
            {
                // Null entries from the enumerator are skipped rather than stored.
                if (rebarItems.Current != null)
                {
                    RebarSelectionHelper.modelRebarSize.Add(rebarItems.Current);
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }
        
        Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// A plain holder for one bar choice, passed into SelectRebar and updated in place.
    /// </summary>
    public class RebarSettings
    {
        private double _BendingRadius;
        private string _Grad;
        private RebarSettings.RebarKind _BendRadiSource;
        private string _Size;
        /// <summary>
        /// Defaults are empty size and grade, zero radius and Custom kind.
        /// </summary>
        public RebarSettings()
        {
            this.Size = string.Empty;
            this.Grade = string.Empty;
            this.BendingRadius = 0.0;
            this.Kind = RebarSettings.RebarKind.Custom;
        }
        public RebarSettings(string _size, string _grade, double _bendingRadius,
            RebarSelectionHelper.RebarSettings.RebarKind _bendRadiSource)
        {
            this.Size = _size;
            this.Grade = _grade;
            this.BendingRadius = _bendingRadius;
            this.Kind = _bendRadiSource;
        }
        public double BendingRadius
        {
            get
            {
                return this._BendingRadius;
            }
            set
            {
                this._BendingRadius = value;
            }
        }
        public string Grade
        {
            get
            {
                return this._Grad;
            }
            set
            {
                this._Grad = value;
            }
        }
        public RebarSelectionHelper.RebarSettings.RebarKind Kind
        {
            get
            {
                return this._BendRadiSource;
            }
            set
            {
                this._BendRadiSource = value;
            }
        }
        public string Size
        {
            get
            {
                return this._Size;
            }
            set
            {
                this._Size = value;
            }
        }

        /// <summary>
        /// The values are fixed explicitly at 0 to 3, so the numbers stay stable if members are
        /// reordered.
        /// </summary>
        public enum RebarKind
        {
            Default = 0,
            Alternate = 1,
            Custom = 2,
            Stirrup = 3
        }
    }
}
