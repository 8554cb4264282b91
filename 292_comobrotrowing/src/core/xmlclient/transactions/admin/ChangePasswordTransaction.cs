/*
 * Sends one change-password request built from the caller's password-based access token and the
 * new password, and turns the reply into either success or an exception. BuildRequest copies the
 * user name, domain and passwords into the request and adds a SHA-1 digest over them, each encoded
 * as UTF-16 little-endian. TransactImpl maps known admin error ids to TransactionStatusException
 * keys, passes error responses to the base error handler, and treats any other reply as bad
 * syntax.
 */
namespace com.obrotro.wing.core.xmlclient.transactions.admin
{
    using System;
    using com.obrotro.wing.util;
    using com.obrotro.wing.config;
    using com.obrotro.wing.core.xmlclient.transactions;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.core.xmlclient.util;
    using com.obrotro.xml.rt;
    using Private.XML_Protocols.xmlclient.transactions.admin;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.WingImpl.Adaptors;
    using System.Text;
    using System.Linq;
    using com.obrotro.authentication.tokens;

    /// <summary>
    /// Admin protocol transaction that changes a user's password.
    /// </summary>
    public class ChangePasswordTransaction : AdminProtocolTransaction
    {
        private const string HashType = "SHA-1";
        /// <summary>
        /// Maps the protocol's hash name to the name HashAlgorithm.Create expects, ignoring case;
        /// it has one entry, so any other name yields no hasher.
        /// </summary>
        private static readonly Dictionary<string, string> hashAlgorithmNameLookup = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase) { {HashType, "SHA1"}};

        /// <summary>
        /// Known error ids map to exception keys; an id not listed here is reported as bad syntax.
        /// </summary>
        private static readonly Dictionary<string, string> errorIdLookup = (new[] 
        { 
            new {ErrorId = AdminDtd.ErrorId_old_password_invalid, ExceptionKey = "ChangePasswordOldInvalid"},
            new {ErrorId = AdminDtd.ErrorId_new_password_invalid, ExceptionKey = "ChangePasswordNewInvalid"},
            new {ErrorId = AdminDtd.ErrorId_operation_failed, ExceptionKey = "ChangePasswordFailed"},
            new {ErrorId = AdminDtd.ErrorId_failed_consistency_check, ExceptionKey = "ChangePasswordConsistencyCheck"}
         })
        .ToDictionary(pair => pair.ErrorId, pair => pair.ExceptionKey);

        /// <summary>
        /// Little-endian UTF-16, for example 'ab' encodes to the bytes 61 00 62 00.
        /// </summary>
        private static readonly Encoding encoding = new UnicodeEncoding(false, false);

        private readonly AccessToken accessToken;
        private readonly string oldPassword;
        private readonly string newPassword;

        public ChangePasswordTransaction(IOConfig ioConfig,
                                       AccessToken accessToken,
                                       string oldPassword,
                                       string newPassword,
                                       MPSConnectionConfig connConfig)
            : base(ioConfig, connConfig)
        {
            this.accessToken = accessToken;
            this.oldPassword = oldPassword;
            this.newPassword = newPassword;
        }

        public ChangePasswordTransaction(IOConfig ioConfig,
                                           AccessToken accessToken,
                                           string oldPassword,
                                           string newPassword,
                                           string transport,
                                           string obrotroServer,
                                           int obrotroServerPort,
                                           string relayServer,
                                           int relayServerPort)
            : base(ioConfig, transport, obrotroServer, obrotroServerPort, relayServer, relayServerPort)
        {
            this.accessToken = accessToken;
            this.oldPassword = oldPassword;
            this.newPassword = newPassword;
        }

        /// <summary>
        /// Walks the response array up to its first null entry. A change-password response without
        /// an ErrorId is success, and the walk continues. With an ErrorId it throws either a
        /// TransactionStatusException carrying the mapped key and the raw id, or a WireException
        /// for an unknown id.
        /// </summary>
        override public void TransactImpl()
        {
            AdminProtocol.TRequestChangePassword request = BuildRequest();
            XmlMessage[] responseMessages = sendAndReceiveXmlMessage(request);

            for (int i = 0; responseMessages[i] != null; ++i)
            {
                XmlMessage rawResponse = responseMessages[i];

                if (rawResponse is AdminProtocol.TResponseChangePassword)
                {
                    AdminProtocol.TResponseChangePassword response = (AdminProtocol.TResponseChangePassword)rawResponse;

                    if (response.ErrorId != null)
                    {
                        WingTraceHelper.NetworkTracer.WriteError("ChangePasswordTransaction  - ResponseChangePassword error {0} received", response.ErrorId);

                        string exceptionKey = errorIdLookup.GetOrDefault(response.ErrorId);

                        if (exceptionKey != null)
                        {
                            throw new TransactionStatusException(exceptionKey)
                            {
                                XmlErrorId = response.ErrorId
                            };
                        }
                        throw new WireException(WireException.ErrorId_BadCharlotteSyntax);
                    }
                }
                else if (rawResponse is AdminProtocol.TResponseError)
                {
                    WingTraceHelper.NetworkTracer.WriteError("ChangePasswordTransaction - ResponseError received");
                    // Hands the error response to the base class, which builds error info from its
                    // ErrorId.
                    handleResponseError(rawResponse);
                }
                else
                {
                    WingTraceHelper.NetworkTracer.WriteError("ChangePasswordTransaction - unexpected response received");
                    throw new WireException(WireException.ErrorId_BadCharlotteSyntax);
                }
            }
        }

