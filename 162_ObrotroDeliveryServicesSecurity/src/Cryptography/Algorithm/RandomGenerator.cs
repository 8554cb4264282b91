/*
 * Produces cryptographic random bytes, Base64 random strings, and uniformly distributed integers
 * in a half-open range. Each fill gets a new generator from the Algorithm property and disposes it
 * in a finally block. Next draws four bytes at a time and redraws samples that would bias the
 * modulo.
 */
using System;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
  public class RandomGenerator
  {
    public const string CryptoConfigName = "ObrotroStoreFrontRNG";

    private const ulong fullRange = uint.MaxValue;

    public RandomNumberGenerator Algorithm
    {
      get
      {
        // A CryptoConfig mapping registered for the name takes precedence over the default
        // provider.
        return CryptoConfig.CreateFromName(CryptoConfigName) as RandomNumberGenerator ?? new RNGCryptoServiceProvider();
      }
    }

    public string GetRandomString(int numberOfRandomBytes)
    {
      return Convert.ToBase64String(this.GetRandomBytes(numberOfRandomBytes));
    }

    public byte[] GetRandomBytes(int numberOfRandomBytes, bool onlyNonZero = false)
    {
      if (numberOfRandomBytes < 0)
      {
        throw new ArgumentOutOfRangeException(nameof(numberOfRandomBytes));
      }

      byte[] randomBytes = new byte[numberOfRandomBytes];
      this.FillRandomBytes(randomBytes, onlyNonZero);
      return randomBytes;
    }

    public void FillRandomBytes(byte[] buffer, bool onlyNonZero = false)
    {
      var algorithm = this.Algorithm;
      try
      {
        if (onlyNonZero)
        {
          algorithm.GetNonZeroBytes(buffer);
        }
        else
        {
          algorithm.GetBytes(buffer);
        }
      }
      finally
      {
          RandomGenerator.DisposeAlgorithm(algorithm);
      }
    }

    public int Next(int minimum, int maximum)
    {
      if (maximum <= minimum)
      {
          throw new ArgumentOutOfRangeException(nameof(minimum));
      }

      // Unchecked ulong arithmetic gives the true width even for negative bounds: minimum -5 and
      // maximum 5 yield 10.
      ulong range = (ulong)maximum - (ulong)minimum;
      uint sample;
      do
      {
        sample = BitConverter.ToUInt32(this.GetRandomBytes(4), 0);
      }
      while (!IsValidRandom(sample, range));
      // The result lies in [minimum, maximum); maximum itself is never returned.
      return (int)(minimum + (long)(sample % range));
    }

    private static bool IsValidRandom(uint random, ulong range)
    {
      // Accepts only samples below the largest multiple of range not above uint.MaxValue, so every
      // remainder is equally likely. For range 10 the limit is 4294967290, and the six samples
      // from there up are redrawn.
      return random < range * (fullRange / range);
    }

    /// <summary>
    /// Null or non-disposable objects are ignored.
    /// </summary>
    public static void DisposeAlgorithm(object toBeDisposedOf)
    {
      if (toBeDisposedOf == null)
      {
        return;
      }

      var disposable = toBeDisposedOf as IDisposable;
      if (disposable != null)
      {
        disposable.Dispose();
      }
    }
  }
}
