/*
 * The user's settings: the configured session mode, the interview language and the two editable
 * hotkeys with their style. They are kept as JSON in the user's application data folder; the
 * Gemini API key is held only for the session and never written to the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;

namespace WinFormsApp1;

public enum AppMode { CodingExam, TechnicalInterview, FreeJudge0Tier }

public enum HotkeyStyle { Classic, Stealth }

public class HotkeySetting
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public bool Ctrl { get; set; }
    public bool Alt { get; set; }
    public bool Shift { get; set; }
    public Keys Key { get; set; }
}

/// <summary>The controls of one hotkey row on the settings panel.</summary>
public class HotkeySettingControls
{
    public CheckBox ChkCtrl { get; set; } = null!;
    public CheckBox ChkAlt { get; set; } = null!;
    public CheckBox ChkShift { get; set; } = null!;
    public Label KeyDisplayLabel { get; set; } = null!;
}

public class AppSettings
{
    public static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WinFormsApp1", "settings.json");

    [JsonIgnore]
    public string ApiKey { get; set; } = Form1.ApiKeyPlaceholder;
    public string TechnicalInterview_Language { get; set; } = "python";
    public AppMode AppMode { get; set; } = AppMode.FreeJudge0Tier;
    public HotkeyStyle HotkeyStyle { get; set; } = HotkeyStyle.Classic;
    public HotkeySetting CaptureHotkey { get; set; } = DefaultHotkeys(HotkeyStyle.Classic)[0];
    public HotkeySetting ToggleHotkey { get; set; } = DefaultHotkeys(HotkeyStyle.Classic)[1];

    [JsonIgnore]
    public IEnumerable<HotkeySetting> AllEditableHotkeys => new[] { CaptureHotkey, ToggleHotkey };

    /// <summary>Ctrl+Shift+S and Ctrl+Shift+H in the classic style, Ctrl+Shift+/ and Ctrl+Shift+\ in the stealth one.</summary>
    public static HotkeySetting[] DefaultHotkeys(HotkeyStyle style) => new[]
    {
        new HotkeySetting { Id = "capture", Name = "Capture Screen & Solve", Ctrl = true, Shift = true, Key = style == HotkeyStyle.Classic ? Keys.S : Keys.OemQuestion },
        new HotkeySetting { Id = "toggle", Name = "Show / Hide Window", Ctrl = true, Shift = true, Key = style == HotkeyStyle.Classic ? Keys.H : Keys.OemPipe },
    };

    /// <summary>The saved settings, or the defaults when the file is missing or unreadable.</summary>
    public static AppSettings Load()
    {
        try
        {
            return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(FilePath)) ?? new AppSettings();
        }
        catch (Exception)
        {
            return new AppSettings();
        }
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
    }
}
