/*
 * Base for tokens whose secret is a password held as a char array: subclasses fill password in
 * their constructors, callers may replace it with setSecret, and destroy zeroes and drops it. A
 * null password marks the token as destroyed, so checkState guards reads. For serialization the
 * password is stored only in the encoded short form from PasswordUtilities and decoded again in
 * the protected deserialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace com.obrotro.authentication.tokens
{
    public abstract class ChangeablePasswordBasedAccessToken : ChangeableSecretToken, PasswordBasedToken, ISerializable
    {
        protected char[] password;

        public void destroy()
        {
            // The characters are overwritten before the reference is dropped; a second call finds
            // password null and throws NullReferenceException.
            int count = password.Length;
            for (int i = 0; i < count; ++i)
                password[i] = '\0';

            password = null;
        }

        protected ChangeablePasswordBasedAccessToken()
        {
        }

        public void setSecret(string value)
        {
            checkState();

            if (value == null)
                throw new ArgumentException("Password must be non-null");

            // Setting a new secret clears any earlier ExpirePassword mark.
            HasPasswordExpired = false;

            password = value.ToCharArray();
        }

        public string Password
        {
            get
            {
                checkState();
                return new String(password);
            }

        }

        public bool HasPasswordExpired
        {
            get;
            private set;
        }

        public void ExpirePassword()
        {
            HasPasswordExpired = true;
        }

        public bool UsesTicketing
        {
            get
            {
                return true;
            }
        }

        public abstract string UserIdentity { get; }
        public abstract string ShortUserName { get; }
        public abstract AccountIdentity AccountIdentity { get; }

        protected void checkState()
        {
            if (password == null)
                throw new InvalidOperationException("Method called on destroyed credentials");
        }


        protected ChangeablePasswordBasedAccessToken(SerializationInfo info, StreamingContext context)
        {
            // Reads the same two keys that GetObjectData writes; subclasses chain here before
            // reading their own fields.
            HasPasswordExpired = info.GetBoolean("passwordExpired");
            short[] ba = (short[])info.GetValue("password", typeof(short[]));
            this.password = PasswordUtilities.unobfuscate(ba);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            checkState();
            info.AddValue("passwordExpired", this.HasPasswordExpired);
            info.AddValue("password", PasswordUtilities.obfuscate(password));
        }
    }
}
