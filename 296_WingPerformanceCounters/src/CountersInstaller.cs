/*
 * Registers, at install time, one multi-instance performance counter category that holds the
 * counter definitions of both the network traffic counter and the traffic-error counter.
 */
using System.Configuration.Install;
using System.Diagnostics;
using System.ComponentModel;

namespace WingPerformanceCounters
{
	[RunInstaller(true)]
	public class CountersInstaller : Installer
	{
		public CountersInstaller()
		{
			PerformanceCounterInstaller installer = new PerformanceCounterInstaller
			                                        	{
			                                        		CategoryName = WingNetworkPerformanceCounterIternal.Category,
			                                        		CategoryHelp = WingNetworkPerformanceCounterIternal.Category,
			                                        		CategoryType = PerformanceCounterCategoryType.MultiInstance
			                                        	};
			
			installer.Counters.AddRange(WingNetworkPerformanceCounterIternal.CreateCounterCreationData());
			
			// The error counters go into this same category, because their own Category constant
			// holds the identical string.
			installer.Counters.AddRange(WingNetworkErrorPerformanceCounterIternal.CreateCounterCreationData());
			
			Installers.Add(installer);
		}
	}
}
