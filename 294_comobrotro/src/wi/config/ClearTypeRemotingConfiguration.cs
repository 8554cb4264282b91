/*
 * Holds one flag, AllowClearTypeRemoting, which the constructor sets to true.
 */
namespace com.obrotro.wi.config
{
    public class ClearTypeRemotingConfiguration
    {
        public ClearTypeRemotingConfiguration()
        {
            AllowClearTypeRemoting = true;
        }

        public bool AllowClearTypeRemoting { get; set; }
    }
}
