/*
 * Encrypts strings with Windows DPAPI at machine scope, using fresh random entropy stored
 * alongside the ciphertext as hex.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SmartWorks_MFP6 {
  public class SecString {
    /// <summary>
    /// The output is 40 uppercase hex characters of entropy, one for each of the 20 random bytes,
    /// followed by the ciphertext in hex.
    /// </summary>
    public static string Encrypt(string rs) {
      var entropy = new byte[20];
      using (var rnd = RandomNumberGenerator.Create()) {
        rnd.GetBytes(entropy);
      }
      byte[] encryptedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(rs),
        entropy, DataProtectionScope.LocalMachine);
      return ByteArrayToHexString(entropy).ToUpper() + ByteArrayToHexString(encryptedBytes).ToUpper();
    }
    /// <summary>
    /// Any failure returns "", such as input shorter than 40 characters, bad hex, or data protected
    /// on another machine.
    /// </summary>
    public static string Decrypt(string rs) {
      try {
        var entropyString = rs.Substring(0, 40);
        var encryptedString = rs.Substring(40, rs.Length-40);
        var encryptedBytes = HexStringToByteArray(encryptedString);
        var entropy = HexStringToByteArray(entropyString);
        var decryptedBytes = ProtectedData.Unprotect(encryptedBytes, entropy, DataProtectionScope.LocalMachine);
        return System.Text.Encoding.UTF8.GetString(decryptedBytes);
      } catch (Exception) {
        return "";
      }
    }
    private static string ByteArrayToHexString(byte[] bytes) {
      var builder = new StringBuilder(bytes.Length * 2);
      foreach (byte b in bytes)
        builder.AppendFormat("{0:x2}", b);
      return builder.ToString();
    }
    /// <summary>
    /// Reads two characters per byte; an odd trailing character is ignored.
    /// </summary>
    private static byte[] HexStringToByteArray(string hex) {
      int NumberChars = hex.Length / 2;
      byte[] bytes = new byte[NumberChars];
      using (var sr = new StringReader(hex)) {
        for (int i = 0; i < NumberChars; i++)
          bytes[i] = Convert.ToByte(new string(new char[2] { (char)sr.Read(), (char)sr.Read() }), 16);
      }
      return bytes;
    }
  }
}
