/*
 * Base for management console scope nodes. It replaces the actions pane under a lock, registers
 * typed form views with the first one as the default, and tracks open modal forms in a static
 * list.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Presentation {
	public abstract class ScopeNodeBase : ScopeNode {

		protected ScopeNodeBase(bool hideExpandIcon): base(hideExpandIcon) {}

		public void SetActions(ActionsPaneItem[] items) {
			// The lock object is static, so every node shares one lock for action updates; passing
			// null only clears the pane.
			lock (SynchronizationObject) {
				ActionsPaneItems.Clear();

				if (items != null) {
					ActionsPaneItems.AddRange(items);
				}
			}
		}

		protected FormViewDescription AttachTypedFormViewDescription<TC, TV>(string displayName)
			where TC : UserControl, IFormViewControl where TV : FormView
		{
			var viewDescription = new FormViewDescription
			{
				DisplayName = displayName,
				ControlType = (typeof(TC)),
				ViewType = typeof(TV)
			};
			ViewDescriptions.Add(viewDescription);

			// This resets the default to index zero on every call, so the first view attached
			// stays the default.
			ViewDescriptions.DefaultIndex = 0;
			return viewDescription;
		}

		//
		// Used to track whether or not there is a modal window up. See BusyWizard.
		//
		private static readonly List<Form> ModalHosts = new List<Form>();
		private static readonly object SynchronizationObject = new object();

		internal static void AddModalWindow(Form modalWindow) {
			ModalHosts.Add(modalWindow);
			Logger.TraceInfo("ScopeNodeBase.AddModalWindow: Added {0}; count is now {1}", modalWindow.Text, ModalHosts.Count);
		}

		internal static void RemoveModalWindow(Form modalWindow) {
			ModalHosts.Remove(modalWindow);
			Logger.TraceInfo("ScopeNodeBase.RemoveModalWindow: Removed {0}; count is now {1}", modalWindow.Text, ModalHosts.Count);
		}

		internal static Form ParentModalWindow {
			// The most recently added form is the parent; null means no modal window is open.
			get { return (ModalHosts.Count > 0) ? ModalHosts[ModalHosts.Count - 1] : null; }
		}
	}
}
