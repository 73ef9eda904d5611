/*
 * Logs a form in through a handler that sends manage-session URLs a free-tier login reply and
 * every other URL a chosen Gemini status and body. It then calls ExtractPdfTextAsync on a
 * temporary file and pumps messages until the task completes. The success case checks the request
 * URL, its model and key, the order of the prompt and PDF parts, and how the reply's text parts
 * are joined. The theory checks the text and status shown for a blank stored key, a missing file
 * and a 400 reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using Xunit;

namespace WinFormsApp1.Tests;

public class PdfTests : FormTestBase
{
    /// <summary>
    /// Only the Base64 of these bytes is compared, so their content is never parsed here.
    /// </summary>
    private static readonly byte[] PdfBytes = { 0x25, 0x50, 0x44, 0x46, 0x2D, 0x31, 0x2E, 0x34, 0x0A, 0xFF };

    /// <summary>A logged-in form whose Gemini calls get the given reply; the backend stores the given key.</summary>
    private (TestForm, FakeServer) LoggedIn(string storedKey, HttpStatusCode geminiStatus, string geminiReply)
    {
        // Matching on manage-session lets one handler serve both login and Gemini; storedKey
        // becomes the form's Gemini key once it is decrypted.
        var server = new FakeServer((url, body) => url.Contains("manage-session") ? (HttpStatusCode.OK, LoginReply(storedKey, 0)) : (geminiStatus, geminiReply));
        var form = StartForm(server);
        LogIn(form);
        PumpUntil(() => form.panelModeSelection.Visible);
        return (form, server);
    }

    private static string WritePdf()
    {
        // A GUID name keeps tests from sharing a file; the missing-file case builds a path the
        // same way but writes nothing.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
        File.WriteAllBytes(path, PdfBytes);
        return path;
    }

    private static void Extract(TestForm form, string path)
    {
        // Called directly rather than through a button; pumping lets the awaited work that resumes
        // on the form's message loop run to completion.
        var task = form.ExtractPdfTextAsync(path);
        PumpUntil(() => task.IsCompleted);
    }

    [Fact]
    public void SendsThePdfAfterThePromptAndShowsTheTextGeminiReturns()
    {
        var (form, server) = LoggedIn("gemini-key", HttpStatusCode.OK, "{\"candidates\":[{\"content\":{\"parts\":[{\"text\":\"Page one\"},{\"text\":\" and two\"}]}}]}");
        Extract(form, WritePdf());

        // The text parts "Page one" and " and two" are joined with nothing between them.
        Assert.Equal("Page one and two", form.txtPdfText.Text);
        var (url, body) = server.Requests.Last();
        Assert.EndsWith("/v1beta/models/gemini-2.0-flash:generateContent?key=gemini-key", url);
        var content = body.GetProperty("contents")[0];
        Assert.Equal("user", content.GetProperty("role").GetString());
        var parts = content.GetProperty("parts");
        Assert.StartsWith("Extract all text content", parts[0].GetProperty("text").GetString());
        // Each part carries only one of text or inlineData, and the prompt comes before the PDF.
        Assert.False(parts[0].TryGetProperty("inlineData", out _));
        Assert.False(parts[1].TryGetProperty("text", out _));
        var inline = parts[1].GetProperty("inlineData");
        Assert.Equal(("application/pdf", Convert.ToBase64String(PdfBytes)), (inline.GetProperty("mimeType").GetString(), inline.GetProperty("data").GetString()));
    }

    [Theory]
    [InlineData("", true, "API Error: Gemini API Key is not configured.", "PDF extraction finished.")]
    [InlineData("gemini-key", false, "Local Error: Failed to read the PDF file from disk.", "Failed to read PDF file: ")]
    [InlineData("gemini-key", true, "PDF Parsing Failed. API Response:\nAPI Error: 400 {\"error\": \"no PDF\"}", "Failed to parse PDF via API.")]
    public void FailuresShowTheirMessageAndStatus(string storedKey, bool fileExists, string shown, string status)
    {
        // Gemini calls get 400 with this body, which the third case's expected message embeds
        // after "API Error: 400".
        var (form, server) = LoggedIn(storedKey, HttpStatusCode.BadRequest, "{\"error\": \"no PDF\"}");
        Extract(form, fileExists ? WritePdf() : Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf"));

        // StartsWith is used because the missing-file text may continue past the shown prefix.
        Assert.StartsWith(shown, form.txtPdfText.Text);
        // The status is pumped for because it may change after the text. A blank key still ends
        // with the finished status in the muted colour; the other failures end in the error
        // colour.
        PumpUntil(() => form.lblStatus.Text.StartsWith(status));
        Assert.Equal(status == "PDF extraction finished." ? UITheme.MutedTextColor : UITheme.ErrorColor, form.lblStatus.ForeColor);
    }
}
