namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Web.Mvc;

    /// <summary>
    /// This filter supports the "Accept-Encoding" and 
    /// "Content-Encoding" HTTP headers and applies the specified
    /// algorithms against the request and/or the response.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class EncodingFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Constant for the "Accept-Encoding" header
        /// </summary>
        private const string AcceptEncodingHeader = "Accept-Encoding";

        /// <summary>
        /// Constant for the "Content-Encoding" header
        /// </summary>
        private const string ContentEncodingHeader = "Content-Encoding";

        /// <summary>
        /// Help class representing 
        /// a simple Dictionary for handling encoding and 
        /// decoding streams.
        /// </summary>
        protected class EncodingAlgorithm
        {
            /// <summary>
            /// Signature for function taking in a stream and
            /// returning a stream.
            /// </summary>
            /// <param name="stream">
            /// Stream to wrap.
            /// </param>
            /// <returns>
            /// A Stream.
            /// </returns>
            public delegate Stream StreamWrapper(Stream stream);

            /// <summary>
            /// Gets or sets the algorithm it supports.
            /// </summary>
            public string EncodingName { get; set; }

            /// <summary>
            /// Gets or sets the stream wrapper for encoding.
            /// </summary>
            public StreamWrapper ApplyEncoding { get; set; }

            /// <summary>
            /// Gets or sets the stream wrapper for decoding.
            /// </summary>
            public StreamWrapper ApplyDecoding { get; set; }

            /// <summary>
            /// Whether this Encoding supports an encoding.
            /// </summary>
            /// <param name="encoding">The encoding type</param>
            /// <returns>If the encoding type is supported.</returns>
            public bool SupportsEncoding(string encoding)
            {
                // Encodings are case insensitive: http://www.ietf.org/rfc/rfc2047.txt
                return (encoding != null) && encoding.Equals(EncodingName, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// A list of the available compression algorithms.
        /// </summary>
        private static readonly List<EncodingAlgorithm> compressionAlgorithms = new List<EncodingAlgorithm>
        {
            new EncodingAlgorithm 
            { 
                // See: http://www.w3.org/Protocols/rfc1945/rfc1945 for supported encoding method tokens
                EncodingName = "gzip", 
                ApplyEncoding = x => new GZipStream(x, CompressionMode.Compress), 
                ApplyDecoding = x => new GZipStream(x, CompressionMode.Decompress)
            },
            new EncodingAlgorithm
            { 
                EncodingName = "deflate", 
                ApplyEncoding = x => new DeflateStream(x, CompressionMode.Compress), 
                ApplyDecoding = x => new DeflateStream(x, CompressionMode.Decompress)
            }
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingFilterAttribute"/> class.
        /// </summary>
        public EncodingFilterAttribute()
        {
            // Decides whether request stream gets modified or not
            DecodeRequests = true;

            // Decides whether response stream gets modified or not
            EncodeResponses = true;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the Action shoud decode requests.
        /// </summary>
        /// <remarks>
        /// If DecodeRequests is false, then the request should be in a format assumes as the native format.
        /// </remarks>
        public bool DecodeRequests { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Action should encode responses.
        /// </summary>
        /// <remarks>
        /// If EncodeResponses is false, the response does not get encoded and the native format should be assumed.
        /// 
        /// Note that if a non-encoded format is asked by the client, it will not be encoded.
        /// </remarks>
        public bool EncodeResponses { get; set; }
        
        /// <summary>
        /// Fires before the action occurs.
        /// 
        /// Used to register the capability and apply the stream wrapper.
        /// </summary>
        /// <param name="filterContext">
        /// Filter context from MVC.
        /// </param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var request = filterContext.HttpContext.Request;
            // The request is decoded only when Content-Encoding names one supported algorithm;
            // otherwise the body is read unchanged.
            if (DecodeRequests)
            {
                // The header should contain a single value and not 
                // a comma seperated list - but all entries will only check
                // the first item.
                var requestEncoding = FindEncodingAlgorithm(request.Headers[ContentEncodingHeader]);
                if (requestEncoding != null)
                {
                    // Wrapping request.Filter makes the action read the decompressed body
                    // transparently.
                    request.Filter = requestEncoding.ApplyDecoding(request.Filter);
                }
            }

            // If no accepted encoding matches, the response is sent uncompressed and no
            // Content-Encoding header is added.
            if (EncodeResponses)
            {
                // Encodings are parsed in order of presence in the 
                // comma seperated list.
                // The format is defined at: http://www.w3.org/Protocols/rfc2616/rfc2616-sec14.html
                var responseEncoding = FindEncodingAlgorithm(
                    ParseEncodings(request.Headers[AcceptEncodingHeader]));
                // The pick follows the order of compressionAlgorithms, not the client's order:
                // "deflate, gzip" still selects gzip.
                if (responseEncoding != null)
                {
                    var response = filterContext.HttpContext.Response;
                    // The header has to name the algorithm the filter applies, or the client will
                    // fail to decode the body.
                    response.AppendHeader(
                        ContentEncodingHeader,
                        responseEncoding.EncodingName);
                    // The response filter compresses the body as it is written.
                    response.Filter = responseEncoding.ApplyEncoding(response.Filter);
                }
            }
        }

        /// <summary>
        /// Parses the encodings value into a list of encodings.
        /// </summary>
        /// <param name="encodingValue">The string to parse.</param>
        /// <returns>A list of encodings.</returns>
        private static List<string> ParseEncodings(string encodingValue)
        {
            // Handle nulls by defaulting the accepted encoding to ""
            var encodings = (encodingValue ?? "")
                .Split(',');

            // There can be subtle parameters to HTTP headers - generally
            // all whitespace is insignificant so trimming is safe.
            return encodings.Select(str => str.Trim()).ToList();
        }

        /// <summary>
        /// Finds the Encoding Algorithm supporting the one of the encodings;
        /// </summary>
        /// <param name="encodings">Collection of encodings to find a compression algorithm for.</param>
        /// <returns>Finds the first encoding algorithm that supports the encoding.</returns>
        protected static EncodingAlgorithm FindEncodingAlgorithm(IEnumerable<string> encodings)
        {
            // Count() enumerates the whole sequence just to test for emptiness.
            if (encodings == null || encodings.Count() == 0)
            {
                return null;
            }

            // Quality values such as "gzip;q=0" are not stripped, so that entry never matches
            // "gzip" and is skipped.
            return compressionAlgorithms.FirstOrDefault(
                alg => encodings.Any(enc => alg.SupportsEncoding(enc)));
        }

        /// <summary>
        /// Finds the Encoding Algorithm supporting the one of the encodings.
        /// </summary>
        /// <param name="encoding">Encoding to find a compression algorithm for.</param>
        /// <returns>Finds the first encoding algorithm that supports the encoding.</returns>
        protected static EncodingAlgorithm FindEncodingAlgorithm(string encoding)
        {
            // A null header means the request has no Content-Encoding, so no decoding is applied.
            if (encoding == null)
            {
                return null;
            }

            return compressionAlgorithms.FirstOrDefault(
                alg => alg.SupportsEncoding(encoding));
        }
    }
}
