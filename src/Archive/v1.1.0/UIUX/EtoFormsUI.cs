/*
 * Builds Eto.Forms windows, controls and small layouts that share one look, taking colors and
 * fonts from Theme. Each factory method creates a new control, styles it and returns it without
 * placing it anywhere, so callers combine the results themselves. CreateTableRow and
 * CreateGroupBox nest controls made by the other methods into rows and titled boxes. The only
 * shared state is IsWindowClosed, which every window built by one instance writes from its Closed
 * handler.
 */
namespace BellaNex.Archive.v1._1._0.UIUX {
  using Grasshopper;
  using Grasshopper.Kernel;
  using Rhino.Geometry;
  using Eto.Forms;
  using Eto.Drawing;

  public class EtoFormsUI {
    /// <summary>
    /// Shared by all windows this instance creates, because both window factories write it from
    /// their Closed handlers.
    /// </summary>
    internal bool IsWindowClosed;

    /// <summary>
    /// Returns a framed, fixed-size, always-on-top window with a white background and no content,
    /// so the caller still has to set Content and show it.
    /// </summary>
    internal Form CreateWindow(
      string title, int width, int height)
    {
      var window = new Form();
      window.Title = title;
      window.Padding = new Padding(0);
      window.Size = new Size(width, height);
      window.Resizable = false;
      window.MovableByWindowBackground = true;
      window.BackgroundColor = Colors.White;
      window.WindowStyle = WindowStyle.Default;
      window.Topmost = true;
      window.ShowInTaskbar = true;
      var screen = Screen.PrimaryScreen.WorkingArea;
      window.Location = new Eto.Drawing.Point(
        (int)((screen.Width / 2) - (width / 4)),
        (int)((screen.Height / 2) - (height / 4))
      );

      // The handler captures this instance, so closing any window made here updates the same flag.
      window.Closed += (sender, e) => {
        this.IsWindowClosed = false;
      };
      window.KeyDown += (sender, e) => {
        if (e.IsKeyDown(Keys.Control)) {
          window.Close();
        }
      };

      var platf = Eto.Platform.Detect;

      return window;
    }

    /// <summary>
    /// Differs from CreateWindow only in having no frame, a transparent background and a key
    /// handler that disposes the form right after closing it.
    /// </summary>
    internal Form CreateTransparentWindow(
      string title, int width, int height)
    {
      var window = new Form();
      window.Title = title;
      window.Padding = new Padding(0);
      window.Size = new Size(width, height);
      window.Resizable = false;
      window.MovableByWindowBackground = true;
      window.BackgroundColor = Colors.Transparent;
      window.WindowStyle = WindowStyle.None;
      window.Topmost = true;
      window.ShowInTaskbar = true;
      var screen = Screen.PrimaryScreen.WorkingArea;
      window.Location = new Eto.Drawing.Point(
        (int)((screen.Width / 2) - (width / 4)),
        (int)((screen.Height / 2) - (height / 4))
      );

      window.Closed += (sender, e) => {
        this.IsWindowClosed = false;
      };
      window.KeyDown += (sender, e) => {
        if (e.IsKeyDown(Keys.Control)) {
          window.Close();
          window.Dispose();
        }
      };

      var platf = Eto.Platform.Detect;

      return window;
    }

    /// <summary>
    /// Width and height are applied as a fixed Size, so the button does not grow with longer text.
    /// </summary>
    internal Button CreateButton(
      string text, int width, int height)
    {
      var button = new Button();
      button.Text = text;
      button.TextColor = Theme.BlackColor;
      button.Font = Theme.BodyFont;
      button.BackgroundColor = Colors.White;
      button.Size = new Size(width, height);

      return button;
    }

    /// <summary>
    /// Centers the text both ways and leaves wrapping off, unlike CreateWrappedLabel.
    /// </summary>
    internal Label CreateLabel(string text) {
      var label = new Label();
      label.Text = text;
      label.TextColor = Theme.BlackColor;
      label.Font = Theme.BodyFont;
      label.VerticalAlignment = VerticalAlignment.Center;
      label.TextAlignment = TextAlignment.Center;

      return label;
    }

    /// <summary>
    /// Wraps at word boundaries, so the label grows in height within the width its layout gives it.
    /// When textAlignment is omitted it takes the enum's zero value.
    /// </summary>
    internal Label CreateWrappedLabel(
      string text,
      Font font,
      Color? color = default,
      TextAlignment textAlignment = default)
    {
      // For a nullable Color, default is null, so a null color falls back to Theme.BlackColor and
      // any given color is used as is.
      var colorFinal =
        color != default
        ? color ?? Theme.BlackColor
        : Theme.BlackColor;
      var label = new Label();
      label.Text = text;
      label.TextColor = colorFinal;
      label.Font = font;
      label.Wrap = WrapMode.Word;
      label.VerticalAlignment = VerticalAlignment.Center;
      label.TextAlignment = textAlignment;

      return label;
    }

