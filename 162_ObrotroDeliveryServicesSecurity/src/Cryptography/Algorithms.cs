/*
 * Process-wide holders for one instance of each cryptographic helper, created once in the static
 * constructor and handed out by the properties. Extension methods convert between strings and
 * bytes. GetBytes and GetString use UTF-8 without a byte order mark, the text encoding the cipher
 * and hash helpers rely on.
 */
using System;
using System.Text;

namespace Obrotro.DeliveryServices.Security.Cryptography
{
  public static class Algorithms
  {
    /// <summary>
    /// Created once in the static constructor and shared by every caller of GetBytes and GetString.
    /// </summary>
    private static readonly Encoding Encoder;

    private static readonly Algorithm.Hash HashAlgorithm;

    private static readonly Algorithm.RandomGenerator Random;

    private static readonly Algorithm.AsymmetricCipher AsymmetricCipherAlogrithm;

    private static readonly Algorithm.SymmetricCipher SymmetricCipherAlgorithm;

    static Algorithms()
    {
      Encoder = new UTF8Encoding(false);
      HashAlgorithm = new Algorithm.Hash();
      Random = new Algorithm.RandomGenerator();
      AsymmetricCipherAlogrithm = new Algorithm.AsymmetricCipher();
      SymmetricCipherAlgorithm = new Algorithm.SymmetricCipher();
    }

    public static Algorithm.Hash Hash
    {
      get
      {
        return Algorithms.HashAlgorithm;
      }
    }

    public static Algorithm.RandomGenerator RandomNumberGenerator
    {
      get
      {
        return Algorithms.Random;
      }
    }

    public static Algorithm.AsymmetricCipher AsymmetricCipher
    {
      get
      {
        return Algorithms.AsymmetricCipherAlogrithm;
      }
    }

    public static Algorithm.SymmetricCipher SymmetricCipher
    {
      get
      {
        return Algorithms.SymmetricCipherAlgorithm;
      }
    }

    /// <summary>
    /// Called as value.GetBytes() by the cipher and hash helpers; GetString is its inverse for
    /// decrypted bytes.
    /// </summary>
    public static byte[] GetBytes(this string toConvert)
    {
      return Algorithms.Encoder.GetBytes(toConvert);
    }

    public static string GetString(this byte[] toConvert)
    {
      return Algorithms.Encoder.GetString(toConvert);
    }

    public static string GetBase64String(this byte[] toConvert)
    {
      return Convert.ToBase64String(toConvert);
    }

    public static byte[] FromBase64String(this string toConvert)
    {
      return Convert.FromBase64String(toConvert);
    }
  }
}
