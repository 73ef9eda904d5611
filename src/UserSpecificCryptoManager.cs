/*
 * Decrypts what the session backend encrypts for one session: AES-256-CBC with PKCS7 padding,
 * the key being the SHA-256 of the session token, the data a 16-byte IV followed by ciphertext.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WinFormsApp1;

public static class UserSpecificCryptoManager
{
    /// <summary>The UTF-8 plaintext, or null when the data does not decrypt with this token.</summary>
    public static string? DecryptDataWithSessionToken(string encryptedDataB64, string sessionToken)
    {
        try
        {
            byte[] data = Convert.FromBase64String(encryptedDataB64);
            using var sha = SHA256.Create();
            using var aes = Aes.Create();
            aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(sessionToken));
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.IV = data.Take(16).ToArray();
            using var decryptor = aes.CreateDecryptor();
            byte[] plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