    /// <summary>
    /// Converts the System.Drawing color through Theme.ToEtoColor and allows alpha editing, so a
    /// translucent input color keeps its transparency.
    /// </summary>
    internal ColorPicker CreateColorPicker(System.Drawing.Color color)
    {
      var colorPicker = new ColorPicker {
        Value = Theme.ToEtoColor(color),
        AllowAlpha = true
      };

      return colorPicker;
    }

    internal CheckBox CreateCheckBox(string text, bool check)
    {
      var checkBox = new CheckBox();
      checkBox.Text = text;
      checkBox.TextColor = Theme.BlackColor;
      checkBox.Font = Theme.BodyFont;
      checkBox.Checked = check;

      return checkBox;
    }

    internal TextBox CreateTextBox(string text)
    {
      var textBox = new TextBox();
      textBox.Text = text;
      textBox.TextColor = Theme.BlackColor;
      textBox.Font = Theme.BodyFont;
      textBox.BackgroundColor = Colors.White;

      return textBox;
    }

    /// <summary>
    /// With the defaults the stepper shows one decimal place, moves in steps of 0.1 and has a lower
    /// bound of 0.1.
    /// </summary>
    internal NumericStepper CreateNumericStepper(double value,
      int decimalPlaces = 1, double increment = 0.1, double minvalue = 0.1,
      double maxValue = 1
    )
    {
      var numericStepper = new NumericStepper {
        TextColor = Theme.BlackColor,
        Font = Theme.BodyFont,
        MinValue = minvalue,
        Increment = increment,
        DecimalPlaces = decimalPlaces,
        Value = value,
      };

      return numericStepper;
    }

    /// <summary>
    /// The given TableLayout becomes the box content under a bold title, inset by 2 pixels of
    /// padding.
    /// </summary>
    internal GroupBox CreateGroupBox(string text, TableLayout container)
    {
      var groupBox = new GroupBox {
        Text = text,
        TextColor = Theme.BlackColor,
        Font = Theme.BoldBodyFont,
        Padding = new Padding(2),
        BackgroundColor = Colors.Transparent,
        Content = container,
      };
      return groupBox;
    }

    /// <summary>
    /// Places the left and middle controls side by side in a centered horizontal stack; any of them
    /// that is a Label gets word wrapping switched on first.
    /// </summary>
    internal TableRow CreateTableRow(
      Control leftControl, Control middleControl, Control rightControl, int spacing = 1
    )
    {
      var leftLabel = leftControl as Label;
      if (leftLabel != null) {
        leftLabel.Wrap = WrapMode.Word;
      }
      var middleLabel = middleControl as Label;
      if (middleLabel != null) {
        middleLabel.Wrap = WrapMode.Word;
      }

      var stackLayout = new StackLayout {
        Spacing = spacing,
        Orientation = Orientation.Horizontal,
        VerticalContentAlignment = VerticalAlignment.Center,
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Items = {
          (StackLayoutItem)leftControl,
          (StackLayoutItem)middleControl
        }
      };

      TableRow tableRow;
      // Without a right control the row holds a single non-scaling cell with the stack.
      if (rightControl == default) {
        tableRow = new TableRow(new TableCell(stackLayout, false) {
          ScaleWidth = false
        });
      } else {
        // With a right control the row gets three cells, and the last one is empty and scales, so
        // it absorbs the spare width and keeps the stack and the right control at their natural
        // widths.
        tableRow = new TableRow(new TableCell(stackLayout, false) {
          ScaleWidth = false
        });
        tableRow.Cells.Add(new TableCell(rightControl, scaleWidth: false) {
          ScaleWidth = false
        });
        tableRow.Cells.Add(new TableCell {
          ScaleWidth = true
        });
      }

      return tableRow;
    }

    /// <summary>
    /// Puts the two labels in separate rows, one above the other, with 2-pixel spacing and word
    /// wrapping on both.
    /// </summary>
    internal TableLayout CreateTableLayout(
      Label leftLabel, Label ritghtLabel, int widthOnLeftLabel = -1
    ) {
      leftLabel.Wrap = WrapMode.Word;
      ritghtLabel.Wrap = WrapMode.Word;

      var tableLayout = new TableLayout();
      tableLayout.Padding = new Padding(0, 0);
      tableLayout.Spacing = new Size(2, 2);
      tableLayout.BackgroundColor = Colors.Transparent;
      tableLayout.Rows.Add(new TableRow(
        (TableCell)leftLabel
      ));
      tableLayout.Rows.Add(new TableRow(
        (TableCell)ritghtLabel
      ));
      // The width applies to the whole table, not just the left label, and the default of -1
      // leaves Eto's automatic sizing in place.
      tableLayout.Width = widthOnLeftLabel;

      return tableLayout;
    }
  }
}
