/*
 * Extensible typesafe enum of account identifier formats; equality and hashing use only the Type
 * string.
 */
namespace com.obrotro.wing.types
{
	public class AccountInfoType
	{
		public static readonly AccountInfoType UPN = new AccountInfoType("UPN");
		public static readonly AccountInfoType SAM = new AccountInfoType("SAM");
		public static readonly AccountInfoType SID = new AccountInfoType("SID");

		public string Type { get; private set; }
		/// <summary>
		/// Protected so subclasses can add formats; a subclass instance with Type UPN still equals
		/// the UPN field.
		/// </summary>
		protected AccountInfoType(string type)
		{
			this.Type = type;
		}
		public override string ToString()
		{
			return Type;
		}

		public override bool Equals(object o)
		{
			AccountInfoType acctType = o as AccountInfoType;
			if (acctType == null)
			{
				return false;
			}

			return Type == acctType.Type;
		}

		public override int GetHashCode()
		{
			return Type.GetHashCode();
		}
	}
}
