/*
 * RSA encryption and decryption with OAEP padding, taking the key either from an X509 certificate
 * or from an RSACryptoServiceProvider. The certificate and string overloads check their arguments
 * and pull out the RSA key. They then hand off to the provider-based Encrypt or Decrypt, which do
 * the actual work. String overloads turn text into UTF-8 bytes through the Algorithms extension
 * methods and carry ciphertext as Base64, so DecryptString expects exactly what EncryptString
 * produced.
 */
using static Obrotro.DeliveryServices.Security.Diagnostics.Trace;
using Obrotro.DeliveryServices.Security.Properties;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
  public class AsymmetricCipher
  {
    /// <summary>
    /// Each get builds a separate provider, so two reads never return the same instance and the
    /// caller owns disposal of what it receives.
    /// </summary>
    public RSACryptoServiceProvider Algorithm
    {
      get
      {
        return new RSACryptoServiceProvider();
      }
    }

    public string EncryptString(string toEncrypt, X509Certificate2 certificate)
    {
      // An empty string is rejected as well as null, so an empty plaintext cannot go through this
      // overload.
      if (string.IsNullOrEmpty(toEncrypt))
      {
        throw new ArgumentNullException(nameof(toEncrypt));
      }

      if (certificate == null)
      {
        throw new ArgumentNullException(nameof(certificate));
      }

      // Only the public key is needed here; a certificate whose key is not an
      // RSACryptoServiceProvider yields null, which is reported as out of range rather than as
      // null.
      var publicKey = certificate.PublicKey.Key as RSACryptoServiceProvider;
      if (publicKey == null)
      {
        throw new ArgumentOutOfRangeException(nameof(certificate), Resources.OnlyRSASupported);
      }

      // The ciphertext bytes are Base64-encoded so the result can travel as text.
      return Convert.ToBase64String(this.Encrypt(toEncrypt.GetBytes(), publicKey));
    }

    public byte[] Encrypt(byte[] toEncrypt, X509Certificate2 certificate)
    {
      if (toEncrypt == null)
      {
        throw new ArgumentNullException(nameof(toEncrypt));
      }

      if (certificate == null)
      {
        throw new ArgumentNullException(nameof(certificate));
      }

      var publicKey = certificate.PublicKey.Key as RSACryptoServiceProvider;
      if (publicKey == null)
      {
        throw new ArgumentOutOfRangeException(nameof(certificate), Resources.OnlyRSASupported);
      }

      return this.Encrypt(toEncrypt, publicKey);
    }

    public string EncryptString(string toEncrypt, RSACryptoServiceProvider encipherCsp)
    {
      if (string.IsNullOrEmpty(toEncrypt))
      {
        throw new ArgumentNullException(nameof(toEncrypt));
      }

      if (encipherCsp == null)
      {
        throw new ArgumentNullException(nameof(encipherCsp));
      }

      return Convert.ToBase64String(this.Encrypt(toEncrypt.GetBytes(), encipherCsp));
    }

    public byte[] Encrypt(byte[] toEncrypt, RSACryptoServiceProvider encipherCsp)
    {
      if (toEncrypt == null)
      {
        throw new ArgumentNullException(nameof(toEncrypt));
      }

      if (encipherCsp == null)
      {
        throw new ArgumentNullException(nameof(encipherCsp));
      }

      // Locking on the provider serializes calls that share one provider instance across threads.
      lock (encipherCsp)
      {
        // The true argument selects OAEP padding; Decrypt must use the same setting to recover the
        // data.
        return encipherCsp.Encrypt(toEncrypt, true);
      }
    }

    public string DecryptString(string toDecrypt, X509Certificate2 certificate)
    {
      if (string.IsNullOrEmpty(toDecrypt))
      {
        throw new ArgumentNullException(nameof(toDecrypt));
      }

      if (certificate == null)
      {
        throw new ArgumentNullException(nameof(certificate));
      }

      // GetPrivateKey returns null rather than throwing when the certificate lacks a usable RSA
      // private key, and that null is turned into an ArgumentOutOfRangeException here.
      var privateKey = AsymmetricCipher.GetPrivateKey(certificate);
      if (privateKey == null)
      {
          throw new ArgumentOutOfRangeException(nameof(certificate));
      }

      // Reverses EncryptString: Base64-decode, decrypt with OAEP, then read the bytes as UTF-8.
      return this.Decrypt(Convert.FromBase64String(toDecrypt), privateKey).GetString();
    }

    public byte[] Decrypt(byte[] toDecrypt, X509Certificate2 certificate)
    {
      if (toDecrypt == null)
      {
        throw new ArgumentNullException(nameof(toDecrypt));
      }

      if (certificate == null)
      {
        throw new ArgumentNullException(nameof(certificate));
      }

      var privateKey = AsymmetricCipher.GetPrivateKey(certificate);
      if (privateKey == null)
      {
          throw new ArgumentOutOfRangeException(nameof(certificate));
      }

      return this.Decrypt(toDecrypt, privateKey);
    }

    public string DecryptString(string toDecrypt, RSACryptoServiceProvider decipherCsp)
    {
      if (string.IsNullOrEmpty(toDecrypt))
      {
        throw new ArgumentNullException(nameof(toDecrypt));
      }

      if (decipherCsp == null)
      {
        throw new ArgumentNullException(nameof(decipherCsp));
      }

      return this.Decrypt(Convert.FromBase64String(toDecrypt), decipherCsp).GetString();
    }

    public byte[] Decrypt(byte[] toDecrypt, RSACryptoServiceProvider decipherCsp)
    {
      if (toDecrypt == null)
      {
        throw new ArgumentNullException(nameof(toDecrypt));
      }

      if (decipherCsp == null)
      {
        throw new ArgumentNullException(nameof(decipherCsp));
      }

      lock (decipherCsp)
      {
        return decipherCsp.Decrypt(toDecrypt, true);
      }
    }

    /// <summary>
    /// Collapses every failure to null: no certificate, no private key, a non-RSA key (traced), or
    /// an exception while reading the key (traced with the certificate's friendly name). Callers
    /// check for null.
    /// </summary>
    private static RSACryptoServiceProvider GetPrivateKey(X509Certificate2 certificate)
    {
      if ((certificate == null) || !certificate.HasPrivateKey)
      {
        return null;
      }

      try
      {
        var privateKey = certificate.PrivateKey as RSACryptoServiceProvider;
        if (privateKey == null)
        {
          Tracer.WriteError(Resources.OnlyRSASupported);
        }

        return privateKey;
      }
      catch (Exception e)
      {
        Tracer.WriteError("Error accessing private key of certificate: {0}\r\n{1}", certificate.FriendlyName, e);
      }

      return null;
    }
  }
}
