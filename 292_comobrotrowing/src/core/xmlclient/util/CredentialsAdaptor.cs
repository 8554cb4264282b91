/*
 * Holds credential fields in one protocol-neutral shape so NFuse, PNAgent and MachineControl
 * credential objects can be converted into one another. Each constructor copies one protocol's
 * credential object into the properties, and each getter builds a fresh object of one protocol
 * type from them, so a typical path is to construct from one protocol and call another protocol's
 * getter. Domain and password sub-objects are copied only when present and rebuilt only when
 * Domain or Password is non-null. The PNAgent path carries neither LinkAuthenticated nor IDs in
 * either direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Credentials adaptor  is used for different protocol constructors aimed at consolidating code
    /// this should improve code maintainability as new protocol types will be used in the future.
    /// </summary>
    public class CredentialsAdaptor
    {
        #region Constructors

        /// <summary>
        /// Every other constructor chains here, so IdList is never null and AddId and the getters
        /// can use it without a check.
        /// </summary>
        public CredentialsAdaptor()
        {
            IdList = new List<ID>();
        }

        /// <summary>
        /// Copies an NFuse credential, and creds must not be null. A null Domain or Password object
        /// leaves Domain/DomainType or Password/PasswordEncoding null, which the getters then treat
        /// as absent.
        /// </summary>
        public CredentialsAdaptor(NFuseProtocol.TCredentials creds) : this()
        {
            AnonymousUser = creds.AnonymousUser;
            Username = creds.UserName;
            if (creds.Domain != null)
            {
                Domain = creds.Domain.Domain;
                DomainType = creds.Domain.type;
            }
            LinkAuthenticated = creds.LinkAuthenticated;
            if (creds.Password != null)
            {
                Password = creds.Password.Password;
                PasswordEncoding = creds.Password.encoding;
            }

            // IDs are appended in source order, and a null ID array leaves IdList empty rather
            // than null.
            if (creds.ID != null)
            {
                foreach (NFuseProtocol.TID tid in creds.ID)
                {
                    IdList.Add(new ID{Type = tid.type, Value = tid.ID});
                }
            }
        }

        /// <summary>
        /// Unlike the other two sources, this sets no LinkAuthenticated and no IDs, so those stay
        /// null and empty.
        /// </summary>
        public CredentialsAdaptor(PNAgentProtocol.TCredentials creds) : this()
        {
            AnonymousUser = creds.AnonymousUser;
            Username = creds.UserName;
            if (creds.Domain != null)
            {
                Domain = creds.Domain.Domain;
                DomainType = creds.Domain.type;
            }
            if (creds.Password != null)
            {
                Password = creds.Password.Password;
                PasswordEncoding = creds.Password.encoding;
            }
        }

        /// <summary>
        /// Mirrors the NFuse constructor field for field, using the MachineControl types.
        /// </summary>
        public CredentialsAdaptor(MachineControlProtocol.TCredentials creds)
            : this()
        {
            AnonymousUser = creds.AnonymousUser;
            Username = creds.UserName;
            if (creds.Domain != null)
            {
                Domain = creds.Domain.Domain;
                DomainType = creds.Domain.type;
            }
            LinkAuthenticated = creds.LinkAuthenticated;
            if (creds.Password != null)
            {
                Password = creds.Password.Password;
                PasswordEncoding = creds.Password.encoding;
            }

            if (creds.ID != null)
            {
                foreach (MachineControlProtocol.TID tid in creds.ID)
                {
                    IdList.Add(new ID { Type = tid.type, Value = tid.ID });
                }
            }
        }
        #endregion
        #region properties

        public string AnonymousUser { get; set; }

        public string Username { get; set; }

        public string Domain { get; set; }

        public string DomainType { get; set; }

        public string LinkAuthenticated { get; set; }

        public string Password { get; set; }

        public string PasswordEncoding { get; set; }

        /// <summary>
        /// Only the list reference is read-only, so callers can still add or remove entries
        /// directly as well as through AddId.
        /// </summary>
        public List<ID> IdList { get; private set;}
        #endregion

        #region public Methods

        /// <summary>
        /// Appends without a duplicate check, so the same type and value added twice yields two
        /// entries in any ID array built later.
        /// </summary>
        public void AddId(string type, string value)
        {
            IdList.Add(new ID { Type = type, Value = value });
        }

        public NFuseProtocol.TCredentials getNFuseCredentials()
        {
            NFuseProtocol.TCredentials creds = new NFuseProtocol.TCredentials {AnonymousUser = AnonymousUser};
            // DomainType is written only together with Domain, so a DomainType set while Domain is
            // null is dropped; PasswordEncoding is handled the same way with Password.
            if (Domain != null)
            {
                creds.Domain = new NFuseProtocol.TDomain {Domain = Domain, type = DomainType};
            }
            creds.LinkAuthenticated = LinkAuthenticated;
            if (Password != null)
            {
                creds.Password = new NFuseProtocol.TPassword {Password = Password, encoding = PasswordEncoding};
            }
            creds.UserName = Username;
            // An empty IdList leaves creds.ID unset rather than assigning an empty array; two
            // entries give two TIDs in list order.
            if (IdList.Count > 0)
                creds.ID =
                    IdList.Select(id => new NFuseProtocol.TID
                                            {
                                                type = id.Type, 
                                                ID = id.Value
                                            }).ToArray();
            return creds;
        }

        /// <summary>
        /// Ignores LinkAuthenticated and IdList, so IDs added with AddId are lost on this path.
        /// </summary>
        public PNAgentProtocol.TCredentials getPNAgentCredentials()
        {
            PNAgentProtocol.TCredentials creds = new PNAgentProtocol.TCredentials { AnonymousUser = AnonymousUser };
            if (Domain != null)
            {
                creds.Domain = new PNAgentProtocol.TDomain { Domain = Domain, type = DomainType };
            }
            if (Password != null)
            {
                creds.Password = new PNAgentProtocol.TPassword { Password = Password, encoding = PasswordEncoding };
            }
            creds.UserName = Username;
            return creds;
        }

        /// <summary>
        /// Same mapping as getNFuseCredentials, into the MachineControl types.
        /// </summary>
        public MachineControlProtocol.TCredentials getMachineControlCredentials()
        {
            MachineControlProtocol.TCredentials creds = new MachineControlProtocol.TCredentials { AnonymousUser = AnonymousUser };
            if (Domain != null)
            {
                creds.Domain = new MachineControlProtocol.TDomain { Domain = Domain, type = DomainType };
            }
            creds.LinkAuthenticated = LinkAuthenticated;
            if (Password != null)
            {
                creds.Password = new MachineControlProtocol.TPassword { Password = Password, encoding = PasswordEncoding };
            }
            creds.UserName = Username;
            
            if (IdList.Count > 0)
                creds.ID =
                    IdList.Select(id => new MachineControlProtocol.TID
                    {
                        type = id.Type,
                        ID = id.Value
                    }).ToArray();
            return creds;
        }
        #endregion

    }
}
