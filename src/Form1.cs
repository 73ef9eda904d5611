/*
 * Builds the registration, terms and settings screens of the main form in code, and handles login
 * against the session backend. Each Initialize method creates a hidden panel that fills the form,
 * wires its controls and adds it to the form's Controls, so a screen appears by making its panel
 * visible. Login posts a ManageSessionRequest through CallManageSession, decrypts the returned key
 * using the session id, stores both in form fields, and then routes to mode selection with an exit
 * timer or to a usage check. The settings builder also fills _hotkeyControls, which maps each
 * editable hotkey id to the controls that edit it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Text.Json;
using System.Drawing;
using NAudio.CoreAudioApi;
using System.Threading;
using System.Linq;
using System.Text;
using System.Drawing.Drawing2D;

namespace WinFormsApp1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Builds the registration screen as a four-row table: title, a scrollable column of
        /// fields, a stacked column of buttons, and a status line. The three step buttons are all
        /// created and added at once, each visible by default. TabIndex runs from 0 to 9 in
        /// field-then-button order, so the Tab key follows the on-screen sequence.
        /// </summary>
        private void InitializeRegistrationPanelControls()
        {
            panelRegister = new Panel { Name = "panelRegister", BackColor = UITheme.FormBackground, Padding = new Padding(30), Visible = false, Dock = DockStyle.Fill };
            lblRegisterTitle = new Label { Text = "Create a New Account", Font = UITheme.TitleFont, ForeColor = UITheme.TextColor, AutoSize = true, Margin = new Padding(0, 0, 0, 30) };
            
            // One margin and one size are shared by every field label and input below, so changing
            // them restyles all six fields together.
            Padding fieldMargin = new Padding(0, 10, 0, 5);
            Size fieldSize = new Size(280, 38);

            txtRegisterUsername = new TextBox { TabIndex = 0 };
            // PasswordChar masks the typed characters in both password boxes.
            txtRegisterPassword = new TextBox { PasswordChar = '●', TabIndex = 1 };
            txtRegisterConfirmPassword = new TextBox { PasswordChar = '●', TabIndex = 2 };
            txtRegisterApiKey = new TextBox { TabIndex = 3 }; 
            txtRegisterEmail = new TextBox { TabIndex = 4 };
            txtRegisterOtp = new TextBox { TabIndex = 5 };

            lblRegUser = new Label { Text = "Username", ForeColor = UITheme.MutedTextColor, Font = UITheme.SmallFont, AutoSize = true, Margin = fieldMargin };
            lblRegPass = new Label { Text = "Password (min 8 characters)", ForeColor = UITheme.MutedTextColor, Font = UITheme.SmallFont, AutoSize = true, Margin = fieldMargin };
            lblRegConfirmPass = new Label { Text = "Confirm Password", ForeColor = UITheme.MutedTextColor, Font = UITheme.SmallFont, AutoSize = true, Margin = fieldMargin };
            
            lblRegApiKey = new Label { Text = "Your Gemini API Key", ForeColor = UITheme.MutedTextColor, Font = UITheme.SmallFont, AutoSize = true, Margin = fieldMargin };
            
            // Sits on the same line as the API key caption. Clicking it runs
            // llblGetApiKey_LinkClicked.
            llblGetApiKey = new LinkLabel 
            { 
                Text = "(Get API Key)", 
                Font = UITheme.SmallFont, 
                AutoSize = true, 
                LinkColor = UITheme.AccentColor,
                ActiveLinkColor = UITheme.AccentColorHover,
                VisitedLinkColor = UITheme.AccentColor,
                Margin = new Padding(5, 12, 0, 0),
                Cursor = Cursors.Default
            };
            llblGetApiKey.LinkClicked += llblGetApiKey_LinkClicked;

            // Puts the API key caption and its link on one left-to-right line, so the top-down
            // field flow treats the pair as a single item.
            apiKeyHeaderPanel = new FlowLayoutPanel 
            { 
                FlowDirection = FlowDirection.LeftToRight, 
                AutoSize = true,
                Margin = new Padding(0)
            };
            apiKeyHeaderPanel.Controls.Add(lblRegApiKey);
            apiKeyHeaderPanel.Controls.Add(llblGetApiKey);

            lblRegMail = new Label { Text = "Email", ForeColor = UITheme.MutedTextColor, Font = UITheme.SmallFont, AutoSize = true, Margin = fieldMargin };
            lblRegisterOtp = new Label { Text = "Verification Code", ForeColor = UITheme.MutedTextColor, Font = UITheme.SmallFont, AutoSize = true, Margin = fieldMargin };

            // CreateStyledInput returns a wrapper panel for each text box. The layouts below add
            // these wrappers, not the text boxes themselves.
            var stylePanelUser = UITheme.CreateStyledInput(txtRegisterUsername, fieldSize.Width, fieldSize.Height);
            var stylePanelPass = UITheme.CreateStyledInput(txtRegisterPassword, fieldSize.Width, fieldSize.Height);
            var stylePanelConfirmPass = UITheme.CreateStyledInput(txtRegisterConfirmPassword, fieldSize.Width, fieldSize.Height);
            var stylePanelApiKey = UITheme.CreateStyledInput(txtRegisterApiKey, fieldSize.Width, fieldSize.Height);
            var stylePanelEmail = UITheme.CreateStyledInput(txtRegisterEmail, fieldSize.Width, fieldSize.Height);
            var stylePanelOtp = UITheme.CreateStyledInput(txtRegisterOtp, fieldSize.Width, fieldSize.Height);

            // Step Buttons
            btnRegistrationNext = new Button { Text = "Next", Size = new Size(150, 40), TabIndex = 6 };
            UITheme.StylePrimaryButton(btnRegistrationNext);
            
            btnSendOtp = new Button { Text = "Send OTP", Size = new Size(150, 40), TabIndex = 7 };
            UITheme.StylePrimaryButton(btnSendOtp);
            
            btnRegister = new Button { Text = "Verify & Register", Size = new Size(180, 40), TabIndex = 8 };
            UITheme.StylePrimaryButton(btnRegister);

            // Back Button
            btnBackToLoginFromRegister = new Button { Text = "Back to Login", FlatStyle = FlatStyle.Flat, ForeColor = UITheme.AccentColor, AutoSize = true, Cursor = Cursors.Default, Margin = new Padding(0, 14, 0, 0), TabIndex = 9, Font = UITheme.SmallFont };
            btnBackToLoginFromRegister.FlatAppearance.BorderSize = 0;
            btnBackToLoginFromRegister.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnBackToLoginFromRegister.FlatAppearance.MouseOverBackColor = Color.Transparent;

            // Status Label
            lblRegisterStatus = new Label { Text = "", ForeColor = UITheme.MutedTextColor, Font = UITheme.SmallFont, AutoSize = false, TextAlign = ContentAlignment.MiddleCenter, Margin = new Padding(0, 14, 0, 0), Height = 40 };

            // A container for the controls, with its width set
            Panel registerControlsContainer = new Panel { MaximumSize = new Size(300, 0), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Anchor = AnchorStyles.Top };

            // A single FlowLayout to hold all controls in order
            FlowLayoutPanel flowRegisterControls = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Dock = DockStyle.Fill, WrapContents = false };
            // The order of this array is the top-to-bottom order of the fields on screen, each
            // caption directly above its input.
            flowRegisterControls.Controls.AddRange(new Control[] {
                lblRegUser, stylePanelUser, lblRegPass, stylePanelPass, 
                lblRegConfirmPass, stylePanelConfirmPass,
                apiKeyHeaderPanel,
                stylePanelApiKey, 
                lblRegMail, stylePanelEmail, 
                lblRegisterOtp, stylePanelOtp
            });

            // Add the content to the container
            registerControlsContainer.Controls.Add(flowRegisterControls);

            // Create the scrollable area to hold our container
            Panel scrollableArea = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.Transparent };
            // The container sits inside an auto-scrolling panel, so a short window scrolls the
            // fields instead of clipping them.
            scrollableArea.Controls.Add(registerControlsContainer);

            // Center the container's horizontal position
            scrollableArea.Resize += (s, e) => {
                // Example: a client width of 500 and a container width of 300 give Left = 100. Top
                // follows AutoScrollPosition.Y, which is zero or negative once scrolled, so a
                // resize does not jump the content back to the top.
                registerControlsContainer.Left = (scrollableArea.ClientSize.Width - registerControlsContainer.Width) / 2;
                registerControlsContainer.Top = scrollableArea.AutoScrollPosition.Y;
            };

            // --- MAIN LAYOUT ---
            TableLayoutPanel mainLayout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4, BackColor = Color.Transparent };
            // Only the scroll row takes a percentage of the height. The title, buttons and status
            // rows size to their content, and the fields absorb the rest.
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f)); // Scrollable area row
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            
            // Controls inside the button panel should also center horizontally
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Anchor = AnchorStyles.None, WrapContents = false };
            // The buttons stack vertically in the order Next, Send OTP, Verify & Register, Back to
            // Login.
            buttonPanel.Controls.AddRange(new Control[] { btnRegistrationNext, btnSendOtp, btnRegister, btnBackToLoginFromRegister });

            // Let controls fill their cell and center anchor the content
            lblRegisterTitle.Anchor = AnchorStyles.None; // Title already centers itself
            lblRegisterStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right; // Status needs to fill width to center text

            // The arguments are column 0 and the row index, matching the four row styles above.
            mainLayout.Controls.Add(lblRegisterTitle, 0, 0);
            mainLayout.Controls.Add(scrollableArea, 0, 1);
            mainLayout.Controls.Add(buttonPanel, 0, 2);
            mainLayout.Controls.Add(lblRegisterStatus, 0, 3);

            panelRegister.Controls.Add(mainLayout);
            // The panel is added to the form itself, next to the other full-size panels.
            Controls.Add(panelRegister);
        }

        /// <summary>
        /// Builds the read-only terms screen: a title row, a RichTextBox that takes all remaining
        /// height and scrolls vertically, and a back button. Like the other panels, it starts
        /// hidden and is docked to fill the form.
        /// </summary>
        private void InitializeTermsPanelControls()
        {
            panelTermsAndConditions = new Panel { Name = "panelTermsAndConditions", BackColor = UITheme.FormBackground, Padding = new Padding(30), Visible = false, Dock = DockStyle.Fill };
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 3 };
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            var lblTitle = new Label { Text = "Terms and Conditions", Font = UITheme.TitleFont, ForeColor = UITheme.TextColor, AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Left, Margin = new Padding(0, 0, 0, 20) };
            
            rtbTerms = new RichTextBox {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                BackColor = UITheme.ControlBackground,
                ForeColor = UITheme.TextColor,
                BorderStyle = BorderStyle.None,
                Font = UITheme.RegularFont,
                ScrollBars = RichTextBoxScrollBars.Vertical,
                Padding = new Padding(10)
            };
            // This call comes after rtbTerms is created on the line above, because it fills that
            // box.
            PopulateTermsBox(); // Populate the box with text

            btnBackToLoginFromTerms = new Button { Text = "Back to Login", Size = new Size(150, 40), Anchor = AnchorStyles.None, Margin = new Padding(0, 20, 0, 0) };
            UITheme.StylePrimaryButton(btnBackToLoginFromTerms);

            layout.Controls.Add(lblTitle, 0, 0);
            layout.Controls.Add(rtbTerms, 0, 1);
            layout.Controls.Add(btnBackToLoginFromTerms, 0, 2);
            
            panelTermsAndConditions.Controls.Add(layout);
            Controls.Add(panelTermsAndConditions);
        }

        /// <summary>
        /// Builds the settings screen: session mode radios, hotkey style radios, and one editable
        /// row per hotkey, with Restore Defaults, Save and Cancel at the bottom. _hotkeyControls is
        /// cleared first, so a rebuild leaves no entries pointing at controls from an earlier
        /// build. The fourth row of the main table is a fixed 20-pixel spacer that nothing is
        /// placed in.
        /// </summary>
        private void InitializeSettingsPanelControls()
        {
            _hotkeyControls.Clear();
            panelSettings = new Panel { Name = "panelSettings", BackColor = UITheme.FormBackground, Padding = new Padding(30), Visible = false, Dock = DockStyle.Fill };
            TableLayoutPanel mainPanel = new TableLayoutPanel { Name = "tlpSettings", Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4, BackColor = Color.Transparent };
            mainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20.0f));


            var lblSettingsTitle = new Label { Text = "Application Settings", Font = UITheme.TitleFont, ForeColor = UITheme.TextColor, AutoSize = true, TextAlign = ContentAlignment.MiddleCenter, Anchor = AnchorStyles.None, Margin = new Padding(0,0,0,30) };
            
            // Wraps content in a padded panel under a subtitle. WinForms docks children from the
            // last one added backward, so adding groupTitle after content puts the title above the
            // content.
            Func<string, Control, Panel> createSettingsGroup = (title, content) =>
            {
                Label groupTitle = new Label { Text = title, Font = UITheme.SubtitleFont, ForeColor = UITheme.AccentColor, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(0,0,0,10) };
                content.Dock = DockStyle.Top;
                content.Padding = new Padding(5,0,0,0);
                return new Panel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(0, 0, 0, 20), Controls = { content, groupTitle } };
            };

            // Three AutoSize rows hold the groups, and a final 100 percent row takes the leftover
            // height, which keeps the groups packed at the top.
            var scrollablePanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, AutoScroll = true };
            scrollablePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            scrollablePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            scrollablePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // Hotkeys
            scrollablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

            // The two mode radios share this container, so checking one unchecks the other. The
            // hotkey style radios below sit in a different container and form a separate group.
            var flowModeContainer = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill, AutoSize = true };
            rbModeCodingExam = new RadioButton { Text = "Coding Practice", AutoSize = true, ForeColor = UITheme.TextColor, Margin = new Padding(5, 5, 20, 5), Font = UITheme.RegularFont };
            rbModeTechnicalInterview = new RadioButton { Text = "Mock Interview", AutoSize = true, ForeColor = UITheme.TextColor, Margin = new Padding(5), Font = UITheme.RegularFont };
            flowModeContainer.Controls.AddRange(new Control[] { rbModeCodingExam, rbModeTechnicalInterview });
            var modeGroup = createSettingsGroup("Application Mode (For This Session)", flowModeContainer);

            var flowHotkeyContainer = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill, AutoSize = true };
            rbClassicStyle = new RadioButton { Text = "Classic (e.g., S, H)", AutoSize = true, ForeColor = UITheme.TextColor, Margin = new Padding(5, 5, 20, 5), Font = UITheme.RegularFont };
            rbStealthStyle = new RadioButton { Text = "Modern (e.g., /, \\)", AutoSize = true, ForeColor = UITheme.TextColor, Margin = new Padding(5), Font = UITheme.RegularFont };
            flowHotkeyContainer.Controls.AddRange(new Control[] { rbClassicStyle, rbStealthStyle });
            var hotkeyStyleGroup = createSettingsGroup("Hotkey Style", flowHotkeyContainer);
            // Both radios share one handler. CheckedChanged fires for the radio being unchecked as
            // well as the one being checked, so a single switch runs the handler twice.
            rbClassicStyle.CheckedChanged += HotkeyStyle_CheckedChanged;
            rbStealthStyle.CheckedChanged += HotkeyStyle_CheckedChanged;

            // Top-down with wrapping off, so each hotkey row gets its own line and the list
            // scrolls when it overflows.
            flowSettingsHotkeys = new FlowLayoutPanel { Name = "flowSettingsHotkeys", Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = UITheme.PanelBackground, BorderStyle = BorderStyle.None, Padding = new Padding(14) };
            var hotkeyGroup = createSettingsGroup("Customize Hotkeys", flowSettingsHotkeys);

            scrollablePanel.Controls.Add(modeGroup, 0, 0);
            scrollablePanel.Controls.Add(hotkeyStyleGroup, 0, 1);
            scrollablePanel.Controls.Add(hotkeyGroup, 0, 2);

            // Two equal columns: Restore Defaults on the left, Save and Cancel on the right.
            var bottomButtonLayout = new TableLayoutPanel { ColumnCount = 2, RowCount = 1, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(0, 25, 0, 0) };
            bottomButtonLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            bottomButtonLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            btnSaveSettings = new Button { Text = "Save & Close", Size = new Size(150, 40) }; UITheme.StylePrimaryButton(btnSaveSettings);
            btnCancelSettings = new Button { Text = "Cancel", Size = new Size(120, 40) }; UITheme.StyleSecondaryButton(btnCancelSettings);
            btnRestoreDefaults = new Button { Text = "Restore Defaults", Size = new Size(150, 40), Anchor = AnchorStyles.Left }; UITheme.StyleSecondaryButton(btnRestoreDefaults);
            
            // RightToLeft flow places the first control added, Save, at the far right, with Cancel
            // to its left.
            FlowLayoutPanel saveCancelPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            saveCancelPanel.Controls.AddRange(new Control[] { btnSaveSettings, btnCancelSettings });

            bottomButtonLayout.Controls.Add(btnRestoreDefaults, 0, 0);
            bottomButtonLayout.Controls.Add(saveCancelPanel, 1, 0);


            mainPanel.Controls.Add(lblSettingsTitle, 0, 0);
            mainPanel.Controls.Add(scrollablePanel, 0, 1);
            mainPanel.Controls.Add(bottomButtonLayout, 0, 2);
            panelSettings.Controls.Add(mainPanel);
            Controls.Add(panelSettings);
            // Raises the settings panel to the top of the z-order above the other panels that fill
            // the form.
            panelSettings.BringToFront();

            // Adds one row per editable hotkey, in the order AllEditableHotkeys yields them.
            foreach (var hs in _appSettings.AllEditableHotkeys)
            {
                // The row width is the hotkey list's client width minus 35, measured at the moment
                // this code runs.
                TableLayoutPanel hotkeyRowPanel = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Top, Margin = new Padding(0, 0, 0, 20), Width = flowSettingsHotkeys.ClientSize.Width - 35 };
                hotkeyRowPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
                hotkeyRowPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));

                Label lblDesc = new Label { Text = hs.Name, ForeColor = UITheme.TextColor, Font = UITheme.RegularFont, AutoSize = true, Anchor = AnchorStyles.Left, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };

                FlowLayoutPanel controlContainerPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, WrapContents = false, Anchor = AnchorStyles.Right, Dock = DockStyle.Fill };
                
                CheckBox chkCtrl = new CheckBox { Text = "Ctrl", ForeColor = UITheme.TextColor, AutoSize = true, Margin = new Padding(3, 6, 3, 3), Font = UITheme.SmallFont };
                CheckBox chkAlt = new CheckBox { Text = "Alt", ForeColor = UITheme.TextColor, AutoSize = true, Margin = new Padding(3, 6, 3, 3), Font = UITheme.SmallFont };
                CheckBox chkShift = new CheckBox { Text = "Shift", ForeColor = UITheme.TextColor, AutoSize = true, Margin = new Padding(3, 6, 14, 3), Font = UITheme.SmallFont };

                Label lblKeyDisplay = new Label 
                { 
                    Font = UITheme.CodeFont, 
                    ForeColor = UITheme.AccentColor, 
                    BackColor = UITheme.ControlBackground, 
                    Padding = new Padding(8, 4, 8, 4), 
                    AutoSize = true, 
                    Anchor = AnchorStyles.Left, 
                    TextAlign = ContentAlignment.MiddleCenter,
                    Cursor = Cursors.Hand
                };
                // The Tag carries the hotkey setting, so the single shared click handler can tell
                // which hotkey's key label was clicked.
                lblKeyDisplay.Tag = hs;
                lblKeyDisplay.Click += LblKeyDisplay_Click;

                controlContainerPanel.Controls.AddRange(new Control[] { chkCtrl, chkAlt, chkShift, lblKeyDisplay });
                hotkeyRowPanel.Controls.Add(lblDesc, 0, 0); hotkeyRowPanel.Controls.Add(controlContainerPanel, 1, 0);
                flowSettingsHotkeys.Controls.Add(hotkeyRowPanel);

                // The indexer overwrites an existing entry, so if two hotkeys share an Id, only
                // the last row built stays reachable through this map.
                _hotkeyControls[hs.Id] = new HotkeySettingControls { ChkCtrl = chkCtrl, ChkAlt = chkAlt, ChkShift = chkShift, KeyDisplayLabel = lblKeyDisplay };
            }
        }

        #region Control-Specific Helper Methods
        /// <summary>
        /// Styles a button as primary when active and secondary otherwise. The default gives the
        /// secondary look.
        /// </summary>
        private static void ApplyButtonTheme(Button btn, bool isActive = false)
        {
            if (isActive)
                UITheme.StylePrimaryButton(btn);
            else
                UITheme.StyleSecondaryButton(btn);
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Each control is null-checked, so this can run before the login controls have been
        /// created.
        /// </summary>
        private void SetLoginControlsEnabled(bool enabled)
        {
            if (txtUsername != null) txtUsername.Enabled = enabled;
            if (txtPassword != null) txtPassword.Enabled = enabled;
            if (btnLogin != null) btnLogin.Enabled = enabled;
            if (btnGoToRegister != null) btnGoToRegister.Enabled = enabled;
        }

        /// <summary>
        /// Can be called from a background thread. InvokeRequired sends the call to the UI thread
        /// and returns, and Invoke waits until the UI thread has run it. Unlike the login version,
        /// it does not check for null, so the four buttons must already exist.
        /// </summary>
        private void SetRegistrationActionButtonsEnabled(bool enabled)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => SetRegistrationActionButtonsEnabled(enabled)));
                return;
            }
            btnRegistrationNext.Enabled = enabled;
            btnSendOtp.Enabled = enabled;
            btnRegister.Enabled = enabled;
            btnBackToLoginFromRegister.Enabled = enabled;
        }
        #endregion

        #region Session Management & Backend Communication
        /// <summary>
        /// Serializes the payload to UTF-8 JSON and POSTs it to MANAGE_SESSION_URL. The
        /// SUPABASE_ANON_KEY constant goes in both the apikey header and the Bearer authorization.
        /// The response is returned without checking its status, so callers must test
        /// IsSuccessStatusCode themselves. The token can cancel the send.
        /// </summary>
        private async Task<HttpResponseMessage> CallManageSession(ManageSessionRequest payload, CancellationToken token)
        {
            var content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage(HttpMethod.Post, MANAGE_SESSION_URL) { Content = content };
            request.Headers.Add("apikey", SUPABASE_ANON_KEY);
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", SUPABASE_ANON_KEY);
            return await client.SendAsync(request, token);
        }
        #endregion
        
        #region Free Tier Timer
        /// <summary>
        /// Any earlier timer is stopped and disposed first, so a repeated login restarts the count
        /// instead of running two timers. The Windows Forms timer ticks on the UI thread. Its first
        /// tick, after 15 × 60 × 1000 = 900,000 ms, exits the whole application.
        /// </summary>
        private void StartFreeTierTimer()
        {
            if (freeTierUsageTimer != null)
            {
                freeTierUsageTimer.Stop();
                freeTierUsageTimer.Dispose();
            }
            freeTierUsageTimer = new System.Windows.Forms.Timer();
            // 15 minutes for the free tier usage limit.
            freeTierUsageTimer.Interval = 15 * 60 * 1000; 
            freeTierUsageTimer.Tick += (s, e) => {
                Application.Exit();
            };
            freeTierUsageTimer.Start();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Validates the fields, sends a "login" action, checks the reply, decrypts the stored API
        /// key using the session id, and then routes by app mode. Every failure shows a message box
        /// and returns early.
        /// </summary>
        private async void btnLogin_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtUsername.Text) || string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                MessageBox.Show("Username and password cannot be empty.", "Login Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Disables the inputs and buttons while the request is awaited, so a second click
            // cannot start a parallel login.
            SetLoginControlsEnabled(false);
            var loginPayload = new ManageSessionRequest { action = "login", username = txtUsername.Text, password = txtPassword.Text };
            try
            {
                var response = await CallManageSession(loginPayload, CancellationToken.None);
                var responseBody = await response.Content.ReadAsStringAsync();
                // The error body is read as a string-to-string dictionary and its "detail" value
                // is shown. If the body is not such JSON, or has no "detail" key, the indexer
                // throws and the catch shows the raw body instead.
                if (!response.IsSuccessStatusCode) { try { var errorJson = JsonSerializer.Deserialize<Dictionary<string, string>>(responseBody); MessageBox.Show(errorJson?["detail"] ?? responseBody, "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Error); } catch { MessageBox.Show(responseBody, "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Error); } return; }
                var loginData = JsonSerializer.Deserialize<LoginResponse>(responseBody);
                // A usable reply needs both session_id and persistent_api_key_b64. If either is
                // null, the login is treated as a server error.
                if (loginData?.session_id == null || loginData.persistent_api_key_b64 == null) { MessageBox.Show("Login failed: Invalid response from server.", "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
                // The session id is both stored as the current session and passed as the key input
                // for decrypting the persistent API key, and the remaining usages are kept for the
                // usage check below. A null result from the decryption is rejected on the next line.
                currentUserSessionId = loginData.session_id; _remainingUsages = loginData.remaining_usages; _tempSessionDecryptedPersistentApiKey = UserSpecificCryptoManager.DecryptDataWithSessionToken(loginData.persistent_api_key_b64, loginData.session_id);
                if (_tempSessionDecryptedPersistentApiKey == null) { MessageBox.Show("Security error.", "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
                // When the server sends no selected_language, the interview language falls back to
                // "python".
                _appSettings.TechnicalInterview_Language = loginData.selected_language ?? "python";
                // The form is hidden while the languages and session state are rebuilt, then shown
                // again only on the paths below.
                this.Hide();
                SetAvailableProgrammingLanguages();
                ResetSessionDependentState(true);
                // Free tier goes straight to mode selection. The form is shown first and then the
                // fifteen-minute exit timer starts.
                if (_currentAppMode == AppMode.FreeJudge0Tier)
                {
                    ShowPanel(panelModeSelection);
                    this.Show();
                    StartFreeTierTimer();
                }
                else
                {
                    // Reads the remaining usages without consuming one, since subtractAttempt is
                    // false. A count of zero or less opens the no-usages panel for the configured
                    // mode, and this method does not re-show the form on that path. A positive
                    // count re-shows it.
                    if (UpdateModeButtonUsageDisplayAndGetRemaining(null, subtractAttempt: false) <= 0) { ShowNoUsagesPanel(_initialConfiguredMode, isInitialCheck: true); }
                    else { this.Show(); }
                }
            }
            catch (Exception ex) { MessageBox.Show($"An error occurred during login: {ex.Message}", "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            finally { SetLoginControlsEnabled(true); }
        }
        #endregion
    }
}
