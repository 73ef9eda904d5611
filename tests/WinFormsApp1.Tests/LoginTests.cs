/*
 * Drives Form1's login against a handler that answers every request with one canned reply, then
 * checks which panel shows, what the settings and controls hold, and which message box appears.
 * The cases cover the free tier, a paid mode with and without usages, a key that does not decrypt,
 * refusals with JSON or plain-text bodies, and a blank password caught before any request. The
 * last case calls the decryptor directly. Paid modes are chosen by saving AppSettings before the
 * form starts.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using Xunit;

namespace WinFormsApp1.Tests;

public class LoginTests : FormTestBase
{
    /// <summary>
    /// Ignores the URL and the request body, so every request gets 200 and the same reply.
    /// </summary>
    private static FakeServer Backend(string reply) => new((url, body) => (HttpStatusCode.OK, reply));

    [Fact]
    public void FreeTierLoginShowsModeSelectionWithTheDecryptedKeyAndStartsTheTimer()
    {
        // Zero usages and no saved mode lead to the free tier, which the last asserts check
        // through the mode label and the running timer.
        var server = Backend(LoginReply("gemini-key", 0));
        var form = StartForm(server);
        LogIn(form);
        PumpUntil(() => form.panelModeSelection.Visible);

        // Single() also proves that logging in made exactly one request.
        var request = server.Requests.Single().Body;
        Assert.Equal(("login", "alice", Password), (request.GetProperty("action").GetString(), request.GetProperty("username").GetString(), request.GetProperty("password").GetString()));
        // The key is the decrypted plaintext of persistent_api_key_b64, and the language comes
        // from selected_language, which LoginReply sets to java.
        Assert.Equal("gemini-key", form._appSettings.ApiKey);
        Assert.Equal("java", form.cmbProgrammingLanguage.SelectedItem);
        Assert.Contains("Free Tier", form.lblCurrentMode.Text);
        Assert.True(form.freeTierUsageTimer!.Enabled);
    }

    [Fact]
    public void PaidModeWithNoUsagesShowsTheNoUsagesPanelWhoseButtonReturnsToLogin()
    {
        // Saved before StartForm so the form starts in this mode; with 0 usages it must stop at
        // panelNoUsages and not reach mode selection.
        new AppSettings { AppMode = AppMode.CodingExam }.Save();
        var form = StartForm(Backend(LoginReply("gemini-key", 0)));
        LogIn(form);
        PumpUntil(() => form.panelNoUsages.Visible);

        Assert.Contains("Coding Practice", form.lblNoUsagesMessage.Text);
        Assert.Null(form.freeTierUsageTimer);
        form.ClickOn(form.btnNoUsagesBack);
        // The back button must restore the login panel and also re-enable Log In.
        Assert.True(form.panelLogin.Visible);
        Assert.True(form.btnLogin.Enabled);
    }

    [Fact]
    public void PaidModeWithUsagesLeftShowsThemOnModeSelection()
    {
        new AppSettings { AppMode = AppMode.TechnicalInterview }.Save();
        var form = StartForm(Backend(LoginReply("gemini-key", 3)));
        LogIn(form);
        PumpUntil(() => form.panelModeSelection.Visible);

        Assert.Equal("3 usages left", form.lblUsage.Text);
        Assert.Contains("Mock Interview", form.lblCurrentMode.Text);
    }

    [Fact]
    public void ReplyWhoseKeyDoesNotDecryptWithItsSessionStaysOnLogin()
    {
        // The key is sealed under session-1 but the reply names session-2, so the derived AES key
        // differs, decryption fails and the form must refuse the login.
        var reply = JsonSerializer.Serialize(new { session_id = "session-2", persistent_api_key_b64 = EncryptForSession("gemini-key", "session-1"), remaining_usages = 0 });
        var form = StartForm(Backend(reply));

        Assert.Equal(("Login Failed", "Security error."), CloseMessageBoxOf(() => LogIn(form)));
        PumpUntil(() => form.btnLogin.Enabled);
        Assert.True(form.panelLogin.Visible);
        // The form keeps its placeholder key, so nothing from the refused reply is stored.
        Assert.Equal(Form1.ApiKeyPlaceholder, form._appSettings.ApiKey);
    }

    /// <summary>
    /// The first body is JSON whose detail field is shown; the second is plain text, shown as it
    /// is.
    /// </summary>
    [Theory]
    [InlineData("{\"detail\": \"Invalid username or password.\"}", "Invalid username or password.")]
    [InlineData("upstream unavailable", "upstream unavailable")]
    public void RefusedLoginShowsTheBackendDetailAndLetsTheUserTryAgain(string body, string shown)
    {
        var form = StartForm(new FakeServer((url, request) => (HttpStatusCode.Unauthorized, body)));

        Assert.Equal(("Login Failed", shown), CloseMessageBoxOf(() => LogIn(form)));
        // Waiting for Log In to be enabled again ensures the failed attempt has finished before
        // the panel is checked.
        PumpUntil(() => form.btnLogin.Enabled);
        Assert.True(form.panelLogin.Visible);
    }

    [Fact]
    public void EmptyPasswordIsRefusedWithoutAskingTheBackend()
    {
        var server = Backend(LoginReply("gemini-key", 0));
        var form = StartForm(server);
        form.txtUsername.Text = "alice";

        // With the password left empty, a Login Error box appears and no request is recorded, so
        // the check runs before any HTTP call.
        Assert.Equal("Login Error", CloseMessageBoxOf(() => form.ClickOn(form.btnLogin)).Caption);
        Assert.Empty(server.Requests);
    }

    [Fact]
    public void DecryptionGivesNullForAnotherTokenOrBrokenData()
    {
        string sealedKey = EncryptForSession("gemini-key", "session-1");
        Assert.Equal("gemini-key", UserSpecificCryptoManager.DecryptDataWithSessionToken(sealedKey, "session-1"));
        Assert.Null(UserSpecificCryptoManager.DecryptDataWithSessionToken(sealedKey, "session-2"));
        // Ten bytes give a 10-byte IV, which AES refuses; the exception is caught and null is
        // returned.
        Assert.Null(UserSpecificCryptoManager.DecryptDataWithSessionToken(Convert.ToBase64String(new byte[10]), "session-1"));
        // FromBase64String throws here, and the same catch returns null.
        Assert.Null(UserSpecificCryptoManager.DecryptDataWithSessionToken("not base64!", "session-1"));
    }
}
