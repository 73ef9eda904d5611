/*
 * Stand-in server, not the real services: it takes the place of the two hosted services that the
 * program calls and that can't be had here, on http://127.0.0.1:5080.
 * - POST /functions/v1/manage-session stands in for the session backend: users are held in memory,
 *   send_otp prints the verification code on this console instead of mailing it, and login answers
 *   no usages left (a billing stand-in answers unpaid).
 * - POST /v1beta/models/{model}:generateContent stands in for Gemini: it answers the text of the
 *   request's inline PDF, extracted with PdfPig, in Gemini's reply shape.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://127.0.0.1:5080");
var app = builder.Build();

var users = new ConcurrentDictionary<string, User>();
var codes = new ConcurrentDictionary<string, string>();

IResult Refuse(int status, string detail) => Results.Json(new { detail }, statusCode: status);

app.MapPost("/functions/v1/manage-session", (ManageSessionRequest request) =>
{
    switch (request.action)
    {
        case "send_otp":
            if (string.IsNullOrWhiteSpace(request.username) || string.IsNullOrWhiteSpace(request.email))
                return Refuse(400, "Username and email are required.");
            string code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
            codes[request.email] = code;
            Console.WriteLine($"Verification code for {request.username} <{request.email}>: {code}");
            return Results.Json(new { message = $"Verification code sent to {request.email}." });

        case "register":
            if (request.email == null || !codes.TryGetValue(request.email, out var expected) || expected != request.otp)
                return Refuse(400, "Invalid verification code.");
            if (string.IsNullOrWhiteSpace(request.username) || string.IsNullOrWhiteSpace(request.api_key))
                return Refuse(400, "Username and API key are required.");
            if ((request.password ?? "").Length < 8)
                return Refuse(400, "Password must be at least 8 characters.");
            if (!users.TryAdd(request.username, new User(request.password!, request.email, request.api_key)))
                return Refuse(409, "Username is already taken.");
            codes.TryRemove(request.email, out _);
            return Results.Json(new { message = "Account created." });

        case "login":
            if (request.username == null || !users.TryGetValue(request.username, out var user) || user.Password != request.password)
                return Refuse(401, "Invalid username or password.");
            string sessionId = Guid.NewGuid().ToString();
            return Results.Json(new
            {
                session_id = sessionId,
                persistent_api_key_b64 = EncryptWithSessionToken(user.ApiKey, sessionId),
                selected_language = "python",
                remaining_usages = 0,
            });

        default:
            return Refuse(400, $"Unknown action '{request.action}'.");
    }
});

app.MapPost("/v1beta/models/{model}:generateContent", async (string model, string? key, HttpRequest http) =>
{
    IResult GeminiError(string message) =>
        Results.Json(new { error = new { code = 400, message, status = "INVALID_ARGUMENT" } }, statusCode: 400);

    if (string.IsNullOrWhiteSpace(key))
        return GeminiError("API key not valid. Please pass a valid API key.");
    try
    {
        var body = await JsonNode.ParseAsync(http.Body);
        var pdf = body?["contents"]?.AsArray()
            .SelectMany(content => content?["parts"]?.AsArray() ?? new JsonArray())
            .Select(part => part?["inlineData"])
            .FirstOrDefault(inline => (string?)inline?["mimeType"] == "application/pdf");
        if (pdf == null)
            return GeminiError("The request holds no application/pdf inline data.");
        using var document = PdfDocument.Open(Convert.FromBase64String((string)pdf["data"]!));
        string text = string.Join("\n\n", document.GetPages().Select(page => ContentOrderTextExtractor.GetText(page)));
        return Results.Json(new
        {
            candidates = new[] { new { content = new { role = "model", parts = new[] { new { text } } }, finishReason = "STOP" } },
            modelVersion = model,
        });
    }
    catch (Exception ex)
    {
        return GeminiError($"The document could not be read: {ex.Message}");
    }
});

app.Run();

/// <summary>AES-256-CBC with PKCS7, the key being the SHA-256 of the session token; a random IV, then the ciphertext.</summary>
static string EncryptWithSessionToken(string plain, string sessionToken)
{
    using var aes = Aes.Create();
    aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(sessionToken));
    byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
    return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
}

record ManageSessionRequest(string action, string? username, string? password, string? email, string? otp, string? api_key);

record User(string Password, string Email, string ApiKey);
