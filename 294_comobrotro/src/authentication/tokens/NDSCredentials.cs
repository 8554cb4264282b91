using System;
using System.Runtime.Serialization;

namespace com.obrotro.authentication.tokens {

    /// <summary>
    /// NDS credentials made from a dotted name and a tree; the password is kept as a char array.
    /// </summary>
    [Serializable]
    public class NDSCredentials : ChangeablePasswordBasedAccessToken, ISerializable {



		/// <param name="user"> User portion on the NDS name. Must not contain '.' characters.</param>
		/// <param name="context"> Context portion of the NDS name.</param> 
		/// <param name="tree"> NDS Tree to authenticate against.</param>
		/// <param name="password"> User's password</param>
		/// <exception cref="ArgumentNullException"> <p> if user, context or password is null </p>
		///<p> if tree is null or empty </p></exception>
		/// <exception cref="ArgumentException">if user contains '.'' characters </exception>
		public NDSCredentials(string user, string context, string tree, string password) {
			// An empty user also throws ArgumentNullException, not ArgumentException.
			if(string.IsNullOrEmpty(user)) {
				throw new ArgumentNullException("user");
			}
			if(user.IndexOf(".") >= 0) {
				throw new ArgumentException("user must not contain '.' characters", "user");
			}
			if(context == null) {
				throw new ArgumentNullException("context");
			}
			if(string.IsNullOrEmpty(tree)) {
				throw new ArgumentNullException("tree");
			}
			if(password == null) {
				throw new ArgumentNullException("password");
			}

			// Example: user "bob" with context ".o=sec" gives ".bob.o=sec", with "o=sec" gives
			// "bob.o=sec", and with "" gives "bob".
			if (context.StartsWith(".")) {
				name = "." + user + context;
			} else if (context.Length > 0) {
				name = user + "." + context;
			} else {
				name = user;
			}
			
			this.tree = tree;
			this.password = password.ToCharArray();
		}

		/// <param name="name"> must be non-null and non-empty</param>
		/// <param name="tree"> NDS Tree to authenticate against. Must be non-null and non-empty</param>
		/// <param name="password"> User's password. Must be non-null </param>
		/// <exception cref="ArgumentException">
		/// <p> if name is null or empty </p>
		/// <p> if tree is null or empty </p>
		/// <p> if password is null </p>
		/// </exception>
		public NDSCredentials(string name, string tree, string password)
		{
			// Unlike the other constructor, all invalid input here throws ArgumentException, and
			// the name is not checked for dots.
			if(string.IsNullOrEmpty(name)) {
				throw new ArgumentException("name must be non-null and non-empty");
			}
			if(string.IsNullOrEmpty(tree)) {
				throw new ArgumentException("tree must be non-null and non-empty");
			}
			if(password == null) {
				throw new ArgumentException("password must be non-null");
			}

			this.name = name;
			this.tree = tree;
			this.password = password.ToCharArray();
		}



        public override string UserIdentity {
            get {
                checkState();
                return Name + '(' + tree + ')';
            }
        }

        public override string ShortUserName {
            get {
                checkState();
                // A leading dot is skipped: ".bob.o=sec" gives "bob", and "bob" with no dot gives
                // "bob".
                int startSkip = 0;
                if (Name.StartsWith(".")) {
                    startSkip = 1;
                }
                int endIndex = Name.IndexOf('.', startSkip);
                if(endIndex >= 0) {
                    return Name.Substring(startSkip, endIndex-startSkip);
                } else {
                    return Name.Substring(startSkip);
                }
            }
        }

        public override AccountIdentity AccountIdentity {
            get {
                // This does not call checkState, so it still works after destroy.
                return new AccountIdentity(Name, tree, AccountIdentity.TYPE_NDS);
            }
        }

        public string Name {
            get {
                return name;
            }
        }

		/// <returns>Returns the context portion of the name. Ex: ".o=security"</returns>
        public String getContext() {
            String context = "";
            checkState();
            int startSkip = 0;
            if (Name.StartsWith(".")) {
                startSkip = 1;
            }
            int endIndex = Name.IndexOf('.', startSkip);
            // Everything after the first dot that follows the optional leading one; a leading dot
            // is added back, so ".bob.o=sec" gives ".o=sec".
            context = endIndex<0 ? "" : Name.Substring(endIndex+1);
            return (Name.StartsWith(".") ? "." : "") + context;
        }



        public String Tree {
            get {
                checkState();
                return tree;
            }
        }

        /** Deserialization constructor */
        public NDSCredentials(SerializationInfo information, StreamingContext context)
            : base(information, context)
        {
            // Field names must match GetObjectData below; the password is restored by the base
            // constructor.
            this.tree = (String)information.GetValue("tree", typeof(string));
            this.name = (String)information.GetValue("name", typeof(string));
        }

        /// <summary>
        /// With "new" this hides the base method, so only a call through this type reaches it.
        /// </summary>
        public new void GetObjectData(SerializationInfo information, StreamingContext context)
        {
            base.GetObjectData(information, context);
            information.AddValue("tree", tree);
            information.AddValue("name", name);
        }


        private readonly string tree;
        private readonly string name;
    }
}
