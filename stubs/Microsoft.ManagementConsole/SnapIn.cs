// Stand-in for the management console host: the snap-in base classes. Load creates the snap-in class
// that an assembly names in SnapInSettings and hands it its saved console data, as the console does
// when it opens a console file.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    public class SnapInImageList
    {
        private int count;

        /// <summary>
        /// Stores no image, only a count: a 64x16 strip added first returns 0, and the next strip
        /// starts at 4.
        /// </summary>
        public int AddStrip(Bitmap strip)
        {
            if (strip == null)
            {
                throw new ArgumentNullException("strip");
            }
            int index = count;
            // A strip holds square images side by side.
            count += Math.Max(1, strip.Width / Math.Max(1, strip.Height));
            return index;
        }
    }

    public class ConsoleDialogHost
    {
        public DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog();
        }

        public DialogResult ShowDialog(CommonDialog dialog)
        {
            return dialog.ShowDialog();
        }

    }

    public abstract class NamespaceSnapInBase
    {
        [ThreadStatic]
        internal static NamespaceSnapInBase Current;

        private readonly SnapInImageList smallImages = new SnapInImageList();
        private readonly SnapInImageList largeImages = new SnapInImageList();
        private readonly ConsoleDialogHost console = new ConsoleDialogHost();
        private ScopeNode rootNode;

        protected NamespaceSnapInBase()
        {
            Current = this;
        }

        public ScopeNode RootNode
        {
            get { return rootNode; }
            set
            {
                rootNode = value;
                if (rootNode != null)
                {
                    rootNode.SnapIn = this;
                }
            }
        }

        public SnapInImageList SmallImages
        {
            get { return smallImages; }
        }

        public SnapInImageList LargeImages
        {
            get { return largeImages; }
        }

        public ConsoleDialogHost Console
        {
            get { return console; }
        }

        public bool IsModified { get; set; }

        /// <summary>
        /// Runs the delegate at once on the calling thread instead of queuing it to the snap-in
        /// thread, so an exception it throws comes out of BeginInvoke, wrapped in a
        /// TargetInvocationException, not out of EndInvoke.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            object result = method.DynamicInvoke(args);
            return new CompletedResult(result);
        }

        public object EndInvoke(IAsyncResult result)
        {
            return ((CompletedResult)result).Result;
        }

        protected virtual void OnLoadCustomData(AsyncStatus status, byte[] persistenceData)
        {
        }

        protected virtual byte[] OnSaveCustomData(SyncStatus status)
        {
            return null;
        }

        public static NamespaceSnapInBase Load(Assembly assembly, byte[] persistenceData)
        {
            Type snapInType = assembly.GetTypes().First(type => typeof(NamespaceSnapInBase).IsAssignableFrom(type)
                && type.GetCustomAttributes(typeof(SnapInSettingsAttribute), false).Length > 0);
            var snapIn = (NamespaceSnapInBase)Activator.CreateInstance(snapInType);
            if (persistenceData != null)
            {
                snapIn.OnLoadCustomData(new AsyncStatus(), persistenceData);
            }
            return snapIn;
        }

        private sealed class CompletedResult : IAsyncResult
        {
            internal CompletedResult(object result)
            {
                Result = result;
            }

            internal object Result { get; private set; }
            public object AsyncState { get { return null; } }
            public System.Threading.WaitHandle AsyncWaitHandle { get { return new System.Threading.ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public abstract class SnapIn : NamespaceSnapInBase
    {
    }
}
