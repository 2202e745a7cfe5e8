// Stand-in for Eto (not served here): Eto.Forms containers and layouts - Panel, Scrollable, GroupBox, PixelLayout, TableLayout (rows, cells), StackLayout (items). They hold their controls; no layout is computed.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eto.Drawing;

namespace Eto.Forms
{
    public class Panel : Control
    {
        public Control Content { get; set; }
        public Padding Padding { get; set; }
        internal override IEnumerable<Control> Children => new[] { Content };
    }

    public enum BorderType { Bezel, Line, None }

    public class Scrollable : Panel
    {
        public bool ExpandContentWidth { get; set; } = true;
        public bool ExpandContentHeight { get; set; } = true;
        public BorderType Border { get; set; }
    }

    public class GroupBox : Panel
    {
        public string Text { get; set; }
        public Color TextColor { get; set; } = Colors.Black;
        public Font Font { get; set; }
    }

    public class PixelLayout : Control
    {
        readonly List<Control> controls = new List<Control>();

        public void Add(Control control, int x, int y) => Add(control, new Point(x, y));

        public void Add(Control control, Point location)
        {
            // The location is dropped and the control is only kept in the list, whereas Eto
            // positions the control at that point.
            if (!controls.Contains(control)) controls.Add(control);
        }

        internal override IEnumerable<Control> Children => controls;
    }

    public class TableCell
    {
        public TableCell() { }
        public TableCell(Control control, bool scaleWidth = false) { Control = control; ScaleWidth = scaleWidth; }
        public Control Control { get; set; }
        public bool ScaleWidth { get; set; }
        public static implicit operator TableCell(Control control) => new TableCell(control);
        public static implicit operator TableCell(TableRow row) => new TableCell(new TableLayout(row));
    }

    public class TableRow
    {
        public TableRow() { }
        public TableRow(params TableCell[] cells) { foreach (var c in cells) Cells.Add(c); }
        public Collection<TableCell> Cells { get; } = new Collection<TableCell>();
        public bool ScaleHeight { get; set; }
    }

    public class TableLayout : Control
    {
        public TableLayout() { }
        public TableLayout(params TableRow[] rows) { foreach (var r in rows) Rows.Add(r); }
        public Collection<TableRow> Rows { get; } = new Collection<TableRow>();
        public Padding Padding { get; set; }
        public Size Spacing { get; set; }
        internal override IEnumerable<Control> Children => Rows.SelectMany(r => r.Cells).Select(c => c?.Control);
    }

    public enum Orientation { Horizontal, Vertical }

    public class StackLayoutItem
    {
        public StackLayoutItem(Control control) { Control = control; }
        public Control Control { get; set; }
        public static implicit operator StackLayoutItem(Control control) => new StackLayoutItem(control);
    }

    public class StackLayout : Control
    {
        public Collection<StackLayoutItem> Items { get; } = new Collection<StackLayoutItem>();
        public int Spacing { get; set; }
        public Orientation Orientation { get; set; }
        public VerticalAlignment VerticalContentAlignment { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        internal override IEnumerable<Control> Children => Items.Select(i => i?.Control);
    }
}
