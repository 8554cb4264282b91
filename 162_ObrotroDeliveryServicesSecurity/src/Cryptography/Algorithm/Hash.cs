/*
 * Computes hashes of UTF-8 strings or raw bytes and compares hashes byte by byte. Every hash call
 * gets a new algorithm instance from the Algorithm property and disposes it afterwards, so
 * instances are never shared between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
  public class Hash
  {
    public const string CryptoConfigName = "ObrotroStoreFrontHashingAlgorithm";

    public HashAlgorithm Algorithm
    {
      get
      {
        // A CryptoConfig mapping registered for the name replaces the algorithm; when none is
        // registered, SHA-256 is used.
        return CryptoConfig.CreateFromName(CryptoConfigName) as HashAlgorithm ?? new SHA256CryptoServiceProvider();
      }
    }

    public string GetHash(string valueToHash)
    {
      return Convert.ToBase64String(this.GetHashBytes(valueToHash));
    }

    public byte[] GetHashBytes(string valueToHash)
    {
      if (valueToHash == null)
      {
        throw new ArgumentNullException(nameof(valueToHash));
      }

      using (var stream = new MemoryStream(valueToHash.GetBytes()))
      using (var algorithm = this.Algorithm)
      {
        return algorithm.ComputeHash(stream);
      }
    }

    public static bool SecureHashEquals(string computedHash, string storedHash)
    {
      return Hash.SecureHashEquals(Convert.FromBase64String(computedHash), Convert.FromBase64String(storedHash));
    }

    public string GetHash(byte[] valueToHash)
    {
      return Convert.ToBase64String(this.GetHashBytes(valueToHash));
    }

    public byte[] GetHashBytes(byte[] valueToHash)
    {
      using (var algorithm = this.Algorithm)
      {
        return algorithm.ComputeHash(valueToHash);
      }
    }

    public static bool SecureHashEquals(byte[] computedHash, byte[] storedHash)
    {
      byte difference = 0;
      // Every byte pair is folded in before deciding, so the time taken does not depend on where
      // the first difference lies. Example: {1,2} against {1,3} gives 0 | 1 = 1, so the result is
      // false.
      for (uint i = 0; i < computedHash.Length; i++)
      {
        difference |= (byte)(computedHash[i] ^ storedHash[i]);
      }

      return difference == 0;
    }
  }
}
