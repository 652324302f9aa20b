/*
 * Decrypts Triple DES data supplied as Base64 text, either read from a file or passed directly,
 * and returns it as text in EmbeddedKeys.AsciiEncoding. The constructor supplies the key, and
 * EmbeddedKeys.KeyBytes is passed as the IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal sealed class EncryptedTextReader
{
    private readonly byte[] _publicKeyBytes;

    public EncryptedTextReader(string publicKeyString) : this(EmbeddedKeys.GetKeyBytes(publicKeyString))
    {
    }

    public EncryptedTextReader(byte[] publicKeyBytes)
    {
        _publicKeyBytes = publicKeyBytes;
    }

    public string ReadEncryptedFile(string src)
    {
        string publicKeyString = File.ReadAllText(src, EmbeddedKeys.AsciiEncoding);
        return DecryptBase64Text(publicKeyString);
    }

    public string DecryptBase64Text(string publicKeyString)
    {
        byte[] data;

        using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(publicKeyString)))
        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, new TripleDESCryptoServiceProvider().CreateDecryptor(_publicKeyBytes, EmbeddedKeys.KeyBytes), CryptoStreamMode.Read))
        using (BinaryReader binaryReader = new BinaryReader(cryptoStream))
        {
            // Base64 text is never shorter than the bytes it encodes, so requesting that many
            // bytes reads the decrypted stream to its end.
            data = binaryReader.ReadBytes(publicKeyString.Length);
        }

        return EmbeddedKeys.AsciiEncoding.GetString(data);
    }
}
