// Stand-in for DevComponents DotNetBar (namespace DevComponents.DotNetBar; not served here):
// thin subclasses of WinForms controls with only the members the views use.
// SuperTabControl is a TabControl whose pages (SuperTabItem) are TabPages; add a
// SuperTabControlPanel to an item's Controls and the item to the control's TabPages.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eCornerType { Square, Rounded }

    public enum eStyleBorderType { None, Solid }

    public enum eCheckBoxStyle { CheckBox, RadioButton }

    /// <summary>Look of a label background or a tree node.</summary>
    public class ElementStyle
    {
        public eCornerType CornerType { get; set; }
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public Color TextColor { get; set; }
        public eStyleBorderType Border { get; set; }
        public Font Font { get; set; }
    }

    public class LabelX : Label
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();

        /// <summary>Horizontal alignment of the text, kept vertically centred.</summary>
        public StringAlignment TextAlignment
        {
            get { return TextAlign == ContentAlignment.MiddleCenter ? StringAlignment.Center : TextAlign == ContentAlignment.MiddleRight ? StringAlignment.Far : StringAlignment.Near; }
            set { TextAlign = value == StringAlignment.Center ? ContentAlignment.MiddleCenter : value == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft; }
        }
    }

    public class SuperTabControl : TabControl
    {
        public SuperTabControl() { DrawMode = TabDrawMode.OwnerDrawFixed; }

        public int SelectedTabIndex { get { return SelectedIndex; } set { SelectedIndex = value; } }

        public void SelectNextTab() { if (SelectedIndex < TabCount - 1) SelectedIndex++; }

        public void SelectPreviousTab() { if (SelectedIndex > 0) SelectedIndex--; }

        /// <summary>A disabled item cannot be selected.</summary>
        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            if (e.TabPage is SuperTabItem item && !item.Enabled) e.Cancel = true;
            base.OnSelecting(e);
        }

        /// <summary>Draws each tab caption: the selected one in its item's colour, a disabled one grey.</summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            SuperTabItem item = TabPages[e.Index] as SuperTabItem;
            Color color = ForeColor;
            if (item != null && !item.Enabled) color = SystemColors.GrayText;
            else if (item != null && e.Index == SelectedIndex && !item.TabColor.Default.Selected.Text.IsEmpty) color = item.TabColor.Default.Selected.Text;
            e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, e.Bounds, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            base.OnDrawItem(e);
        }
    }

    public class SuperTabControlPanel : Panel
    {
        public SuperTabControlPanel() { Dock = DockStyle.Fill; }
    }

    public class SuperTabItem : TabPage
    {
        public SuperTabItemColorTable TabColor { get; } = new SuperTabItemColorTable();

        public new bool Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; Parent?.Invalidate(); }
        }
    }

    public class SuperTabItemColorTable
    {
        public SuperTabItemStateColorTables Default { get; } = new SuperTabItemStateColorTables();
    }

    public class SuperTabItemStateColorTables
    {
        public SuperTabItemStateColorTable Selected { get; } = new SuperTabItemStateColorTable();
    }

    public class SuperTabItemStateColorTable
    {
        public Color Text { get; set; }
    }
}
