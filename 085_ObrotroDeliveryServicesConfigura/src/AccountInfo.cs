/*
 * Data record for one account: name, domain, path, SID and account string. Two instances are equal
 * only when all five strings match, and equal instances always produce the same hash code.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class AccountInfo
    {
        public string Name { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public string Sid { get; set; }
        public string Account { get; set; }
        
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means an instance of a subclass is never equal to an
            // AccountInfo, even when all the fields match.
            if (obj.GetType() != typeof(AccountInfo)) return false;
            return Equals((AccountInfo)obj);
        }

        public bool Equals(AccountInfo other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.Name, Name) &&
                   Equals(other.Domain, Domain) &&
                   Equals(other.Path, Path) && 
                   Equals(other.Sid, Sid) && 
                   Equals(other.Account, Account);
        }

        /// <summary>
        /// Each field's hash is folded in by multiplying the running value by 397 and then XOR-ing
        /// it in. A null field adds 0, so an instance with all fields null hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int result = (Name != null ? Name.GetHashCode() : 0);
            result = (result * 397) ^ (Domain != null ? Domain.GetHashCode() : 0);
            result = (result * 397) ^ (Path != null ? Path.GetHashCode() : 0);
            result = (result * 397) ^ (Sid != null ? Sid.GetHashCode() : 0);
            result = (result * 397) ^ (Account != null ? Account.GetHashCode() : 0);
            return result;
        }       
    }
}
