/*
 * Hashes a file's whole contents with MD5 and returns 32 lowercase hex digits without separators.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace cybevo.Checksum
{
 public class MD5String : IChecksumString
 {
  public string GetChecksum(string FilePath)
  {
   using (var md5 = MD5.Create())
    return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(FilePath))).Replace("-", "").ToLower();
  }
 }
}
