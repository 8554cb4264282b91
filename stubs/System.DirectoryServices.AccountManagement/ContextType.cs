// Stand-in: the kinds of principal store (System.DirectoryServices.AccountManagement); this machine's only.
namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0
    }
}
