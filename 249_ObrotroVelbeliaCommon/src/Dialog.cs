using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.XPath;


namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// A dialog in VELBELIA
    /// </summary>
    public class Dialog : IEquatable<Dialog>
    {
        /// <summary>
        /// The name of this dialog.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The condition.
        /// </summary>
        public string Condition { get; set; }

        /// <summary>
        /// Determines whether this Dialog equals another Dialog.
        /// </summary>
        /// <param name="other">The other dialog.</param>
        /// <returns>True if all properties of this, and the passed Dialog are equal.</returns>
        public bool Equals(Dialog other)
        {
            // Names compare ordinally and case-sensitively.
            if (other.Name != Name) return false;

            // Null and empty conditions count as equal; other conditions must match after
            // trimming. Example: " a=1 " equals "a=1".
            if (String.IsNullOrEmpty(other.Condition) != String.IsNullOrEmpty(Condition)) return false;
            if (other.Condition != null && Condition != null && other.Condition.Trim() != Condition.Trim()) return false;

            return true;
        }

        /// <summary>
        /// Static helper method to parse a &lt;ShowDialog&gt; element.
        /// </summary>
        /// <param name="xmlNode">The XML Node to parse.</param>
        /// <returns>A UIDialog with parsed parameters from the xmlNode</returns>
        public static Dialog ParseElementShowDialog(XPathNavigator xmlNode)
        {
            // Cloned so the caller's navigator position does not move.
            XPathNavigator xnav = xmlNode.Clone();

            Dialog dialog = new Dialog();

            //Parse the attributes
            xnav.MoveToFirstAttribute();
            do
            {
                switch (xnav.Name)
                {
                    case "Name":
                        dialog.Name = xnav.Value;
                        break;

                    // Name is the only attribute accepted; any other throws.
                    default:
                        throw new NotImplementedException();

                }
            } while (xnav.MoveToNextAttribute());


            // Returns from the attributes to the element before walking its children.
            xnav.MoveToParent();

            //Iterate through the children of this Dialog
            if (xnav.MoveToFirstChild())
            {
                do
                {

                    switch (xnav.Name)
                    {
                        case "Condition":
                            // InnerXml keeps the markup and entities as written, not decoded text.
                            // If several Condition children appear, the last one wins.
                            dialog.Condition = xnav.InnerXml;
                            break;

                        default:
                            // Unlike the group parser, there is no node-type filter here, so any
                            // child not named Condition throws.
                            throw new NotImplementedException();

                    }

                } while (xnav.MoveToNext());
            }

            return dialog;
        }
    }

    /// <summary>
    /// A group of dialogs or dialog groups
    /// </summary>
    public class DialogGroup : IEquatable<DialogGroup>
    {

        /// <summary>
        /// The list of dialogs and dialog groups.
        /// </summary>
        List<object> dialogList = new List<object>();

        /// <summary>
        /// The Id of this dialog
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Returns a collection of dialogs and dialog groups.
        /// </summary>
        public Collection<object> DialogList { get { return new Collection<object>(dialogList); } }

        /// <summary>
        /// Determines whether this DialogGroup equals another DialogGroup.
        /// </summary>
        /// <param name="other">The other dialog group.</param>
        /// <returns>True if all properties of this, and the passed DialogGroup are equal.</returns>
        public bool Equals(DialogGroup other)
        {

            // Order matters, so the same items in a different order are unequal. Id is not
            // compared.
            if (other.DialogList.Count != DialogList.Count) return false;

            for (int i=0 ; i < DialogList.Count ; i++)
            {
                if (other.DialogList[i] is Dialog && DialogList[i] is Dialog)
                {
                    // Only Dialog and DialogGroupRef pairs are compared. Any other type, or a pair
                    // of mismatched types, makes the groups unequal.
                    if (!((Dialog)other.DialogList[i]).Equals((Dialog)DialogList[i])) return false;
                }
                else if (other.DialogList[i] is DialogGroupRef && DialogList[i] is DialogGroupRef)
                {
                    if (!((DialogGroupRef)other.DialogList[i]).Equals((DialogGroupRef)DialogList[i])) return false;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Static helper method to parse a &lt;DialogGroup&gt; element.
        /// </summary>
        /// <param name="xmlNode">The XML Node to parse.</param>
        /// <returns>A UIDialogGroup with parsed parameters from the xmlNode</returns>
        public static DialogGroup ParseElementDialogGroup(XPathNavigator xmlNode)
        {
            XPathNavigator xnav = xmlNode.Clone();

            DialogGroup dialogGroup = new DialogGroup();

            // The element name is checked only here; the ShowDialog and ShowDialogGroup parsers
            // accept any element name.
            if (xnav.Name != "DialogGroup")
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("UIExtension:  The specified node does not match a DialogGroup.");
                error.Append("\tNode:  ");
                error.AppendLine(xnav.OuterXml);
                throw new VelbeliaException(error.ToString());
            }

            //Parse the attributes
            xnav.MoveToFirstAttribute();
            do
            {
                switch (xnav.Name)
                {
                    case "Id":
                        dialogGroup.Id = xnav.Value;
                        break;

                    default:
                        // Id is the only attribute accepted; any other throws.
                        throw new NotImplementedException();

                }
            } while (xnav.MoveToNextAttribute());
                

            xnav.MoveToParent();

            //Iterate through the UIDialogs / UIDialogsGroup of this UIDialogGroup.
            if (xnav.HasChildren)
            {
                xnav.MoveToFirstChild();

                do
                {
                    // Comments, text and whitespace are skipped; only elements are parsed.
                    if (xnav.NodeType == XPathNodeType.Element)
                    {
                        switch (xnav.Name)
                        {
                            case "ShowDialog":
                                Dialog newDialog = Dialog.ParseElementShowDialog(xnav);
                                // DialogList wraps dialogList, so Add stores into the group.
                                // Document order is kept, and Equals depends on it.
                                dialogGroup.DialogList.Add(newDialog);
                                break;

                            case "ShowDialogGroup":
                                // Only the reference is parsed here; its DialogGroup property
                                // stays null.
                                DialogGroupRef newGroupRef = DialogGroupRef.ParseElementShowDialogGroup(xnav);
                                dialogGroup.DialogList.Add(newGroupRef);
                                break;

                            default:
                                throw new NotImplementedException();

                        }
                    }

                } while (xnav.MoveToNext());

                // Moves back to the group element; xnav is a local clone.
                xnav.MoveToParent();
            }

            return dialogGroup;
        }

    }

    /// <summary>
    /// A reference to a dialog group.
    /// </summary>
    public class DialogGroupRef : IEquatable<DialogGroupRef>
    {

        /// <summary>
        /// The name of this reference.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The condition of this reference.
        /// </summary>
        public string Condition { get; set; }

        /// <summary>
        /// The dialog group referred to by this reference.
        /// </summary>
        public DialogGroup DialogGroup { get; set; }

        /// <summary>
        /// Determines whether this DialogGroupRef equals another DialogGroupRef.
        /// </summary>
        /// <param name="other">The other dialog group.</param>
        /// <returns>True if all properties of this, and the passed DialogGroupRef are equal.</returns>
        public bool Equals(DialogGroupRef other)
        {
            // Same rules as Dialog.Equals. The referenced DialogGroup is not compared.
            if (other.Name != Name) return false;

            if (String.IsNullOrEmpty(other.Condition) != String.IsNullOrEmpty(Condition)) return false;
            if (other.Condition != null && Condition != null && other.Condition.Trim() != Condition.Trim()) return false;

            return true;
        }

        /// <summary>
        /// Static helper method to parse a &lt;ShowDialogGroup&gt; element.
        /// </summary>
        /// <param name="xmlNode">The XML Node to parse.</param>
        /// <returns>A UIDialogGroupRef with parsed parameters from the xmlNode</returns>
        public static DialogGroupRef ParseElementShowDialogGroup(XPathNavigator xmlNode)
        {
            XPathNavigator xnav = xmlNode.Clone();

            DialogGroupRef dialogGroupRef = new DialogGroupRef();

            //Parse the attributes
            xnav.MoveToFirstAttribute();
            do
            {
                switch (xnav.Name)
                {
                    case "Name":
                        dialogGroupRef.Name = xnav.Value;
                        break;

                    default:
                        // Name is the only attribute accepted; any other throws.
                        throw new NotImplementedException();

                }
            } while (xnav.MoveToNextAttribute());


            xnav.MoveToParent();

            //Iterate through the children of this reference
            if (xnav.MoveToFirstChild())
            {
                do
                {

                    switch (xnav.Name)
                    {
                        case "Condition":
                            // InnerXml is kept as written. If several Condition children appear,
                            // the last one wins.
                            dialogGroupRef.Condition = xnav.InnerXml;
                            break;

                        default:
                            // No node-type filter, so any child not named Condition throws.
                            throw new NotImplementedException();

                    }

                } while (xnav.MoveToNext());
            }

            return dialogGroupRef;
        }

    }

}
