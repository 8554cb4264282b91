/*
 * Holds the desktop choice flag, the embedded smart card SSO flag and the SSO PIN timeout as plain
 * get/set pairs; only the timeout is checked.
 */
using System;
using com.obrotro.wing.core;

namespace com.obrotro.wi.config
{
	public class DACConfiguration
	{
		/// <summary>
		/// Starts at 20 if setEmbeddedSmartCardSSOPinTimeout is never called; that setter rejects
		/// zero or negative values and keeps the old value.
		/// </summary>
		int embeddedSmartCardSSOPinTimeout = 20;

		bool multipleDesktopChoice;
		public void setMultipleDesktopChoice(bool useChoiceList)
		{
			multipleDesktopChoice = useChoiceList;
		}
		public bool getMultipleDesktopChoice()
		{
			return multipleDesktopChoice;
		}

		bool embeddedSmartCardSSO;
		public void setEmbeddedSmartCardSSO(bool useControl)
		{
			embeddedSmartCardSSO = useControl;
		}
		public bool getEmbeddedSmartCardSSO()
		{
			return embeddedSmartCardSSO;
		}

		public void setEmbeddedSmartCardSSOPinTimeout(int secs)
		{
			if (secs <= 0) {
				throw new ArgumentException("Embedded SSO PIN timeout must be a positive value");
			}
			embeddedSmartCardSSOPinTimeout = secs;
		}
		public int getEmbeddedSmartCardSSOPinTimeout()
		{
			return embeddedSmartCardSSOPinTimeout;
		}
	}
}
