/*
 * Workflow step that asks the engine's listeners to show a message box and stores the answer in a
 * property. ParseConfiguration reads child elements and attributes as raw text. Execute evaluates
 * Title and Message and broadcasts a "message_box" event whose parameter dictionary also carries
 * the reply. It then takes the listener's Result entry, or DefaultResult if there is none.
 */
namespace Obrotro.Velbelia.Workflow
{
    using System.Collections.Generic;
    using System.Xml.XPath;
    using Common;

    /// <summary>
    /// MessageBoxTask is used to display a message box to end users during installation process
    /// </summary>
    internal class MessageBoxTask : WorkflowItem
    {
        #region Constructor

        public MessageBoxTask(IVelbeliaEngine engine)
        : base(engine)
        {
        }

        #endregion

        #region Class Members
        public const string XmlSignature = "x:MessageBox";

        /// <summary>
        /// Recreated on each Execute; a listener answers by adding a "Result" entry to this same
        /// dictionary during BroadcastEvent.
        /// </summary>
        private Dictionary<string, object> _engineEventArgs;

        #endregion

        #region Public Properties

        public string DefaultResult
        {
            get;
            private set;
        }

        public string Icon
        {
            get;
            private set;
        }

        public string Message
        {
            get;
            private set;
        }

        public string MessageType
        {
            get;
            private set;
        }

        public string Result
        {
            get;
            private set;
        }

        public string ResultProperty
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
        }
        #endregion

        #region Implement WorkflowItem abstract methods

        /// <summary>
        /// Each GetChildValue call returns the navigator to this element, so the lookups do not
        /// depend on one another's order; a missing child or attribute yields an empty string.
        /// </summary>
        public override void ParseConfiguration(XPathNavigator navigator)
        {
            this.Condition = GetChildValue(navigator, "Condition");
            this.Message = GetChildValue(navigator, "Message");
            this.ResultProperty = GetChildValue(navigator, "ResultProperty");
            this.Title = GetChildValue(navigator, "Title");

            this.DefaultResult = GetAttributeValue(navigator, "DefaultResult");
            this.Icon = GetAttributeValue(navigator, "Icon");
            this.MessageType = GetAttributeValue(navigator, "Type");
        }

        public override ExecutionResult Execute()
        {
            ExecutionResult result = ExecutionResult.Success;

            this._engineEventArgs = new Dictionary<string, object>() 
            {
                { "Title", Expression.EvaluateString(this.Title)},
                { "Message", Expression.EvaluateString(this.Message)},
                { "Type", this.MessageType },
                { "Icon", this.Icon },
                { "DefaultResult", this.DefaultResult }
            };

            base.Engine.BroadcastEvent("message_box", _engineEventArgs);
            // Reads the answer a listener wrote into the shared dictionary, falling back to
            // DefaultResult when there is no Result entry; a Result that is not a string makes the
            // cast throw InvalidCastException.
            string messageBoxResult = _engineEventArgs.ContainsKey("Result") ? (string)_engineEventArgs["Result"] : this.DefaultResult;

            // With no ResultProperty the answer is discarded and nothing is written to the store.
            if (!string.IsNullOrEmpty(this.ResultProperty))
            {
                base.Engine.PropertyStore[this.ResultProperty] = messageBoxResult;
            }

            return result;
        }

        #endregion

        #region Private utility methods

        /// <summary>
        /// Finds the first child with this local name in the velbelia namespace and takes its text
        /// content. It then moves back to the parent, so the caller's navigator ends where it
        /// started.
        /// </summary>
        private static string GetChildValue(XPathNavigator navigator, string childName)
        {
            string value = string.Empty;

            if (navigator.MoveToChild(childName, "http://www.obrotro.com/velbelia/velbelia-1.0"))
            {
                string childValue = navigator.Value;
                value = childValue == null ? string.Empty : childValue;
                navigator.MoveToParent();
            }

            return value;
        }

        private static string GetAttributeValue(XPathNavigator navigator, string attrName)
        {
            string value = navigator.GetAttribute(attrName, string.Empty);

            if (!(value is string))
            {
                return string.Empty;
            }
            else
            {
                return value;
            }
        }
        #endregion
    }
}
