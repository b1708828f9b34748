/*
 * Provides a drop-down colour palette for up to twenty text boxes on a Tekla Structures dialog:
 * the user picks a colour number from 0 to 14, and a small swatch of that colour appears inside
 * the box. Setting Dialog hooks its Load event, and Dialog_Load then adds a clickable triangle
 * label and a hidden colour label to each registered box and subscribes to its TextChanged.
 * Clicking a triangle stores that box in _usedTextBox, sizes the menu to it and opens the menu
 * under it. Picking an item writes the item's number into the box and, for a FormBase dialog, into
 * its attribute. Every text change re-tints or hides the swatch through update_lblColorField.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Tekla.Structures.Dialog;

namespace cs_net_lib
{
   public class TeklaPalette : ContextMenuStrip
   {
      #region - Const
      /// <summary>
      /// Width in pixels of both the triangle label and the colour label placed inside each text
      /// box; it also sets how far the colour label is offset from the triangle.
      /// </summary>
      const int textBox_TrianglePartWidth = 20;
      #endregion
      #region - Private Members
      /// <summary>
      /// Host dialog whose Load event triggers the per-box setup. Attribute writes happen only when
      /// it is a FormBase.
      /// </summary>
      Form _dialog;
      /// <summary>
      /// Box that the open palette writes into. It is null until a triangle has been clicked once,
      /// and it is set just before the menu is shown, so item clicks always go to the last box
      /// opened.
      /// </summary>
      TextBox _usedTextBox;
      /// <summary>
      /// When false, update_lblColorField hides every swatch and also skips the zero-to-one
      /// replacement.
      /// </summary>
      bool _showColor;
      /// <summary>
      /// Twenty slots, one for each UsedTextBoxNN property. Null slots are skipped in Dialog_Load.
      /// </summary>
      TextBox[] _allTextBoox;
      /// <summary>
      /// Parallel to _allTextBoox: entry i says whether the box in slot i may hold colour 0. The
      /// constructor sets every entry to true.
      /// </summary>
      bool[] _useBlackColor;
      #endregion
      #region - Properties
      /// <summary>
      /// Setting a non-null form subscribes Dialog_Load to its Load event. Text boxes must
      /// therefore be assigned before that form loads, because Dialog_Load reads the slots only
      /// once.
      /// </summary>
      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      public Form Dialog
      {
         get
         {
            return _dialog;
         }
         set
         {
            _dialog = value;
            if (value != null)
            {
               _dialog.Load += new EventHandler(Dialog_Load);
            }
         }
      }

      [CategoryAttribute("cs_net_lib")]
      [Description("Show current color.")]
      [DefaultValueAttribute(true)]
      public Boolean ShowColor
      {
         get
         {
            return _showColor;
         }
         set
         {
            _showColor = value;
         }
      }

      /// <summary>
      /// Each UsedTextBoxNN/UsedBlackNN pair maps to the same array index, with NN minus one as the
      /// index (01 to slot 0, 20 to slot 19). Both arrays are created in the constructor, so these
      /// setters work only after construction.
      /// </summary>
      [DefaultValueAttribute("")]
      [Description("Set used text box.")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox01
      {
         get { return _allTextBoox[0]; }
         set { _allTextBoox[0] = value; }
      }

      /// <summary>
      /// When false, item 0 is hidden for this box, and a typed or stored 0 is rewritten to 1.
      /// </summary>
      [Description("Set using of black color.")]
      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute(true)]
      public Boolean UsedBlack01
      {
         get { return _useBlackColor[0]; }
         set { _useBlackColor[0] = value; }
      }

      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox02
      {
         get { return _allTextBoox[1]; }
         set { _allTextBoox[1] = value; }
      }

      [CategoryAttribute("cs_net_lib")]
      [Description("Set using of black color.")]
      [DefaultValueAttribute(true)]
      public Boolean UsedBlack02
      {
         get { return _useBlackColor[1]; }
         set { _useBlackColor[1] = value; }
      }

      [DefaultValueAttribute("")]
      [Description("Set used text box.")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox03
      {
         get { return _allTextBoox[2]; }
         set { _allTextBoox[2] = value; }
      }

      [DefaultValueAttribute(true)]
      [Description("Set using of black color.")]
      [CategoryAttribute("cs_net_lib")]
      public Boolean UsedBlack03
      {
         get { return _useBlackColor[2]; }
         set { _useBlackColor[2] = value; }
      }

      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      [Description("Set used text box.")]
      public TextBox UsedTextBox04
      {
         get { return _allTextBoox[3]; }
         set { _allTextBoox[3] = value; }
      }

      [DefaultValueAttribute(true)]
      [Description("Set using of black color.")]
      [CategoryAttribute("cs_net_lib")]
      public Boolean UsedBlack04
      {
         get { return _useBlackColor[3]; }
         set { _useBlackColor[3] = value; }
      }

      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox05
      {
         get { return _allTextBoox[4]; }
         set { _allTextBoox[4] = value; }
      }

      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute(true)]
      [Description("Set using of black color.")]
      public Boolean UsedBlack05
      {
         get { return _useBlackColor[4]; }
         set { _useBlackColor[4] = value; }
      }

      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox06
      {
         get { return _allTextBoox[5]; }
         set { _allTextBoox[5] = value; }
      }

      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute(true)]
      [Description("Set using of black color.")]
      public Boolean UsedBlack06
      {
         get { return _useBlackColor[5]; }
         set { _useBlackColor[5] = value; }
      }

      [DefaultValueAttribute("")]
      [Description("Set used text box.")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox07
      {
         get { return _allTextBoox[6]; }
         set { _allTextBoox[6] = value; }
      }

      [Description("Set using of black color.")]
      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute(true)]
      public Boolean UsedBlack07
      {
         get { return _useBlackColor[6]; }
         set { _useBlackColor[6] = value; }
      }

      [Description("Set used text box.")]
      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute("")]
      public TextBox UsedTextBox08
      {
         get { return _allTextBoox[7]; }
         set { _allTextBoox[7] = value; }
      }

      [DefaultValueAttribute(true)]
      [CategoryAttribute("cs_net_lib")]
      [Description("Set using of black color.")]
      public Boolean UsedBlack08
      {
         get { return _useBlackColor[7]; }
         set { _useBlackColor[7] = value; }
      }

      [CategoryAttribute("cs_net_lib")]
      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      public TextBox UsedTextBox09
      {
         get { return _allTextBoox[8]; }
         set { _allTextBoox[8] = value; }
      }

      [Description("Set using of black color.")]
      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute(true)]
      public Boolean UsedBlack09
      {
         get { return _useBlackColor[8]; }
         set { _useBlackColor[8] = value; }
      }

      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox10
      {
         get { return _allTextBoox[9]; }
         set { _allTextBoox[9] = value; }
      }

      [DefaultValueAttribute(true)]
      [CategoryAttribute("cs_net_lib")]
      [Description("Set using of black color.")]
      public Boolean UsedBlack10
      {
         get { return _useBlackColor[9]; }
         set { _useBlackColor[9] = value; }
      }

      [Description("Set used text box.")]
      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute("")]
      public TextBox UsedTextBox11
      {
         get { return _allTextBoox[10]; }
         set { _allTextBoox[10] = value; }
      }

      [DefaultValueAttribute(true)]
      [CategoryAttribute("cs_net_lib")]
      [Description("Set using of black color.")]
      public Boolean UsedBlack11
      {
         get { return _useBlackColor[10]; }
         set { _useBlackColor[10] = value; }
      }

      [Description("Set used text box.")]
      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute("")]
      public TextBox UsedTextBox12
      {
         get { return _allTextBoox[11]; }
         set { _allTextBoox[11] = value; }
      }

      [Description("Set using of black color.")]
      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute(true)]
      public Boolean UsedBlack12
      {
         get { return _useBlackColor[11]; }
         set { _useBlackColor[11] = value; }
      }

      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      [Description("Set used text box.")]
      public TextBox UsedTextBox13
      {
         get { return _allTextBoox[12]; }
         set { _allTextBoox[12] = value; }
      }

      [Description("Set using of black color.")]
      [DefaultValueAttribute(true)]
      [CategoryAttribute("cs_net_lib")]
      public Boolean UsedBlack13
      {
         get { return _useBlackColor[12]; }
         set { _useBlackColor[12] = value; }
      }

      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox14
      {
         get { return _allTextBoox[13]; }
         set { _allTextBoox[13] = value; }
      }

      [DefaultValueAttribute(true)]
      [CategoryAttribute("cs_net_lib")]
      [Description("Set using of black color.")]
      public Boolean UsedBlack14
      {
         get { return _useBlackColor[13]; }
         set { _useBlackColor[13] = value; }
      }

      [CategoryAttribute("cs_net_lib")]
      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      public TextBox UsedTextBox15
      {
         get { return _allTextBoox[14]; }
         set { _allTextBoox[14] = value; }
      }

      [Description("Set using of black color.")]
      [DefaultValueAttribute(true)]
      [CategoryAttribute("cs_net_lib")]
      public Boolean UsedBlack15
      {
         get { return _useBlackColor[14]; }
         set { _useBlackColor[14] = value; }
      }

      [DefaultValueAttribute("")]
      [Description("Set used text box.")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox16
      {
         get { return _allTextBoox[15]; }
         set { _allTextBoox[15] = value; }
      }

      [DefaultValueAttribute(true)]
      [Description("Set using of black color.")]
      [CategoryAttribute("cs_net_lib")]
      public Boolean UsedBlack16
      {
         get { return _useBlackColor[15]; }
         set { _useBlackColor[15] = value; }
      }

      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      public TextBox UsedTextBox17
      {
         get { return _allTextBoox[16]; }
         set { _allTextBoox[16] = value; }
      }

      [Description("Set using of black color.")]
      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute(true)]
      public Boolean UsedBlack17
      {
         get { return _useBlackColor[16]; }
         set { _useBlackColor[16] = value; }
      }

      [DefaultValueAttribute("")]
      [CategoryAttribute("cs_net_lib")]
      [Description("Set used text box.")]
      public TextBox UsedTextBox18
      {
         get { return _allTextBoox[17]; }
         set { _allTextBoox[17] = value; }
      }

      [Description("Set using of black color.")]
      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute(true)]
      public Boolean UsedBlack18
      {
         get { return _useBlackColor[17]; }
         set { _useBlackColor[17] = value; }
      }

      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute("")]
      [Description("Set used text box.")]
      public TextBox UsedTextBox19
      {
         get { return _allTextBoox[18]; }
         set { _allTextBoox[18] = value; }
      }

      [CategoryAttribute("cs_net_lib")]
      [DefaultValueAttribute(true)]
      [Description("Set using of black color.")]
      public Boolean UsedBlack19
      {
         get { return _useBlackColor[18]; }
         set { _useBlackColor[18] = value; }
      }

      [CategoryAttribute("cs_net_lib")]
      [Description("Set used text box.")]
      [DefaultValueAttribute("")]
      public TextBox UsedTextBox20
      {
         get { return _allTextBoox[19]; }
         set { _allTextBoox[19] = value; }
      }

      [Description("Set using of black color.")]
      [DefaultValueAttribute(true)]
      [CategoryAttribute("cs_net_lib")]
      public Boolean UsedBlack20
      {
         get { return _useBlackColor[19]; }
         set { _useBlackColor[19] = value; }
      }
      #endregion
      #region - Construcotr/Destructor
      /// <summary>
      /// Creates both twenty-slot arrays first, because every UsedBlackNN setter below writes into
      /// _useBlackColor. It then allows black for all slots and builds the menu items.
      /// </summary>
      public TeklaPalette()
      {
         _allTextBoox = new TextBox[20];
         _useBlackColor = new Boolean[20];

         _showColor = true;
         UsedBlack01 = true;
         UsedBlack02 = true;
         UsedBlack03 = true;
         UsedBlack04 = true;
         UsedBlack05 = true;
         UsedBlack06 = true;
         UsedBlack07 = true;
         UsedBlack08 = true;
         UsedBlack09 = true;
         UsedBlack10 = true;
         UsedBlack11 = true;
         UsedBlack12 = true;
         UsedBlack13 = true;
         UsedBlack14 = true;
         UsedBlack15 = true;
         UsedBlack16 = true;
         UsedBlack17 = true;
         UsedBlack18 = true;
         UsedBlack19 = true;
         UsedBlack20 = true;

         // One item for each teklaColor entry, so item index, Tag and colour number all match (0
         // through 14).
         for (int i = 0; i < 15; i++)
         {
            Items.Add(createItem(i));
         }
      }
      #endregion
      #region - Private Members
      /// <summary>
      /// Index i holds the colour shown for number i. Entries 1 to 14 equal cases 0 to 13 of
      /// GetColorFromTeklaColorPallet, and entry 0 is black, so menu swatches and text-box swatches
      /// agree for 0–14.
      /// </summary>
      private readonly Color[] teklaColor = new Color[] {
         Color.FromArgb(000, 000, 000),
         Color.FromArgb(157, 157, 169),
         Color.FromArgb(231, 083, 092),
         Color.FromArgb(091, 151, 035),
         Color.FromArgb(030, 067, 131),
         Color.FromArgb(033, 202, 156),
         Color.FromArgb(255, 229, 0),
         Color.FromArgb(146, 056, 177),
         Color.FromArgb(181, 103, 051),
         Color.FromArgb(192, 041, 141),
         Color.FromArgb(174, 199, 102),
         Color.FromArgb(012, 138, 207),
         Color.FromArgb(175, 129, 192),
         Color.FromArgb(244, 177, 0),
         Color.FromArgb(061, 0, 163),
      };
      /// <summary>
      /// Builds a menu item with a 25×25 bitmap filled with teklaColor[i]. Its text is the number
      /// after leading spaces, and Tag holds the number as an int for OnItemClick. AutoSize is off
      /// so that initPalette can set the width.
      /// </summary>
      private ToolStripMenuItem createItem(int i)
      {
         Bitmap bm = new Bitmap(25, 25);
         using (Graphics g = Graphics.FromImage(bm))
         using (SolidBrush fillBrosh = new SolidBrush(teklaColor[i]))
            g.FillRectangle(fillBrosh, 0, 0, 25, 25);

         ToolStripMenuItem item = new ToolStripMenuItem("      " + i.ToString(), bm);
         item.Name = "color_" + i.ToString();
         item.Tag = i;
         item.AutoSize = false;
         item.Click += new EventHandler(OnItemClick);
         return item;
      }
      /// <summary>
      /// Setting Text raises TextChanged, which updates the swatch (and may turn 0 into 1) before
      /// the attribute is written. The write uses the item's own number, not the text the box ends
      /// up with.
      /// </summary>
      private void OnItemClick(object sender, EventArgs e)
      {
         ToolStripMenuItem currentItem = sender as ToolStripMenuItem;
         _usedTextBox.Text = currentItem.Tag.ToString();
         SetNewAttributeValue(_usedTextBox, currentItem.Tag.ToString());
      }
      /// <summary>
      /// Does nothing for a null dialog or one that is not a FormBase. The box's Text is still
      /// changed by the caller in that case.
      /// </summary>
      private void SetNewAttributeValue(TextBox field, String newValue)
      {
         if (_dialog != null && _dialog is global::Tekla.Structures.Dialog.FormBase)
         {
            ((global::Tekla.Structures.Dialog.FormBase)_dialog).SetAttributeValue(field, newValue);
         }
      }
      /// <summary>
      /// Places the triangle at the box's right edge (x = width − 20, colour label further left)
      /// unless the text is right-aligned, where it sits at x = 0 with the colour label to its
      /// right. Example: a 100-pixel left-aligned box gets the triangle at 80 and the colour label
      /// at 60. A right-aligned box gets them at 0 and 20.
      /// </summary>
      private void initTextBox(TextBox textBox)
      {
         int xLocation = textBox.Width - textBox_TrianglePartWidth;
         int direction = -1;
         if (textBox.TextAlign == HorizontalAlignment.Right)
         {
            xLocation = 0;
            direction = 1;
         }

         // Its name, the box name plus "_Triangle", makes it a child of the text box, so the click
         // handler can recover the box through Parent.
         Label lblTrianle = new Label();
         lblTrianle.Parent = textBox;
         lblTrianle.Name = textBox.Name + "_Triangle";
         lblTrianle.TextAlign = ContentAlignment.MiddleCenter;
         lblTrianle.Font = new Font("Wingdings", 8, FontStyle.Bold);
         lblTrianle.Text = "x";
         lblTrianle.BackColor = SystemColors.ButtonFace;
         lblTrianle.Size = new Size(textBox_TrianglePartWidth, textBox.Height - 4);

         lblTrianle.Location = new Point(xLocation, 0);
         lblTrianle.Cursor = Cursors.Default;
         lblTrianle.MouseClick += new MouseEventHandler(lblTrianle_ButtonClick);

         // Starts hidden. update_lblColorField later finds it by the name built here (box name
         // plus "_Color"), so renaming either side breaks the lookup.
         Label lblColorField = new Label();
         lblColorField.Parent = textBox;
         lblColorField.Name = textBox.Name + "_Color";
         lblColorField.Text = string.Empty;
         lblColorField.BackColor = SystemColors.Window;
         lblColorField.Size = new Size(textBox_TrianglePartWidth, textBox.Height - 4);
         lblColorField.Location = new Point(xLocation + lblTrianle.Width * direction, 0);
         lblColorField.Cursor = Cursors.Default;
         lblColorField.BorderStyle = BorderStyle.FixedSingle;
         lblColorField.Visible = false;

         textBox.TextChanged += new EventHandler(textBox_TextChanged);
      }
      private void textBox_TextChanged(object sender, EventArgs e)
      {
         update_lblColorField(sender as TextBox);
      }
      /// <summary>
      /// Returns early if the box was never set up by initTextBox. Otherwise it shows the colour
      /// label only when ShowColor is on and the text parses as an integer of 0 or more; negative
      /// or non-numeric text hides it.
      /// </summary>
      private void update_lblColorField(TextBox textBox)
      {
         Control[] controlResult = textBox.Controls.Find(textBox.Name + "_Color", true);

         if (controlResult.Length == 0)
         {
            return;
         }

         Label lblField = controlResult[0] as Label;
         int fieldValue;

         if (_showColor && Int32.TryParse(textBox.Text, out fieldValue))
         {
            // For a box not allowed black, 0 becomes 1. Assigning Text raises TextChanged again,
            // and that nested call draws the swatch for 1, which is why this call can return
            // without touching the label.
            if (isBlackColor(textBox) == false)
            {
               if (fieldValue == 0)
               {
                  fieldValue = 1;
                  textBox.Text = fieldValue.ToString();
                  SetNewAttributeValue(textBox, fieldValue.ToString());
                  return;
               }
            }

            if (fieldValue >= 0)
            {
               lblField.Visible = true;
               // Any value from 0 up is coloured, so numbers beyond 14 get a swatch from the
               // wrapped palette even though the menu only offers 0–14.
               lblField.BackColor = GetColorFromTeklaColorPallet(fieldValue);
            }
            else
            {
               lblField.Visible = false;
            }
         }
         else
         {
            lblField.Visible = false;
         }
      }
      /// <summary>
      /// Makes each item one pixel narrower than the menu and makes the menu tall enough for all
      /// items plus 4 pixels. Example: a 60-pixel box is widened to 85, giving 84-pixel items and a
      /// height of 4 + 15 × item height.
      /// </summary>
      private void initPalette(TextBox textBox)
      {
         int size = textBox.Width;
         if (size < 85)
         {
            size = 85;
         }

         // Turned off so the explicit Size set at the end is kept.
         AutoSize = false;

         int ySize = 4;

         for (int i = 0; i < this.Items.Count; i++)
         {
            this.Items[i].Size = new Size(size - 1, this.Items[i].Height);
            ySize += this.Items[i].Height;
         }

         this.Size = new Size(size, ySize);
      }
      /// <summary>
      /// Runs only when the clicked label's parent is a TextBox. It records that box before sizing
      /// and showing, so OnItemClick knows its target.
      /// </summary>
      private void lblTrianle_ButtonClick(Object sender, MouseEventArgs e)
      {
         Label lblSender = sender as Label;

         if (lblSender != null)
         {
            TextBox textBox = lblSender.Parent as TextBox;
            if (textBox != null)
            {
               _usedTextBox = textBox;
               // Item 0 (black) is shown only if the box allows black. The menu opens at (−2,
               // height − 2) relative to the box, just below its lower edge.
               initPalette(textBox);
               (this.Items[0] as ToolStripMenuItem).Visible = isBlackColor(textBox);
               this.Show(textBox, new Point(-2, textBox.Size.Height - 2));
            }
         }
      }
      /// <summary>
      /// Scans every slot, so if the same box is registered twice the later slot's flag wins. An
      /// unregistered box counts as allowing black.
      /// </summary>
      private Boolean isBlackColor(TextBox textBox)
      {
         Boolean result = true;
         for (int i = 0; i < _allTextBoox.Length; i++)
         {
            if (_allTextBoox[i] == textBox)
            {
               result = _useBlackColor[i];
            }
         }

         return result;
      }
      /// <summary>
      /// Numbers 0 and below give black. Positive numbers are shifted down by one and wrapped every
      /// 14, so 1–14 map to cases 0–13 and the cycle repeats. Example: 15 → 14 % 14 = 0, the same
      /// grey as 1; 16 matches 2.
      /// </summary>
      public static Color GetColorFromTeklaColorPallet(int colorID)
      {
         if (colorID <= 0)
         {
            return Color.Black;
         }

         colorID--;
         colorID %= 14;
         switch (colorID)
         {
            case 0: return Color.FromArgb(157, 157, 169);
            case 1: return Color.FromArgb(231, 083, 092);
            case 2: return Color.FromArgb(091, 151, 035);
            case 3: return Color.FromArgb(030, 067, 131);
            case 4: return Color.FromArgb(033, 202, 156);
            case 5: return Color.FromArgb(255, 229, 0);
            case 6: return Color.FromArgb(146, 056, 177);
            case 7: return Color.FromArgb(181, 103, 051);
            case 8: return Color.FromArgb(192, 041, 141);
            case 9: return Color.FromArgb(174, 199, 102);
            case 10: return Color.FromArgb(012, 138, 207);
            case 11: return Color.FromArgb(175, 129, 192);
            case 12: return Color.FromArgb(244, 177, 0);
            case 13: return Color.FromArgb(061, 0, 163);
         }

         return Color.Black;
      }
      /// <summary>
      /// Blank boxes are only set up, since their colour label already starts hidden. Boxes that
      /// hold text get their swatch drawn at once, because no TextChanged fires for text set before
      /// the handler was attached.
      /// </summary>
      private void Dialog_Load(object sender, EventArgs e)
      {
         for (int i = 0; i < _allTextBoox.Length; i++)
         {
            if (_allTextBoox[i] != null)
            {
               initTextBox(_allTextBoox[i]);

               if (!String.IsNullOrWhiteSpace(_allTextBoox[i].Text))
               {
                  update_lblColorField(_allTextBoox[i]);
               }
            }
         }
      }
      #endregion
   }
}
