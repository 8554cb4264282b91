namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Xml;
  using System.Xml.Serialization;
  using static Diagnostics.Trace;
  using Interfaces;
  using Properties;

  /// <summary>
  /// Xml Serializable ClaimsPrincipal.
  /// </summary>
  /// <remarks>
  /// This class is implemented for Xml serialization.
  /// </remarks>
  [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
  public class Principal
  {
    /// <summary>
    /// Read and Write both pass this namespace to XmlSerializer, so documents using any other
    /// namespace will not deserialize.
    /// </summary>
    public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/claimsprincipal";
    public const string RootElementName = "claimsPrincipal";
    public const string IdentityElementName = "identity";
    public const string ClaimsElementName = "claims";
    public const string ClaimElementName = "claim";
    public const string ContentType = "application/vnd.obrotro.claimsidentity+xml";

    /// <summary>
    /// Initializes a new instance of the <see cref="Principal"/> class.
    /// </summary>
    public Principal()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Principal"/> class.
    /// </summary>
    /// <param name="claimsPrincipal">The ClaimsPrincipal from which to create the ClaimsPrincipal.</param>
    public Principal(IClaimsPrincipal claimsPrincipal)
    {
      // The exception reports the root element name as the parameter name.
      if (claimsPrincipal == null)
      {
        throw new ArgumentNullException(RootElementName);
      }

      this.Identity = new Identity()
      {
        AuthMethod = claimsPrincipal.AuthenticationType,
        IsAuthenticated = claimsPrincipal.IsAuthenticated,
        Name = claimsPrincipal.Name
      };

      // As with claim properties, null or empty claims become an empty list so Claims is never
      // null here.
      if ((claimsPrincipal.Claims != null) && (claimsPrincipal.Claims.Count > 0))
      {
        var claims = new System.Collections.Generic.List<Claim>(claimsPrincipal.Claims.Count);
        foreach (var thisClaim in claimsPrincipal.Claims)
        {
          // Throws ArgumentNullException if any source claim is null.
          claims.Add(new Claim(thisClaim));
        }

        this.Claims = claims;
      }
      else
      {
        this.Claims = new System.Collections.Generic.List<Claim>();
      }
    }

    /// <summary>
    /// Gets the Content Encoding.
    /// </summary>
    public static readonly Encoding ContentEncoding = new UTF8Encoding(false);
   
    /// <summary>
    /// Gets or sets the identity associated with the Principal.
    /// </summary>
    [XmlElement(ElementName = IdentityElementName, IsNullable = false)]
    public Identity Identity { get; set; }

    /// <summary>
    /// Gets or sets the claims associated with the Principal.
    /// </summary>
    [XmlArray(ElementName = ClaimsElementName, IsNullable = false)]
    [XmlArrayItem(ElementName = ClaimElementName)]
    public System.Collections.Generic.List<Claim> Claims { get; set; }

    /// <summary>
    /// Gets a value indicating whether the Principal is valid.
    /// </summary>
    public bool IsValid()
    {
      return this.Identity != null && this.Identity.IsValid();
    }

    /// <summary>
    /// Reads a ClaimsPrincipal from a stream.
    /// </summary>
    /// <param name="stream">The stream from which to read the ClaimsPrincipal.</param>
    /// <returns>The ClaimsPrincipal.</returns>
    /// <exception cref="ArgumentNullException">Thrown if the stream is null.</exception>
    /// <exception cref="FormatException">Thrown if the stream cannot be read due to a format issue.</exception>
    /// <exception cref="ClaimsPrincipalXmlException">Thrown with any error raised from deserialization of the xml.</exception>
    public static Principal Read(Stream stream)
    {
      // Only InvalidOperationException, which XmlSerializer uses for malformed or mismatched XML,
      // is wrapped; other exceptions pass through unchanged.
      try
      {
        var serializer = new XmlSerializer(typeof(Principal), Namespace);
        // Decodes as UTF-8 without a byte order mark to match what Write produces.
        var textReader = new StreamReader(stream, Principal.ContentEncoding);
        // Prohibiting DTDs and clearing the resolver stops the document from pulling in external
        // entities or files.
        var reader = new XmlTextReader(textReader)
        {
          WhitespaceHandling = WhitespaceHandling.None,
          DtdProcessing = DtdProcessing.Prohibit,
          XmlResolver = null
        };
        var principal = serializer.Deserialize(reader) as Principal;

        // A document that parses but lacks an identity name or auth method is rejected like a
        // malformed one.
        if (principal == null || !principal.IsValid())
        {
          throw new ClaimsPrincipalXmlException(Resources.InvalidPrincipal, null);
        }

        return principal;
      }
      catch (InvalidOperationException e)
      {
        Tracer.WriteError("ClaimsPrincipal.Read() Serialization Error: {0}", e);
        throw new ClaimsPrincipalXmlException(Resources.XmlReadError, e);
      }
    }

    /// <summary>
    /// Writes the principal to a stream.
    /// </summary>
    /// <param name="stream">The stream to which to write the Principal.</param>
    /// <exception cref="ClaimsPrincipalXmlException">Thrown if the serialization encounters an error.</exception>
    public void Write(Stream stream)
    {
      // Validated before any bytes are written, so an invalid principal never leaves a partial
      // document on the stream.
      if (!this.IsValid())
      {
        throw new ClaimsPrincipalXmlException(Resources.InvalidPrincipal, null);
      }

      try
      {
        var theNamespaces = new XmlSerializerNamespaces();
        // Mapping the empty prefix to the namespace makes it the default namespace, so elements
        // are written without a prefix.
        theNamespaces.Add(string.Empty, Namespace);

        var serializer = new XmlSerializer(typeof(Principal), Namespace);
        // The writer is neither flushed nor disposed, so the caller's stream stays open.
        var writer = new XmlTextWriter(stream, Principal.ContentEncoding);
        serializer.Serialize(writer, this, theNamespaces);
      }
      catch (Exception e)
      {
        Tracer.WriteError("ClaimsPrincipal.Write() Serialization Error: {0}", e);
        // Every failure is wrapped here, unlike Read, and the read-error message is used.
        throw new ClaimsPrincipalXmlException(Resources.XmlReadError, e);
      }
    }
  }
}
