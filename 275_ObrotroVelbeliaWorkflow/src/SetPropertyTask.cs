/*
 * Workflow step that sets or removes one named property in the engine's property store and counts
 * its whole tick budget as progress. ParseConfiguration reads the Id, Name, Value and Null
 * attributes and an optional leading Condition child. Execute then either writes the evaluated
 * value or removes the name.
 */
namespace Obrotro.Velbelia.Workflow
{
    using System.Text;
    using System.Xml.XPath;
    using Common;

    public class SetPropertyTask : WorkflowItem
    {
        public const string XmlSignature = "x:SetProperty";

        #region Constructors

        private SetPropertyTask()
        {
        }

        public SetPropertyTask(IVelbeliaEngine engine)
            : base(engine)
        {
        }
        #endregion

        #region Public properties

        public string PropertyName
        {
            get;
            set;
        }

        public string PropertyValue
        {
            get;
            set;
        }

        public bool SetNull
        {
            get;
            set;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets a single property in the installation environment,
        /// or removes a property if the value of the SetNull property is true.
        /// </summary>
        /// <returns>Success, if the propert(y)(ies) were successfully set.</returns>
        public override ExecutionResult Execute()
        {
            if (this.SetNull)
            {
                base.Engine.PropertyStore.Remove(this.PropertyName);
            }
            else
            {
                // The evaluated result replaces the configured text in PropertyValue, so a second
                // Execute would evaluate the already-evaluated value.
                this.PropertyValue = Expression.EvaluateString(this.PropertyValue);
                base.Engine.PropertyStore[this.PropertyName] = this.PropertyValue;
            }

            // Consider the work done for this action, and add it to 
            // the CurrentProgress counter.
            base.CurrentTick = base.TotalTicks;
            ((IUserInterface)this.Engine.FindExtensionByType(ExtensionType.Ui)).CurrentProgress += base.CurrentTick;

            return ExecutionResult.Success;
        }

        public override void ParseConfiguration(XPathNavigator navigator)
        {
            XPathNavigator xmlElement = navigator.Clone();

            XPathExpression signature = xmlElement.Compile(XmlSignature);
            // The node is checked against the SetProperty signature using the x prefix from
            // WorkflowExtension.NamespaceManager; a mismatch throws with the node's markup in the
            // message.
            signature.SetContext(WorkflowExtension.NamespaceManager);

            if (!xmlElement.Matches(signature))
            {
                // Print a message and raise an exception
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SetPropertyTask:  The specified node does not match a SetProperty task's signature.");
                sb.Append("\tNode:  ");
                sb.AppendLine(xmlElement.OuterXml);

                throw new VelbeliaException(sb.ToString());
            }

            // SetProperty element
            xmlElement.MoveToFirstAttribute();
            do
            {
                switch (xmlElement.Name)
                {
                    case "Id":
                        this.Id = xmlElement.Value;
                        break;
                    case "Name":
                        this.PropertyName = xmlElement.Value;
                        break;
                    case "Value":

                        // The result depends on attribute order. With Null="yes" before Value,
                        // Value is skipped and continue moves straight to the next attribute. With
                        // Value first, the Null case below clears it. Either way PropertyValue
                        // ends up null.
                        if (SetNull)
                        {
                            continue;
                        }
                        else
                        {
                            this.PropertyValue = xmlElement.Value;
                        }

                        break;
                    case "Null":
                        // Only the exact, case-sensitive text "yes" sets SetNull; "Yes" or "true"
                        // leave the property to be set normally.
                        if (xmlElement.Value == "yes")
                        {
                            this.SetNull = true;
                            this.PropertyValue = null;
                        }

                        break;
                    default:
                        break;
                }
            } while (xmlElement.MoveToNextAttribute());

            xmlElement.MoveToParent();

            if (xmlElement.HasChildren)
            {
                xmlElement.MoveToFirstChild();

                // Only the first child node is inspected, so a Condition that comes after any
                // other node is not read.
                if (xmlElement.Name == "Condition")
                {
                    Condition = xmlElement.InnerXml;
                }
            }
        }
        #endregion
    }
}
