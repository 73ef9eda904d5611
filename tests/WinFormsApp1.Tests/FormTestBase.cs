/*
 * What the tests share: a Form1 that raises clicks and key presses as a user's would, a message
 * pump that runs the form's awaited work, a handler that plays the session backend and Gemini,
 * and a closer for the message boxes that the form shows. Each test gets its own settings folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinFormsApp1.Tests;

public class TestForm : Form1
{
    public void ClickOn(Control control) => InvokeOnClick(control, EventArgs.Empty);
    public void Press(Keys key) => OnKeyDown(new KeyEventArgs(key));
    public static void ClickLink(LinkLabel link) =>
        typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
}

/// <summary>Answers each request with what the test's reply function gives, and keeps the requests.</summary>
public class FakeServer : HttpMessageHandler
{
    public readonly List<(string Url, JsonElement Body)> Requests = new();
    private readonly Func<string, JsonElement, (HttpStatusCode, string)> _reply;

    public FakeServer(Func<string, JsonElement, (HttpStatusCode, string)> reply) { _reply = reply; }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var body = JsonDocument.Parse(await request.Content!.ReadAsStringAsync()).RootElement.Clone();
        Requests.Add((request.RequestUri!.ToString(), body));
        var (status, reply) = _reply(request.RequestUri.ToString(), body);
        return new HttpResponseMessage(status) { Content = new StringContent(reply) };
    }
}

public abstract class FormTestBase : IDisposable
{
    protected const string Password = "correct horse";
    private readonly List<TestForm> _forms = new();

    protected FormTestBase()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "winformsapp1-tests-" + Guid.NewGuid()));
    }

    protected TestForm StartForm(FakeServer? server = null)
    {
        var form = new TestForm();
        if (server != null) form.client = new HttpClient(server);
        form.Show();
        _forms.Add(form);
        return form;
    }

    public void Dispose()
    {
        foreach (var form in _forms) { form.freeTierUsageTimer?.Stop(); form.Dispose(); }
    }

    protected static void PumpUntil(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out waiting for the form");
            Application.DoEvents();
            Thread.Sleep(5);
        }
    }

    /// <summary>Runs the action, closes the message box it shows, and returns the box's caption and text.</summary>
    protected static (string Caption, string Text) CloseMessageBoxOf(Action action)
    {
        (string, string)? shown = null;
        var timer = new System.Windows.Forms.Timer { Interval = 20 };
        timer.Tick += (s, e) =>
        {
            var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (box == null) return;
            shown = (box.Text, (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(box));
            box.Close();
        };
        timer.Start();
        action();
        PumpUntil(() => shown != null);
        timer.Dispose();
        return shown!.Value;
    }

    /// <summary>Encrypts as the backend does (AES-256-CBC, key SHA-256 of the session id, IV first), with a fixed IV.</summary>
    protected static string EncryptForSession(string plain, string sessionId)
    {
        using var aes = Aes.Create();
        aes.IV = new byte[16];
        using var sha = SHA256.Create();
        aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(sessionId));
        using var encryptor = aes.CreateEncryptor();
        byte[] data = Encoding.UTF8.GetBytes(plain);
        return Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray());
    }

    protected static string LoginReply(string apiKey, int remainingUsages, string sessionId = "session-1") =>
        JsonSerializer.Serialize(new { session_id = sessionId, persistent_api_key_b64 = EncryptForSession(apiKey, sessionId), selected_language = "java", remaining_usages = remainingUsages });

    /// <summary>Types the user's name and password and presses Log In.</summary>
    protected static void LogIn(TestForm form)
    {
        form.txtUsername.Text = "alice";
        form.txtPassword.Text = Password;
        form.ClickOn(form.btnLogin);
    }
}
