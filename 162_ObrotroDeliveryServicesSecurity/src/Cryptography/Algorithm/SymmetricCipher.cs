/*
 * Encrypts and decrypts strings with the symmetric algorithm registered in CryptoConfig under
 * CryptoConfigName, or with AES when none is registered. GenerateNewKeyData produces key bytes
 * followed by IV bytes, and CreateAlgorithm splits such data back into Key and IV by the
 * algorithm's key and block sizes. EncryptString puts a one-byte marker before the text bytes to
 * record whether they were compressed, then returns the ciphertext as Base64. DecryptString
 * reverses this and returns null for ciphertext that fails to decrypt or isn't Base64.
 */
using System;
using System.Security.Cryptography;

using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
  /// <summary>
  /// Encrypts text with a fresh symmetric key. The key data is the key followed by the IV; the
  /// text may be compressed first, and a leading byte of the enciphered data says whether it was.
  /// </summary>
  public class SymmetricCipher
  {
    public const string CryptoConfigName = "ObrotroStoreFrontSymmetricAlgorithm";

    private const byte Plain = 0;

    private const byte Compressed = 1;

    public SymmetricAlgorithm Algorithm
    {
      get
      {
        // Each get makes a new instance that the caller owns and must dispose; an unregistered
        // name, or one that isn't a symmetric algorithm, falls back to AES.
        return CryptoConfig.CreateFromName(CryptoConfigName) as SymmetricAlgorithm ?? new AesCryptoServiceProvider();
      }
    }

    public byte[] GenerateNewKeyData()
    {
      using (var algorithm = this.Algorithm)
      {
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        var keyData = new byte[algorithm.Key.Length + algorithm.IV.Length];
        Buffer.BlockCopy(algorithm.Key, 0, keyData, 0, algorithm.Key.Length);
        Buffer.BlockCopy(algorithm.IV, 0, keyData, algorithm.Key.Length, algorithm.IV.Length);
        return keyData;
      }
    }

    public string EncryptString(string toEncrypt, byte[] keyData, bool compress)
    {
      if (toEncrypt == null)
      {
        throw new ArgumentNullException(nameof(toEncrypt));
      }

      // Empty text is never compressed, so it encrypts as the single marker byte 0.
      byte[] data = compress && toEncrypt.Length > 0 ? StringCompressor.Compress(toEncrypt) : toEncrypt.GetBytes();
      var marked = new byte[data.Length + 1];
      marked[0] = compress && toEncrypt.Length > 0 ? Compressed : Plain;
      Buffer.BlockCopy(data, 0, marked, 1, data.Length);

      using (var algorithm = this.CreateAlgorithm(keyData))
      using (var encryptor = algorithm.CreateEncryptor())
      {
        return encryptor.TransformFinalBlock(marked, 0, marked.Length).GetBase64String();
      }
    }

    /// <summary>
    /// The text, or null when it cannot be deciphered with this key data.
    /// </summary>
    public string DecryptString(string toDecrypt, byte[] keyData)
    {
      if (string.IsNullOrEmpty(toDecrypt))
      {
        throw new ArgumentNullException(nameof(toDecrypt));
      }

      // Only decryption and Base64 failures become null; missing or too-short key data still
      // throws from CreateAlgorithm.
      try
      {
        byte[] marked;
        using (var algorithm = this.CreateAlgorithm(keyData))
        using (var decryptor = algorithm.CreateDecryptor())
        {
          byte[] encrypted = toDecrypt.FromBase64String();
          marked = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
        }

        if (marked.Length == 0)
        {
          return null;
        }

        var data = new byte[marked.Length - 1];
        Buffer.BlockCopy(marked, 1, data, 0, data.Length);
        // Any marker other than 1 is treated as uncompressed text.
        return marked[0] == Compressed ? StringCompressor.Decompress(data) : data.GetString();
      }
      catch (CryptographicException e)
      {
        Diagnostics.Trace.Tracer.WriteWarning("[SymmetricCipher.DecryptString] The data could not be deciphered: {0}", e.Message);
        return null;
      }
      catch (FormatException e)
      {
        Diagnostics.Trace.Tracer.WriteWarning("[SymmetricCipher.DecryptString] The data is not Base64: {0}", e.Message);
        return null;
      }
    }

    private SymmetricAlgorithm CreateAlgorithm(byte[] keyData)
    {
      if (keyData == null)
      {
        throw new ArgumentNullException(nameof(keyData));
      }

      var algorithm = this.Algorithm;
      // With the fallback AES provider's default 256-bit key and 128-bit block, this gives 32 key
      // bytes and 16 IV bytes, so key data must hold at least 48 bytes; any bytes past that are
      // ignored.
      int keyLength = algorithm.KeySize / 8;
      int ivLength = algorithm.BlockSize / 8;
      if (keyData.Length < keyLength + ivLength)
      {
        // Disposed here because the caller never receives the instance on this path.
        algorithm.Dispose();
        throw new ArgumentException(Resources.KeyDataTooShort, nameof(keyData));
      }

      var key = new byte[keyLength];
      var iv = new byte[ivLength];
      Buffer.BlockCopy(keyData, 0, key, 0, keyLength);
      Buffer.BlockCopy(keyData, keyLength, iv, 0, ivLength);
      algorithm.Key = key;
      algorithm.IV = iv;
      return algorithm;
    }
  }
}
