/*
 * Tests the settings panel after a login: the classic and stealth hotkey styles, key capture with
 * modifier checkboxes, restore defaults, save and cancel, and the app mode, which lasts only for
 * the session. LogInAndOpenSettings is the shared entry point, and KeysShown reads the displayed
 * keys of the "capture" and "toggle" controls. Results are checked on the form and in what
 * AppSettings.Load reads back. Classic shows S and H, and stealth shows OemQuestion and OemPipe. A
 * malformed settings file must yield the defaults.
 */
using System.IO;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace WinFormsApp1.Tests;

public class SettingsTests : FormTestBase
{
    private TestForm LogInAndOpenSettings()
    {
        // Every request gets the same OK login reply built by LoginReply.
        var form = StartForm(new FakeServer((url, body) => (HttpStatusCode.OK, LoginReply("gemini-key", 0))));
        LogIn(form);
        PumpUntil(() => form.panelModeSelection.Visible);
        form.ClickOn(form.btnOpenSettings);
        Assert.True(form.panelSettings.Visible);
        return form;
    }

    private static (string, string) KeysShown(TestForm form) =>
        (form._hotkeyControls["capture"].KeyDisplayLabel.Text, form._hotkeyControls["toggle"].KeyDisplayLabel.Text);

    [Fact]
    public void SwitchingStyleLoadsItsKeysAndRestoreDefaultsBringsBackClassic()
    {
        var form = LogInAndOpenSettings();
        Assert.Equal(("S", "H"), KeysShown(form));

        form.ClickOn(form.rbStealthStyle);
        Assert.Equal(("OemQuestion", "OemPipe"), KeysShown(form));

        form.ClickOn(form.btnRestoreDefaults);
        Assert.True(form.rbClassicStyle.Checked);
        Assert.Equal(("S", "H"), KeysShown(form));
    }

    [Fact]
    public void CapturedKeyAndModifiersSurviveSaveIntoTheSettingsFile()
    {
        var form = LogInAndOpenSettings();
        var capture = form._hotkeyControls["capture"];
        form.ClickOn(form.rbStealthStyle);
        // Clicking the label starts capture. A lone Shift press is kept as a modifier, not the
        // key, and F8 becomes the key.
        form.ClickOn(capture.KeyDisplayLabel);
        form.Press(Keys.ShiftKey);
        form.Press(Keys.F8);
        form.ClickOn(capture.ChkAlt);
        form.ClickOn(form.btnSaveSettings);
        Assert.True(form.panelModeSelection.Visible);

        var saved = AppSettings.Load();
        Assert.Equal(HotkeyStyle.Stealth, saved.HotkeyStyle);
        // Ctrl is never touched here, so its true value comes from the stealth style chosen
        // earlier. Shift comes from the key press and Alt from the checkbox.
        Assert.Equal((true, true, true, Keys.F8), (saved.CaptureHotkey.Ctrl, saved.CaptureHotkey.Alt, saved.CaptureHotkey.Shift, saved.CaptureHotkey.Key));
        Assert.Equal(Keys.OemPipe, saved.ToggleHotkey.Key);
        // Reopening shows the saved F8, so the panel reloads from the saved settings.
        form.ClickOn(form.btnOpenSettings);
        Assert.Equal(("F8", "OemPipe"), KeysShown(form));
    }

    [Fact]
    public void CancelLeavesTheSettingsAsTheyWere()
    {
        var form = LogInAndOpenSettings();
        form.ClickOn(form.rbStealthStyle);
        form.ClickOn(form.rbModeTechnicalInterview);
        form.ClickOn(form.btnCancelSettings);

        Assert.True(form.panelModeSelection.Visible);
        // Cancel writes no file and keeps the session mode.
        Assert.False(File.Exists(AppSettings.FilePath));
        Assert.Equal(AppMode.FreeJudge0Tier, form._currentAppMode);
        form.ClickOn(form.btnOpenSettings);
        Assert.True(form.rbClassicStyle.Checked);
        Assert.Equal(("S", "H"), KeysShown(form));
    }

    [Fact]
    public void ModeRadioSetsTheSessionModeWithoutSavingIt()
    {
        var form = LogInAndOpenSettings();
        form.ClickOn(form.rbModeTechnicalInterview);
        form.ClickOn(form.btnSaveSettings);

        Assert.Equal(AppMode.TechnicalInterview, form._currentAppMode);
        Assert.Contains("Mock Interview", form.lblCurrentMode.Text);
        // The saved mode stays FreeJudge0Tier although the session switched to TechnicalInterview.
        Assert.Equal(AppMode.FreeJudge0Tier, AppSettings.Load().AppMode);
    }

    [Fact]
    public void UnreadableSettingsFileGivesTheDefaults()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(AppSettings.FilePath)!);
        // Invalid JSON must not stop startup: the mode, language and capture key all fall back to
        // their defaults.
        File.WriteAllText(AppSettings.FilePath, "{ not json");
        var form = StartForm();
        Assert.Equal((AppMode.FreeJudge0Tier, "python", Keys.S), (form._currentAppMode, form._appSettings.TechnicalInterview_Language, form._appSettings.CaptureHotkey.Key));
    }
}
