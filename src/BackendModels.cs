/*
 * The messages the program exchanges with its two services: the session backend's manage-session
 * function (requests and the login reply, with the backend's lower-case JSON names) and Gemini's
 * generateContent (request contents, written with Gemini's camel-case names by CallGeminiApiAsync).
 */
using System.Collections.Generic;

namespace WinFormsApp1;

public class ManageSessionRequest
{
    public string action { get; set; } = "";
    public string? username { get; set; }
    public string? password { get; set; }
    public string? email { get; set; }
    public string? otp { get; set; }
    public string? api_key { get; set; }
}

public class LoginResponse
{
    public string? session_id { get; set; }
    public string? persistent_api_key_b64 { get; set; }
    public string? selected_language { get; set; }
    public int remaining_usages { get; set; }
}

public class RequestContent
{
    public string? Role { get; set; }
    public List<RequestPart> Parts { get; set; } = new();
}

public class RequestPart
{
    public string? Text { get; set; }
    public InlineData? InlineData { get; set; }
}

public class InlineData
{
    public string MimeType { get; set; } = "";
    public string Data { get; set; } = "";
}
