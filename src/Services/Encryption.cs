/*
 * Encrypts and decrypts strings with Rijndael, deriving both the key and the IV from a password
 * string. Text is handled as UTF-16 bytes and ciphertext as Base64, so DecryptString reverses
 * EncryptString only when given the same password.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zalviria.Exa.DocScan.WinApp.Services
{
  public class Encryption
  {
    public static string EncryptString(string InputText, string Key)
    {
      RijndaelManaged RijndaelCipher = new RijndaelManaged();
      byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(InputText);
      // The salt is the ASCII form of the password's length, so a 12-character password gives the
      // bytes of "12".
      byte[] Salt = Encoding.ASCII.GetBytes(Key.Length.ToString());
      PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Key, Salt);
      // Successive GetBytes calls return successive bytes, so taking 32 bytes for the key before
      // 16 for the IV must match the order in DecryptString.
      ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
      MemoryStream memoryStream = new MemoryStream();
      CryptoStream cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);
      cryptoStream.Write(PlainText, 0, PlainText.Length);
      cryptoStream.FlushFinalBlock();
      byte[] CipherBytes = memoryStream.ToArray();
      memoryStream.Close();
      cryptoStream.Close();
      return Convert.ToBase64String(CipherBytes);
    }

    public static string DecryptString(string InputText, string Key)
    {
      RijndaelManaged RijndaelCipher = new RijndaelManaged();
      byte[] EncryptedData = Convert.FromBase64String(InputText);
      byte[] Salt = Encoding.ASCII.GetBytes(Key.Length.ToString());
      PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Key, Salt);
      ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
      MemoryStream memoryStream = new MemoryStream(EncryptedData);
      CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);
      // Padding makes the ciphertext at least as long as the plaintext, so this buffer is large
      // enough; the loop reads until the stream returns no more bytes.
      byte[] PlainText = new byte[EncryptedData.Length];
      int DecryptedCount = 0, ReadCount;
      while ((ReadCount = cryptoStream.Read(PlainText, DecryptedCount, PlainText.Length - DecryptedCount)) > 0)
        DecryptedCount += ReadCount;
      memoryStream.Close();
      cryptoStream.Close();
      return System.Text.Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);
    }
		public Encryption()
    {
    }
  }
}
