// Stand-in for the RSoP interop library's view of a resultant set of policy document
// (ObrotroRsopInteropLib).
namespace ObrotroRsopInteropLib
{
    public interface IGPFResultantSetOfPolicy
    {
    }
}
