// Stand-in for the Windows PowerShell hosting API: where in a script an error happened.
namespace System.Management.Automation
{
    public class InvocationInfo
    {
        internal InvocationInfo(string positionMessage)
        {
            PositionMessage = positionMessage;
        }

        public string PositionMessage { get; private set; }
    }
}
