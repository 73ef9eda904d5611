/*
 * Tests the registration panel of a test form against a FakeServer that answers every request with
 * one fixed status and JSON body and records each request. Each test first calls OpenRegistration,
 * which clicks through to the panel and fills the fields, then checks the status label's text and
 * colour, which panels are visible and the JSON bodies posted. Bad input must show its message and
 * send nothing. A good run sends send_otp and then register, in that order.
 */
using System.Net;
using Xunit;

namespace WinFormsApp1.Tests;

public class RegistrationTests : FormTestBase
{
    private static TestForm OpenRegistration(TestForm form, string username = "bob", string password = "password1", string confirmation = "password1", string apiKey = "gemini-key")
    {
        form.ClickOn(form.btnGoToRegister);
        form.txtRegisterUsername.Text = username;
        form.txtRegisterPassword.Text = password;
        form.txtRegisterConfirmPassword.Text = confirmation;
        form.txtRegisterApiKey.Text = apiKey;
        form.txtRegisterEmail.Text = "bob@example.com";
        return form;
    }

    /// <summary>
    /// Each row breaks exactly one field and keeps the rest valid, so the message shows which check
    /// fired: " " is a whitespace-only username, and "passwor" is 7 characters, one short of the 8
    /// needed.
    /// </summary>
    [Theory]
    [InlineData(" ", "password1", "password1", "gemini-key", "Please enter a username.")]
    [InlineData("bob", "passwor", "passwor", "gemini-key", "The password must be at least 8 characters.")]
    [InlineData("bob", "password1", "password2", "gemini-key", "The passwords do not match.")]
    [InlineData("bob", "password1", "password1", "", "Please enter your Gemini API key.")]
    public void BadAccountFieldStopsNextAndSendOtpWithItsMessage(string username, string password, string confirmation, string apiKey, string message)
    {
        var server = new FakeServer((url, body) => (HttpStatusCode.OK, "{}"));
        var form = OpenRegistration(StartForm(server), username, password, confirmation, apiKey);

        form.ClickOn(form.btnRegistrationNext);
        Assert.Equal(message, form.lblRegisterStatus.Text);
        Assert.Equal(UITheme.ErrorColor, form.lblRegisterStatus.ForeColor);
        // Send OTP runs the same checks as Next: the message is unchanged and Requests stays
        // empty, so neither button reached the server.
        form.ClickOn(form.btnSendOtp);
        Assert.Equal(message, form.lblRegisterStatus.Text);
        Assert.Empty(server.Requests);
    }

    [Fact]
    public void SendOtpThenVerifyRegistersAndReturnsToLoginWithTheUsername()
    {
        var server = new FakeServer((url, body) => (HttpStatusCode.OK, "{\"message\": \"ok\"}"));
        var form = OpenRegistration(StartForm(server));

        form.ClickOn(form.btnRegistrationNext);
        Assert.Equal(UITheme.SuccessColor, form.lblRegisterStatus.ForeColor);
        form.ClickOn(form.btnSendOtp);
        // The one OK body answers both calls; Requests[0] must be send_otp and Requests[1]
        // register, and the register body carries the password, OTP and API key from the form.
        PumpUntil(() => form.lblRegisterStatus.Text.StartsWith("A verification code was sent to bob@example.com"));
        Assert.True(form.btnRegister.Enabled);
        form.txtRegisterOtp.Text = "123456";
        form.ClickOn(form.btnRegister);
        PumpUntil(() => form.panelLogin.Visible);

        Assert.Equal("bob", form.txtUsername.Text);
        var sendOtp = server.Requests[0].Body;
        Assert.Equal(("send_otp", "bob", "bob@example.com"), (sendOtp.GetProperty("action").GetString(), sendOtp.GetProperty("username").GetString(), sendOtp.GetProperty("email").GetString()));
        var register = server.Requests[1].Body;
        Assert.Equal(("register", "bob", "password1", "bob@example.com", "123456", "gemini-key"),
            (register.GetProperty("action").GetString(), register.GetProperty("username").GetString(), register.GetProperty("password").GetString(),
             register.GetProperty("email").GetString(), register.GetProperty("otp").GetString(), register.GetProperty("api_key").GetString()));
    }

    [Fact]
    public void RefusedRegistrationKeepsThePanelAndShowsTheDetail()
    {
        // Every request gets a 400 with a detail field. The test clicks Register directly and
        // expects the detail as the status text, the panel still visible and the button enabled
        // for another try.
        var server = new FakeServer((url, body) => (HttpStatusCode.BadRequest, "{\"detail\": \"Invalid verification code.\"}"));
        var form = OpenRegistration(StartForm(server));
        form.txtRegisterOtp.Text = "000000";

        form.ClickOn(form.btnRegister);
        PumpUntil(() => form.lblRegisterStatus.Text == "Invalid verification code.");
        Assert.True(form.panelRegister.Visible);
        Assert.True(form.btnRegister.Enabled);
    }
}
