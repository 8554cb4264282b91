/*
 * Keyed HMAC hashing, plus a sign-then-verify envelope for strings. The key is UTF-8 encoded once
 * in the constructor and applied to a new algorithm instance on every use. IntegrityProtect puts
 * the HMAC of a message in front of its UTF-8 bytes and Base64-encodes the lot. IntegrityVerify
 * splits that layout back apart, recomputes the HMAC over the message part, and hands back the
 * message only when both codes match.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
  public class Hmac
  {
    public const string CryptoConfigName = "ObrotroStoreFrontHMACAlgorithm";

    private static readonly Encoding Encoder = new UTF8Encoding(false);

    /// <summary>
    /// A null settings object passes a null key on, so it fails the key check below with
    /// ArgumentNullException.
    /// </summary>
    public Hmac(Configuration.Interfaces.IHmacSettings hmacSettings) : this(hmacSettings != null ? hmacSettings.Key : null) { }

    public Hmac(string key)
    {
      if (string.IsNullOrEmpty(key))
      {
        throw new ArgumentNullException("key");
      }

      this.Key = key;
      this.KeyBytes = Encoder.GetBytes(this.Key);
    }

    public string Key { get; private set; }
    private byte[] KeyBytes { get; set; }

    public HMAC Algorithm
    {
      get
      {
        // A CryptoConfig mapping for the name can substitute another HMAC; otherwise the CNG-based
        // HMAC-SHA256 is used. The key has to be set on each new instance.
        var value = CryptoConfig.CreateFromName(CryptoConfigName) as HMAC ?? new global::Security.Cryptography.HMACSHA256Cng();
        value.Key = this.KeyBytes;
        return value;
      }
    }

    public string GetHash(string valueToHash)
    {
      return Convert.ToBase64String(this.GetHashBytes(valueToHash));
    }

    public byte[] GetHashBytes(string valueToHash)
    {
      if (string.IsNullOrEmpty(valueToHash))
      {
        throw new ArgumentNullException("valueToHash");
      }

      using (var stream = new MemoryStream(Encoder.GetBytes(valueToHash)))
      using (var algorithm = this.Algorithm)
      {
        return algorithm.ComputeHash(stream);
      }
    }

    public string IntegrityProtect(string messageToBeSigned)
    {
      if (string.IsNullOrEmpty(messageToBeSigned))
      {
        throw new ArgumentNullException("messageToBeSigned");
      }

      using (var signed = new MemoryStream())
      {
        using (var messageStream = new MemoryStream(Encoder.GetBytes(messageToBeSigned)))
        {
          byte[] hashCode;
          using (var algorithm = this.Algorithm)
          {
            hashCode = algorithm.ComputeHash(messageStream);
          }

          // Computing the hash read the stream to its end, so it is rewound before the message
          // bytes are copied after the hash.
          messageStream.Position = 0L;
          // The output layout is hash followed by message. Example: with HMAC-SHA256 and message
          // "abc", 32 + 3 = 35 bytes, which Base64 turns into 48 characters.
          signed.Write(hashCode, 0, hashCode.Length);
          int read;
          var buffer = new byte[1024];
          do
          {
            read = messageStream.Read(buffer, 0, 1024);
            signed.Write(buffer, 0, read);
          }
          while (read > 0);
          messageStream.Close();
        }

        return Convert.ToBase64String(signed.ToArray());
      }
    }

    public bool IntegrityVerify(string signedMessage, out string originalMessage)
    {
      if (signedMessage == null)
      {
        throw new ArgumentNullException("signedMessage");
      }

      // Set before any return, so every false result leaves the out parameter empty.
      originalMessage = string.Empty;
      if (signedMessage.Length == 0)
      {
        return false;
      }

      byte[] signedBytes;
      try
      {
        signedBytes = Convert.FromBase64String(signedMessage);
      }
      catch (FormatException)
      {
        Diagnostics.Trace.Tracer.WriteWarning(string.Format("[HmacBase.Verify] Invalid signed message is not Base64: {0}", signedMessage));
        return false;
      }

      using (var algorithm = this.Algorithm)
      {
        // HashSize gives the length of the leading code, 32 bytes for HMAC-SHA256; a shorter input
        // fails the read check below.
        var givenHashCode = new byte[HashSize(algorithm)];
        byte[] calculatedCode;

        using (var signedStream = new MemoryStream(signedBytes))
        {
          try
          {
            int read = signedStream.Read(givenHashCode, 0, givenHashCode.Length);
            if (read != givenHashCode.Length)
            {
              return false;
            }
          }
          catch (Exception e)
          {
            Diagnostics.Trace.Tracer.WriteWarning(string.Format("HMAC Failed with error: {0}", e));
            return false;
          }

          // The stream now sits just past the code, so the HMAC covers only the message bytes,
          // which is what IntegrityProtect hashed.
          calculatedCode = algorithm.ComputeHash(signedStream);
          // Rewinds to the start of the message, since ComputeHash read to the end.
          signedStream.Position = givenHashCode.Length;
          using (var readStream = new StreamReader(signedStream))
          {
            originalMessage = readStream.ReadToEnd();
          }
        }

        bool areValid = HashEquals(calculatedCode, givenHashCode);

        if (!areValid)
        {
          // A message whose code does not match is never handed back.
          originalMessage = string.Empty;
        }

        return areValid;
      }
    }

    private static bool HashEquals(byte[] computedHash, byte[] storedHash)
    {
      byte difference = 0;
      for (uint i = 0; i < computedHash.Length; i++)
      {
        difference |= (byte)(computedHash[i] ^ storedHash[i]);
      }

      return difference == 0;
    }

    private static long HashSize(HMAC algorithm)
    {
      // HashSize is in bits, so 256 becomes 32 bytes.
      return algorithm.HashSize / 8;
    }
  }
}
