/*
 * The main form's set-up and the screens the other two parts do not build: it holds the fields of
 * every panel's controls, builds the login, mode-selection and no-usages panels, joins every
 * panel's buttons, and shows one full-size panel at a time through ShowPanel. It also holds the
 * session state that login fills, the registration and settings handlers, and the Gemini call
 * that ParsePdfAsync makes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WinFormsApp1
{
    public partial class Form1 : Form
    {
        internal const string ApiKeyPlaceholder = "YOUR_GEMINI_API_KEY_HERE";
        private const string SUPABASE_ANON_KEY = "YOUR_SUPABASE_ANON_KEY";
        private static readonly string MANAGE_SESSION_URL = Environment.GetEnvironmentVariable("MANAGE_SESSION_URL") ?? "https://your-project.supabase.co/functions/v1/manage-session";
        private static readonly string GeminiApiBaseUrl = Environment.GetEnvironmentVariable("GEMINI_API_BASE_URL") ?? "https://generativelanguage.googleapis.com";
        private static readonly JsonSerializerOptions GeminiJsonOptions = new() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull };

        internal HttpClient client = new HttpClient();
        internal AppSettings _appSettings;
        private readonly AppMode _initialConfiguredMode;
        internal AppMode _currentAppMode;
        internal System.Windows.Forms.Timer? freeTierUsageTimer;
        internal string? currentUserSessionId;
        private string? _tempSessionDecryptedPersistentApiKey;
        private int _remainingUsages;
        private bool _noUsagesBackToLogin;
        private Label? _keyDisplayAwaitingKey;
        internal readonly Dictionary<string, HotkeySettingControls> _hotkeyControls = new();

        // Login
        internal Panel panelLogin = null!;
        internal TextBox txtUsername = null!;
        internal TextBox txtPassword = null!;
        internal Button btnLogin = null!;
        internal Button btnGoToRegister = null!;
        internal LinkLabel llblTerms = null!;

        // Registration
        internal Panel panelRegister = null!;
        internal Label lblRegisterTitle = null!;
        internal TextBox txtRegisterUsername = null!;
        internal TextBox txtRegisterPassword = null!;
        internal TextBox txtRegisterConfirmPassword = null!;
        internal TextBox txtRegisterApiKey = null!;
        internal TextBox txtRegisterEmail = null!;
        internal TextBox txtRegisterOtp = null!;
        internal Label lblRegUser = null!;
        internal Label lblRegPass = null!;
        internal Label lblRegConfirmPass = null!;
        internal Label lblRegApiKey = null!;
        internal LinkLabel llblGetApiKey = null!;
        internal FlowLayoutPanel apiKeyHeaderPanel = null!;
        internal Label lblRegMail = null!;
        internal Label lblRegisterOtp = null!;
        internal Button btnRegistrationNext = null!;
        internal Button btnSendOtp = null!;
        internal Button btnRegister = null!;
        internal Button btnBackToLoginFromRegister = null!;
        internal Label lblRegisterStatus = null!;

        // Terms
        internal Panel panelTermsAndConditions = null!;
        internal RichTextBox rtbTerms = null!;
        internal Button btnBackToLoginFromTerms = null!;

        // Settings
        internal Panel panelSettings = null!;
        internal RadioButton rbModeCodingExam = null!;
        internal RadioButton rbModeTechnicalInterview = null!;
        internal RadioButton rbClassicStyle = null!;
        internal RadioButton rbStealthStyle = null!;
        internal FlowLayoutPanel flowSettingsHotkeys = null!;
        internal Button btnSaveSettings = null!;
        internal Button btnCancelSettings = null!;
        internal Button btnRestoreDefaults = null!;

        // Mode selection
        internal Panel panelModeSelection = null!;
        internal Label lblCurrentMode = null!;
        internal Label lblUsage = null!;
        internal ComboBox cmbProgrammingLanguage = null!;
        internal Button btnExtractPdf = null!;
        internal Button btnOpenSettings = null!;
        internal TextBox txtPdfText = null!;
        internal Label lblStatus = null!;

        // No usages
        internal Panel panelNoUsages = null!;
        internal Label lblNoUsagesMessage = null!;
        internal Button btnNoUsagesBack = null!;

        public Form1()
        {
            Text = "AI Assistant";
            ClientSize = new Size(900, 700);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = UITheme.FormBackground;
            // The form sees key presses first, so a hotkey row can take the next key pressed.
            KeyPreview = true;

            _appSettings = AppSettings.Load();
            _initialConfiguredMode = _appSettings.AppMode;
            _currentAppMode = _initialConfiguredMode;

            InitializeLoginPanelControls();
            InitializeRegistrationPanelControls();
            InitializeTermsPanelControls();
            InitializeSettingsPanelControls();
            InitializeModeSelectionPanelControls();
            InitializeNoUsagesPanelControls();

            btnLogin.Click += btnLogin_Click;
            btnGoToRegister.Click += (s, e) => ShowPanel(panelRegister);
            llblTerms.LinkClicked += (s, e) => ShowPanel(panelTermsAndConditions);
            btnBackToLoginFromTerms.Click += (s, e) => ShowPanel(panelLogin);
            btnBackToLoginFromRegister.Click += (s, e) => ShowPanel(panelLogin);
            btnRegistrationNext.Click += btnRegistrationNext_Click;
            btnSendOtp.Click += btnSendOtp_Click;
            btnRegister.Click += btnRegister_Click;
            btnOpenSettings.Click += btnOpenSettings_Click;
            btnSaveSettings.Click += btnSaveSettings_Click;
            btnCancelSettings.Click += (s, e) => { _keyDisplayAwaitingKey = null; ShowPanel(panelModeSelection); };
            btnRestoreDefaults.Click += btnRestoreDefaults_Click;
            btnExtractPdf.Click += btnExtractPdf_Click;
            btnNoUsagesBack.Click += (s, e) => ShowPanel(_noUsagesBackToLogin ? panelLogin : panelModeSelection);
            cmbProgrammingLanguage.SelectedIndexChanged += (s, e) => { if (cmbProgrammingLanguage.SelectedItem is string language) _appSettings.TechnicalInterview_Language = language; };
            KeyDown += Form1_KeyDown;

            ShowPanel(panelLogin);
        }

        /// <summary>Shows the given full-size panel and hides the others.</summary>
        private void ShowPanel(Panel panel)
        {
            foreach (var p in new[] { panelLogin, panelRegister, panelTermsAndConditions, panelSettings, panelModeSelection, panelNoUsages })
                p.Visible = p == panel;
        }

        #region Panels built here
        private static Label CreateFieldLabel(string text) =>
            new Label { Text = text, ForeColor = UITheme.MutedTextColor, Font = UITheme.SmallFont, AutoSize = true, Margin = new Padding(0, 10, 0, 5) };

        /// <summary>Wraps the content in a hidden, form-filling panel that centres it, and adds it to the form.</summary>
        private Panel CreateCenteredPanel(string name, Control content)
        {
            var panel = new Panel { Name = name, BackColor = UITheme.FormBackground, Padding = new Padding(30), Visible = false, Dock = DockStyle.Fill };
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 1 };
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            content.Anchor = AnchorStyles.None;
            layout.Controls.Add(content, 0, 0);
            panel.Controls.Add(layout);
            Controls.Add(panel);
            return panel;
        }

        private void InitializeLoginPanelControls()
        {
            txtUsername = new TextBox { TabIndex = 0 };
            txtPassword = new TextBox { PasswordChar = '●', TabIndex = 1 };
            btnLogin = new Button { Text = "Log In", Size = new Size(280, 40), TabIndex = 2, Margin = new Padding(0, 10, 0, 0) };
            UITheme.StylePrimaryButton(btnLogin);
            btnGoToRegister = new Button { Text = "Create an account", FlatStyle = FlatStyle.Flat, ForeColor = UITheme.AccentColor, AutoSize = true, Font = UITheme.SmallFont, Margin = new Padding(0, 14, 0, 0), TabIndex = 3 };
            btnGoToRegister.FlatAppearance.BorderSize = 0;
            llblTerms = new LinkLabel { Text = "Terms and Conditions", Font = UITheme.SmallFont, AutoSize = true, LinkColor = UITheme.AccentColor, ActiveLinkColor = UITheme.AccentColorHover, VisitedLinkColor = UITheme.AccentColor, Margin = new Padding(3, 10, 0, 0), TabIndex = 4 };

            var flow = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false };
            flow.Controls.AddRange(new Control[] {
                new Label { Text = "Sign In", Font = UITheme.TitleFont, ForeColor = UITheme.TextColor, AutoSize = true, Margin = new Padding(0, 0, 0, 30) },
                CreateFieldLabel("Username"), UITheme.CreateStyledInput(txtUsername, 280, 38),
                CreateFieldLabel("Password"), UITheme.CreateStyledInput(txtPassword, 280, 38),
                btnLogin, btnGoToRegister, llblTerms
            });
            panelLogin = CreateCenteredPanel("panelLogin", flow);
        }

        /// <summary>
        /// The screen after login: the session's mode and usages, the interview language, PDF text
        /// extraction with its result, the way to Settings, and the status line.
        /// </summary>
        private void InitializeModeSelectionPanelControls()
        {
            panelModeSelection = new Panel { Name = "panelModeSelection", BackColor = UITheme.FormBackground, Padding = new Padding(30), Visible = false, Dock = DockStyle.Fill };
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 6 };
            for (int row = 0; row < layout.RowCount; row++)
                layout.RowStyles.Add(row == 4 ? new RowStyle(SizeType.Percent, 100f) : new RowStyle(SizeType.AutoSize));

            lblCurrentMode = new Label { Font = UITheme.TitleFont, ForeColor = UITheme.TextColor, AutoSize = true, Margin = new Padding(0, 0, 0, 10) };
            lblUsage = new Label { Font = UITheme.RegularFont, ForeColor = UITheme.MutedTextColor, AutoSize = true, Margin = new Padding(0, 0, 0, 20) };

            cmbProgrammingLanguage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180, BackColor = UITheme.ControlBackground, ForeColor = UITheme.TextColor, Font = UITheme.RegularFont, FlatStyle = FlatStyle.Flat };
            var languageRow = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0, 0, 0, 20) };
            languageRow.Controls.AddRange(new Control[] { new Label { Text = "Programming Language", ForeColor = UITheme.TextColor, Font = UITheme.RegularFont, AutoSize = true, Margin = new Padding(0, 6, 10, 0) }, cmbProgrammingLanguage });

            btnExtractPdf = new Button { Text = "Extract Text from PDF", Size = new Size(200, 40), Margin = new Padding(0, 0, 10, 10) };
            UITheme.StylePrimaryButton(btnExtractPdf);
            btnOpenSettings = new Button { Text = "Settings", Size = new Size(120, 40), Margin = new Padding(0, 0, 0, 10) };
            UITheme.StyleSecondaryButton(btnOpenSettings);
            var buttonRow = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            buttonRow.Controls.AddRange(new Control[] { btnExtractPdf, btnOpenSettings });

            txtPdfText = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, BackColor = UITheme.ControlBackground, ForeColor = UITheme.TextColor, Font = UITheme.RegularFont, BorderStyle = BorderStyle.None };
            lblStatus = new Label { ForeColor = UITheme.MutedTextColor, Font = UITheme.SmallFont, AutoSize = true, Margin = new Padding(0, 10, 0, 0) };

            layout.Controls.Add(lblCurrentMode, 0, 0);
            layout.Controls.Add(lblUsage, 0, 1);
            layout.Controls.Add(languageRow, 0, 2);
            layout.Controls.Add(buttonRow, 0, 3);
            layout.Controls.Add(txtPdfText, 0, 4);
            layout.Controls.Add(lblStatus, 0, 5);
            panelModeSelection.Controls.Add(layout);
            Controls.Add(panelModeSelection);
        }

        private void InitializeNoUsagesPanelControls()
        {
            lblNoUsagesMessage = new Label { Font = UITheme.SubtitleFont, ForeColor = UITheme.WarningColor, AutoSize = true, Margin = new Padding(0, 0, 0, 30) };
            btnNoUsagesBack = new Button { Size = new Size(220, 40) };
            UITheme.StylePrimaryButton(btnNoUsagesBack);
            var flow = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false };
            flow.Controls.AddRange(new Control[] { lblNoUsagesMessage, btnNoUsagesBack });
            panelNoUsages = CreateCenteredPanel("panelNoUsages", flow);
        }
        #endregion

        #region Session state after login
        private string ModeDisplayName(AppMode mode) => mode switch
        {
            AppMode.CodingExam => rbModeCodingExam.Text,
            AppMode.TechnicalInterview => rbModeTechnicalInterview.Text,
            _ => "Free Tier",
        };

        private void ResetSessionDependentState(bool resetMode)
        {
            _appSettings.ApiKey = _tempSessionDecryptedPersistentApiKey!;
            txtPdfText.Clear();
            lblUsage.Text = "";
            UpdateStatus("", false);
            if (resetMode)
                _currentAppMode = _initialConfiguredMode;
            lblCurrentMode.Text = "Mode: " + ModeDisplayName(_currentAppMode);
            ShowPanel(panelModeSelection);
        }

        private void SetAvailableProgrammingLanguages()
        {
            cmbProgrammingLanguage.Items.Clear();
            cmbProgrammingLanguage.Items.AddRange(new object[] { "python", "java", "cpp", "javascript", "csharp" });
            cmbProgrammingLanguage.SelectedItem = _appSettings.TechnicalInterview_Language;
        }

        /// <summary>
        /// The usages left from the login reply, less one when subtractAttempt, written as "N
        /// usages left" to display, or to the panel's usage line when display is null.
        /// </summary>
        private int UpdateModeButtonUsageDisplayAndGetRemaining(Control? display, bool subtractAttempt)
        {
            if (subtractAttempt)
                _remainingUsages--;
            (display ?? lblUsage).Text = $"{_remainingUsages} usages left";
            return _remainingUsages;
        }

        private void ShowNoUsagesPanel(AppMode mode, bool isInitialCheck)
        {
            _noUsagesBackToLogin = isInitialCheck;
            lblNoUsagesMessage.Text = $"Your account has no usages left for {ModeDisplayName(mode)}.";
            btnNoUsagesBack.Text = isInitialCheck ? "Back to Login" : "Back to Mode Selection";
            ShowPanel(panelNoUsages);
            Show();
        }

        private void UpdateStatus(string message, bool isError)
        {
            lblStatus.Text = message;
            lblStatus.ForeColor = isError ? UITheme.ErrorColor : UITheme.MutedTextColor;
        }
        #endregion

        #region Registration
        /// <summary>What is wrong with the first four registration fields, or null.</summary>
        private string? ValidateRegistrationAccountFields()
        {
            if (string.IsNullOrWhiteSpace(txtRegisterUsername.Text)) return "Please enter a username.";
            if (txtRegisterPassword.Text.Length < 8) return "The password must be at least 8 characters.";
            if (txtRegisterConfirmPassword.Text != txtRegisterPassword.Text) return "The passwords do not match.";
            if (string.IsNullOrWhiteSpace(txtRegisterApiKey.Text)) return "Please enter your Gemini API key.";
            return null;
        }

        private string? ValidateRegistrationEmail() =>
            ValidateRegistrationAccountFields() ?? (string.IsNullOrWhiteSpace(txtRegisterEmail.Text) ? "Please enter your email." : null);

        private void SetRegisterStatus(string message, bool isError)
        {
            lblRegisterStatus.Text = message;
            lblRegisterStatus.ForeColor = isError ? UITheme.ErrorColor : UITheme.SuccessColor;
        }

        private void btnRegistrationNext_Click(object? sender, EventArgs e)
        {
            string? error = ValidateRegistrationAccountFields();
            SetRegisterStatus(error ?? "Now enter your email and press Send OTP.", error != null);
        }

        private async void btnSendOtp_Click(object? sender, EventArgs e)
        {
            string? error = ValidateRegistrationEmail();
            if (error == null)
                error = await PostRegistrationStepAsync(new ManageSessionRequest { action = "send_otp", username = txtRegisterUsername.Text, email = txtRegisterEmail.Text });
            SetRegisterStatus(error ?? $"A verification code was sent to {txtRegisterEmail.Text}. Enter it below to finish registering.", error != null);
        }

        private async void btnRegister_Click(object? sender, EventArgs e)
        {
            string? error = ValidateRegistrationEmail() ?? (string.IsNullOrWhiteSpace(txtRegisterOtp.Text) ? "Please enter the verification code." : null);
            if (error == null)
                error = await PostRegistrationStepAsync(new ManageSessionRequest
                {
                    action = "register", username = txtRegisterUsername.Text, password = txtRegisterPassword.Text,
                    email = txtRegisterEmail.Text, otp = txtRegisterOtp.Text, api_key = txtRegisterApiKey.Text
                });
            if (error != null) { SetRegisterStatus(error, true); return; }
            SetRegisterStatus("", false);
            txtUsername.Text = txtRegisterUsername.Text;
            ShowPanel(panelLogin);
        }

        /// <summary>
        /// Posts one registration step with the action buttons disabled. Null on success, else the
        /// backend's detail, its raw reply, or the error.
        /// </summary>
        private async Task<string?> PostRegistrationStepAsync(ManageSessionRequest payload)
        {
            SetRegistrationActionButtonsEnabled(false);
            try
            {
                var response = await CallManageSession(payload, CancellationToken.None);
                if (response.IsSuccessStatusCode) return null;
                var responseBody = await response.Content.ReadAsStringAsync();
                try { return JsonSerializer.Deserialize<Dictionary<string, string>>(responseBody)?["detail"] ?? responseBody; } catch { return responseBody; }
            }
            catch (Exception ex) { return $"An error occurred: {ex.Message}"; }
            finally { SetRegistrationActionButtonsEnabled(true); }
        }

        private void llblGetApiKey_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
        {
            const string apiKeyPage = "https://aistudio.google.com/app/apikey";
            try { Process.Start(new ProcessStartInfo(apiKeyPage) { UseShellExecute = true }); }
            catch (Exception) { SetRegisterStatus($"Could not open a browser. Open {apiKeyPage} to get a key.", true); }
        }
        #endregion

        #region Settings
        private void LoadHotkeyRows(IEnumerable<HotkeySetting> hotkeys)
        {
            foreach (var hs in hotkeys)
            {
                var row = _hotkeyControls[hs.Id];
                row.ChkCtrl.Checked = hs.Ctrl;
                row.ChkAlt.Checked = hs.Alt;
                row.ChkShift.Checked = hs.Shift;
                row.KeyDisplayLabel.Text = hs.Key.ToString();
            }
        }

        private void btnOpenSettings_Click(object? sender, EventArgs e)
        {
            rbModeCodingExam.Checked = _currentAppMode == AppMode.CodingExam;
            rbModeTechnicalInterview.Checked = _currentAppMode == AppMode.TechnicalInterview;
            // Checking a style radio loads that style's defaults, so the saved keys are loaded after it.
            rbClassicStyle.Checked = _appSettings.HotkeyStyle == HotkeyStyle.Classic;
            rbStealthStyle.Checked = _appSettings.HotkeyStyle == HotkeyStyle.Stealth;
            LoadHotkeyRows(_appSettings.AllEditableHotkeys);
            _keyDisplayAwaitingKey = null;
            ShowPanel(panelSettings);
        }

        private void HotkeyStyle_CheckedChanged(object? sender, EventArgs e)
        {
            if (sender is RadioButton { Checked: true } radio)
                LoadHotkeyRows(AppSettings.DefaultHotkeys(radio == rbStealthStyle ? HotkeyStyle.Stealth : HotkeyStyle.Classic));
        }

        private void LblKeyDisplay_Click(object? sender, EventArgs e)
        {
            _keyDisplayAwaitingKey = (Label)sender!;
            _keyDisplayAwaitingKey.Text = "Press a key...";
        }

        private void Form1_KeyDown(object? sender, KeyEventArgs e)
        {
            // The modifiers are ticked in the row's boxes, so a lone Ctrl, Shift or Alt is not taken.
            if (_keyDisplayAwaitingKey == null || e.KeyCode is Keys.ControlKey or Keys.ShiftKey or Keys.Menu)
                return;
            _keyDisplayAwaitingKey.Text = e.KeyCode.ToString();
            _keyDisplayAwaitingKey = null;
            e.Handled = e.SuppressKeyPress = true;
        }

        private void btnRestoreDefaults_Click(object? sender, EventArgs e)
        {
            rbClassicStyle.Checked = true;
            LoadHotkeyRows(AppSettings.DefaultHotkeys(HotkeyStyle.Classic));
        }

        private void btnSaveSettings_Click(object? sender, EventArgs e)
        {
            foreach (var hs in _appSettings.AllEditableHotkeys)
            {
                var row = _hotkeyControls[hs.Id];
                hs.Ctrl = row.ChkCtrl.Checked;
                hs.Alt = row.ChkAlt.Checked;
                hs.Shift = row.ChkShift.Checked;
                // A row still waiting for its key keeps the key it had.
                if (Enum.TryParse(row.KeyDisplayLabel.Text, out Keys key))
                    hs.Key = key;
            }
            _appSettings.HotkeyStyle = rbStealthStyle.Checked ? HotkeyStyle.Stealth : HotkeyStyle.Classic;
            _appSettings.Save();
            if (rbModeCodingExam.Checked) _currentAppMode = AppMode.CodingExam;
            if (rbModeTechnicalInterview.Checked) _currentAppMode = AppMode.TechnicalInterview;
            lblCurrentMode.Text = "Mode: " + ModeDisplayName(_currentAppMode);
            _keyDisplayAwaitingKey = null;
            ShowPanel(panelModeSelection);
        }
        #endregion

        #region Gemini
        /// <summary>
        /// Posts the contents to the model's generateContent and returns the text of the first
        /// candidate's parts, or a message starting "API Error", "Network Error" or "API call timed out".
        /// </summary>
        private async Task<string> CallGeminiApiAsync(string apiKey, List<RequestContent> contents, string model)
        {
            try
            {
                var content = new StringContent(JsonSerializer.Serialize(new { contents }, GeminiJsonOptions), Encoding.UTF8, "application/json");
                var response = await client.PostAsync($"{GeminiApiBaseUrl}/v1beta/models/{model}:generateContent?key={Uri.EscapeDataString(apiKey)}", content);
                var responseBody = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    return $"API Error: {(int)response.StatusCode} {responseBody}";
                var parts = JsonNode.Parse(responseBody)?["candidates"]?[0]?["content"]?["parts"]?.AsArray();
                return parts == null ? "" : string.Concat(parts.Select(part => (string?)part?["text"]));
            }
            catch (TaskCanceledException) { return "API call timed out"; }
            catch (HttpRequestException ex) { return $"Network Error: {ex.Message}"; }
        }

        private async void btnExtractPdf_Click(object? sender, EventArgs e)
        {
            using var dialog = new OpenFileDialog { Filter = "PDF files (*.pdf)|*.pdf", Title = "Choose a PDF" };
            if (dialog.ShowDialog(this) == DialogResult.OK)
                await ExtractPdfTextAsync(dialog.FileName);
        }

        /// <summary>Shows the text that ParsePdfAsync returns for the file; it reports its own failures in the status line.</summary>
        internal async Task ExtractPdfTextAsync(string filePath)
        {
            btnExtractPdf.Enabled = false;
            UpdateStatus("Extracting text from PDF...", false);
            txtPdfText.Text = await ParsePdfAsync(filePath);
            UpdateStatus("PDF extraction finished.", false);
            btnExtractPdf.Enabled = true;
        }
        #endregion
    }
}
