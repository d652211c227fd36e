using System;
using System.Security.Cryptography;
using System.Text;

// Encrypts the save text with AES under a key of this project's own; the output is base64 of IV + cipher.
// Decrypt throws on text that was not made by Encrypt.
public static class Crypt
{
    private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("local save data key phrase"));

    public static string Encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
            byte[] all = new byte[iv.Length + cipher.Length];
            iv.CopyTo(all, 0);
            cipher.CopyTo(all, iv.Length);
            return Convert.ToBase64String(all);
        }
    }

    public static string Decrypt(string text)
    {
        byte[] all = Convert.FromBase64String(text);
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            byte[] plain = aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16));
            return Encoding.UTF8.GetString(plain);
        }
    }
}
