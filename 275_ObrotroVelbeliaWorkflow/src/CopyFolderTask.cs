/*
 * Workflow step that copies one folder to another through the IFileSystem service.
 * ParseConfiguration stores the raw Source and Destination attribute text and any Condition.
 * Execute evaluates both as expressions, makes the source an absolute path and asks the file
 * system to copy it. A failure along the way yields Error rather than an exception, and the
 * progress counter is filled to its total either way.
 */
namespace Obrotro.Velbelia.Workflow
{
    using System.IO;
    using System.Xml.XPath;
    using Common;

    public class CopyFolderTask : WorkflowItem
    {
        public const string XmlSignature = "x:CopyFolder";

        public CopyFolderTask(IVelbeliaEngine engine)
            : base(engine)
        {
        }

        public string SourceDirectory { get; private set; }
        
        public string TargetDirectory { get; private set; }

        public override void ParseConfiguration(XPathNavigator navigator)
        {
            // GetAttribute yields an empty string for a missing attribute, so the checks below
            // catch both absent and blank values.
            SourceDirectory = navigator.GetAttribute("Source","");
            TargetDirectory = navigator.GetAttribute("Destination", "");

            if (string.IsNullOrEmpty(SourceDirectory))
            {
                throw new VelbeliaException("Invalid <CopyFolder> in the configuration.  The 'Source' attribute must be specified.");
            }

            if (string.IsNullOrEmpty(TargetDirectory))
            {
                throw new VelbeliaException("Invalid <CopyFolder> in the configuration.  The 'Destination' attribute must be specified.");
            }

            XPathNavigator conditionNav = navigator.Clone();
            // Condition is found only as a child in the velbelia namespace. The clone keeps the
            // caller's navigator on the CopyFolder element.
            if (conditionNav.MoveToChild("Condition", "http://www.obrotro.com/velbelia/velbelia-1.0"))
            {
                // Value takes the Condition element's text content, so any markup inside it is
                // flattened to text.
                base.Condition = conditionNav.Value;
            }
        }

        public override ExecutionResult Execute()
        {
            string source;
            string target;

            ExecutionResult result = ExecutionResult.Success;

            // The && short-circuits: if the source cannot be resolved, the target is never
            // evaluated and no copy is attempted.
            if (ProcessSource(SourceDirectory, out source) && ProcessTarget(TargetDirectory, out target))
            {
                LogCopyStarting(source, target);

                IFileSystem fileSystem = ServiceLocator.GetService<IFileSystem>();

                if (!fileSystem.CopyFolder(source, target))
                {
                    LogCopyFailed(source, target);

                    result = ExecutionResult.Error;
                }
            }
            else
            {
                result = ExecutionResult.Error;
            }

            // Marks the step complete even on Error, so overall progress still moves past a failed
            // copy.
            base.Counter.SetProgress(base.Counter.Total, base.Counter.Total);
            
            return result;
        }

        private static bool ProcessSource(string source, out string outString)
        {
            bool success = true;

            outString = "";
            
            try
            {
                outString = Expression.EvaluateString(source);
                // A relative result is resolved against the process's current directory; for
                // example, "data" with a current directory of C:\app becomes C:\app\data. Only the
                // three caught exception types turn into false; other exceptions raised here
                // propagate to Execute's caller.
                outString = Path.GetFullPath(outString);
            }
            catch(System.ArgumentException)
            {
                success = false;
            }
            catch (System.Security.SecurityException)
            {
                success = false;
            }
            catch (PathTooLongException)
            {
                success = false;
            }

            return success;
        }

        private static bool ProcessTarget(string target, out string outString)
        {
            bool success = true;

            outString = "";

            try
            {
                // The target is only evaluated, not made absolute, so a relative destination
                // reaches CopyFolder as written.
                outString = Expression.EvaluateString(target);
            }
            catch(System.NullReferenceException)
            {
                success = false;
            }

            return success;
        }

        private static void LogCopyStarting(string source, string target)
        {
            VelbeliaLog.Instance.Write(LogCategory.FlowControl, "Copying the folder {0} to destination {1}...", source, target);
        }

        private static void LogCopyFailed(string source, string target)
        {
            VelbeliaLog.Instance.Write(LogCategory.Debug, "Copying the folder {0} to destination {1} failed.", source, target);
        }
    }
}