        /// <summary>
        /// Requires a PasswordBasedToken and throws CredentialsNeeded before anything is sent
        /// otherwise. The old password sent and hashed is the token's Password.
        /// </summary>
        private AdminProtocol.TRequestChangePassword BuildRequest()
        {
            AdminProtocol.TRequestChangePassword request = new AdminProtocol.TRequestChangePassword();

            PasswordBasedToken passwordBasedToken = accessToken as PasswordBasedToken;

            if (passwordBasedToken == null)
            {
                throw new InternalException(InternalException.ErrorId_CredentialsNeeded);
            }

            NFuseProtocol.TCredentials credentials = AccessTokenConverter.accessTokenToNFuseCredentials(accessToken);

            // The domain is copied into the admin protocol's own type, or left null when the
            // credentials have none.
            request.Domain =  credentials.Domain == null ? null : new AdminProtocol.TDomain
            {
                Domain = credentials.Domain.Domain,
                type = credentials.Domain.type
            };

            request.UserName = credentials.UserName;
            request.OldPassword = passwordBasedToken.Password;
            request.NewPassword = newPassword;

            request.Hash = new AdminProtocol.THash { type = HashType };

            // A missing domain, user name or password is hashed as an empty string, so that field
            // adds no bytes to the digest.
            string domain = request.Domain != null && request.Domain.Domain != null ? request.Domain.Domain : "";

            // The digest covers user name, domain, old password and new password in that order as
            // one byte stream; reordering the blocks changes it.
            byte[] hash = BuildHash(HashType, encoding.GetBytes(request.UserName ?? ""),
                                              encoding.GetBytes(domain),
                                              encoding.GetBytes(request.OldPassword ?? ""),
                                              encoding.GetBytes(request.NewPassword ?? ""));

            // The 20-byte SHA-1 digest is sent as text produced by ObrotroCodec.b64Encode.
            request.Hash.Hash = new string(ObrotroCodec.b64Encode(hash));

            return request;
        }

        /// <summary>
        /// Returns null for a name the lookup does not hold, which BuildHash turns into
        /// InternalException.
        /// </summary>
        private static HashAlgorithm CreateHashAlgorithmFromAdminProtocolName(string adminProtocolHashAlgorithmName)
        {
            string hashAlgorithmName;
            if (!hashAlgorithmNameLookup.TryGetValue(adminProtocolHashAlgorithmName, out hashAlgorithmName))
            {
                return null;
            }
            return HashAlgorithm.Create(hashAlgorithmName);
        }

        /// <summary>
        /// Hashes the blocks as if they were concatenated: all but the last go through
        /// TransformBlock and the last through TransformFinalBlock, so with a single block the loop
        /// does nothing. A null or empty block list throws ArgumentException. Any failure while
        /// hashing is traced and becomes InternalException.
        /// </summary>
        private static byte[] BuildHash(string hashAlgorithmName, params byte[][] dataBlocks)
        {
            if (dataBlocks == null || dataBlocks.Length == 0)
            {
                throw new ArgumentException("dataBlocks");
            }

            // A using block accepts a null hasher, and the null check inside reports it.
            using (HashAlgorithm hasher = CreateHashAlgorithmFromAdminProtocolName(hashAlgorithmName))
            {
                if (hasher == null)
                {
                    WingTraceHelper.NetworkTracer.WriteError("TransactImpl: unknown hash algorithm: {0}", hashAlgorithmName);
                    throw new InternalException(InternalException.ErrorId_InternalError);
                }

                try
                {
                    hasher.Initialize();

                    foreach (byte[] data in dataBlocks.Take(dataBlocks.Length - 1))
                    {
                        hasher.TransformBlock(data, 0, data.Length, data, 0);
                    }

                    byte[] lastBlock = dataBlocks.Last();

                    hasher.TransformFinalBlock(lastBlock, 0, lastBlock.Length);

                    return hasher.Hash;
                }
                catch (Exception ex)
                {
                    WingTraceHelper.NetworkTracer.WriteError("TransactImpl: exception={0}", ex);
                    throw new InternalException(InternalException.ErrorId_InternalError);
                }
            }
        }
    }

}
