using System.Windows.Forms;
using Tekla.Structures.Dialog.UIControls;

namespace CS_Spiral_concrete_stairs_Net_m006
{
	/// <summary>Chamfer settings of the step profile; the values follow the item order of the settings combo.</summary>
	internal enum ViewMode
	{
		noOpening,
		squareOpening_vertical,
		bothOpenings_vertical,
		squareOpening_vertical_short,
		bothOpenings_vertical_short
	}

	/// <summary>Which of a chamfer's two size boxes are in use; the values follow the chamfer-type combo items.</summary>
	internal enum SideMode
	{
		None,
		Both,
		OneSide
	}

	/// <summary>
	/// Actions and predicates that MainForm applies to the controls of the chamfer tab. The name tests
	/// use the same string ids as MainForm's grouping (8516 primary, 8507 secondary, 8498 tertiary).
	/// </summary>
	internal sealed class ControlHandlers
	{
		public static readonly ControlHandlers Instance = new ControlHandlers();

		private ControlHandlers()
		{
		}

		// The one control of the secondary group whose name is exactly the group's fragment.
		public bool MatchesExactName(Control c)
		{
			return c.Name == StringResolver.LookupString(8507);
		}

		public void EnableControl(Control c) { c.Enabled = true; }
		public void DisableControl(Control c) { c.Enabled = false; }

		// The name predicates pick the image combos of the group they are applied to in MainForm.
		public bool NameContainsPrimary(Control c) { return IsImageCombo(c, 8516); }
		public bool NameContainsSecondary(Control c) { return IsImageCombo(c, 8507); }
		public bool NameContainsTertiary(Control c) { return IsImageCombo(c, 8498); }

		private static bool IsImageCombo(Control c, int fragmentId)
		{
			return c is ImageListComboBox && c.Name != null && c.Name.Contains(StringResolver.LookupString(fragmentId));
		}
	}

	/// <summary>Predicate holder: matches controls whose name contains a fragment.</summary>
	internal sealed class NameFilter
	{
		public string NameFragment;

		public bool MatchesNameFragment(Control c)
		{
			return NameFragment != null && c.Name != null && c.Name.Contains(NameFragment);
		}
	}
}
