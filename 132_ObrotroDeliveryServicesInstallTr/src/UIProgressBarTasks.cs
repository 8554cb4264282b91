using System;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Core;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
	/// <summary>
	/// Class with static methods for updating UI progress bar from within a task.
	/// </summary>
	public class UIProgressBarTasks
	{

		// [PDE_BEG] Framework_UpdateProgressBar

		/// <summary>
		/// Progress bar message text property key.
		/// </summary>
		public const string ProgressTextKey = "UIProgressBarTasks.ProgressText";

		/// <summary>
		/// Progress bar value maximum property key.
		/// </summary>
		public const string MaxValueKey = "UIProgressBarTasks.MaxValue";

		/// <summary>
		/// Progress bar value property key.
		/// </summary>
		public const string CurrentValueKey = "UIProgressBarTasks.CurrentValue";

		/// <summary>
		/// Failure return property key.
		/// </summary>
		public const string FailurePropertyKey = "UIProgressBarTasks.Failure";

		/// <summary>
		/// Update progress bar.
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void UpdateProgressBar(Engine engine)
		{

			// The three inputs are read before the try block, so the catch handler can log them
			// even when the GUI update itself throws.
			string progressText = engine.PropertyStore[ProgressTextKey];
			string currentValue = engine.PropertyStore[CurrentValueKey];
			string maxValue = engine.PropertyStore[MaxValueKey];

			try
			{
				ServerSetup.UserInterface.GuiModel guiModel = ServiceLocator.GetService<ServerSetup.UserInterface.GuiModel>();

				// When no GUI model is registered, as in a silent install, the step does nothing
				// and writes no failure.
				if (guiModel != null)
				{
					int max;
					// A missing or non-numeric maximum falls back to 2, so a bare progress message
					// still shows as half done (1 of 2).
					if (!Int32.TryParse(maxValue, out max))
					{
						max = 2;
					}

					int curr;
					// A missing or non-numeric current value falls back to 1; the two values are
					// never checked against each other.
					if (!Int32.TryParse(currentValue, out curr))
					{
						curr = 1;
					}

					guiModel.ProgressMessage = progressText;
					guiModel.InstallStatusValue = curr;
					guiModel.InstallStatusTotal = max;
				}
			}
			catch (Exception e)
			{
				VelbeliaLog.Instance.Write(
						LogCategory.Error,
						"[UIProgressBarTasks::UpdateProgressBar] Exception caught attempting to update UI progress bar: Current {0}, Max {1}, Text '{2} {3}{4}'",
						currentValue, maxValue, progressText, Environment.NewLine, e);

				// The failure is reported only through the property store, so the step never
				// throws back into the engine.
				engine.PropertyStore[FailurePropertyKey] = e.Message;
			}

		}

		// [PDE_END] Framework_UpdateProgressBar

	}
}
