/*
 * Gives the app one shared dark palette and font set, plus helpers that apply them to buttons and
 * input fields. The colours and fonts are static readonly fields created once, so every form uses
 * the same Font instances. The button helpers overwrite a button's flat appearance in place.
 * CreateStyledInput moves the given control into a new bordered panel and hooks events that
 * recolour that panel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WinFormsApp1;

public static class UITheme
{
    public static readonly Color FormBackground = Color.FromArgb(28, 28, 32);
    public static readonly Color PanelBackground = Color.FromArgb(37, 37, 41);
    public static readonly Color ControlBackground = Color.FromArgb(45, 45, 48);
    public static readonly Color TextColor = Color.FromArgb(240, 240, 240);
    public static readonly Color MutedTextColor = Color.FromArgb(160, 160, 160);
    public static readonly Color AccentColor = Color.FromArgb(0, 122, 204);
    public static readonly Color AccentColorHover = Color.FromArgb(20, 142, 224);
    public static readonly Color BorderColor = Color.FromArgb(60, 60, 63);
    /// <summary>
    /// Static initializers run in textual order, so this alias and InfoColor must stay below
    /// AccentColor; placed above it they would read an empty Color.
    /// </summary>
    public static readonly Color BorderColor_Focused = AccentColor;
    public static readonly Color SuccessColor = Color.FromArgb(40, 167, 69);
    public static readonly Color WarningColor = Color.FromArgb(255, 193, 7);
    public static readonly Color ErrorColor = Color.FromArgb(220, 53, 69);
    public static readonly Color InfoColor = AccentColor;

    // --- Typography ---
    public static readonly Font RegularFont = new("Segoe UI", 10F);
    public static readonly Font SemiboldFont = new("Segoe UI Semibold", 10F);
    public static readonly Font BoldFont = new("Segoe UI", 10F, FontStyle.Bold);
    public static readonly Font TitleFont = new("Segoe UI", 18F, FontStyle.Bold);
    public static readonly Font SubtitleFont = new("Segoe UI Semibold", 12F);
    public static readonly Font CodeFont = new("Cascadia Mono", 9.5F);
    public static readonly Font SmallFont = new("Segoe UI", 9F);
    public static void StylePrimaryButton(Button btn)
    {
        btn.FlatStyle = FlatStyle.Flat;
        btn.FlatAppearance.BorderSize = 0;
        btn.BackColor = AccentColor;
        btn.ForeColor = Color.White;
        btn.Font = SemiboldFont;
        btn.Cursor = Cursors.Default;

        // Hover & Press states
        btn.FlatAppearance.MouseOverBackColor = AccentColorHover;
        // Pressing shows the base accent, darker than the hover shade, so a click visibly dims the
        // button.
        btn.FlatAppearance.MouseDownBackColor = AccentColor;
    }

    public static void StyleSecondaryButton(Button btn)
    {
        btn.FlatStyle = FlatStyle.Flat;
        btn.BackColor = ControlBackground;
        btn.ForeColor = TextColor;
        btn.Font = RegularFont;
        btn.Cursor = Cursors.Default;

        // A one-pixel BorderColor outline sets secondary buttons apart from the borderless primary
        // ones.
        btn.FlatAppearance.BorderSize = 1;
        btn.FlatAppearance.BorderColor = BorderColor;
        btn.FlatAppearance.MouseOverBackColor = PanelBackground;
        btn.FlatAppearance.MouseDownBackColor = ControlBackground;
    }

    /// <summary>
    /// Wraps a control inside a stylized panel that mimics card input design.
    /// </summary>
    public static Panel CreateStyledInput(Control inputControl, int width = 250, int height = 30)
    {
        inputControl.BackColor = ControlBackground;
        inputControl.ForeColor = TextColor;
        inputControl.Font = RegularFont;
        // The wrapper now supplies the outer spacing, so the inner control gets no margin of its
        // own.
        inputControl.Margin = new Padding(0);

        // Clean inner standard borders
        if (inputControl is TextBoxBase tb)
        {
            tb.BorderStyle = BorderStyle.None;
        }

        // The panel's own BackColor shows only through its 1-pixel padding, and that ring is the
        // border: a 250x30 wrapper leaves 248x28 for the docked control.
        var wrapper = new Panel
        {
            BackColor = BorderColor,
            Padding = new Padding(1),
            Size = new Size(width, height),
            Margin = new Padding(0, 0, 0, 12)
        };

        inputControl.Dock = DockStyle.Fill;
        wrapper.Controls.Add(inputControl);

        inputControl.GotFocus += (s, e) => wrapper.BackColor = BorderColor_Focused;
        inputControl.LostFocus += (s, e) => wrapper.BackColor = BorderColor;
        // Hover colours apply only while unfocused, so hovering or leaving a focused field keeps
        // the accent border.
        inputControl.MouseEnter += (s, e) => { if (!inputControl.Focused) wrapper.BackColor = AccentColorHover; };
        inputControl.MouseLeave += (s, e) => { if (!inputControl.Focused) wrapper.BackColor = BorderColor; };

        // The control is now a child of this panel, so callers add the panel, not the control, to
        // their layout.
        return wrapper;
    }
}
