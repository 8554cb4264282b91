/*
 * Gives the web receiver one method per loggable event. Each method pairs a fixed event id with
 * the shared category 3000 and a chosen severity. The message comes from a resource string, with
 * details filled in by String.Format where the event has them. Everything is handed to a
 * CommonLogger built around the constructor's TraceSource, so each entry reaches both that trace
 * source and the common logger.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.Web.DeliveryServicesProxy.Logging.Properties;

namespace Obrotro.Web.DeliveryServicesProxy.Logging
{
	/// <summary>
	/// The category attribute below carries a display name for category 3000 as attribute data
	/// alongside these constants.
	/// </summary>
	[LoggingConstantsClass]
	public class WebReceiverLogger
	{
		private readonly CommonLogger _logger;

		[LoggingCategory("WebReceiver Core Application")]
		public static readonly short WebReceiverExeCategoryId = 3000;

		/// <summary>
		/// Event ids 1 to 17 are all distinct within this category. A new event should take an
		/// unused number so that no two events share an id.
		/// </summary>
		public static readonly short ApplicationStartId = 1;
		public static readonly short HomeControllerConfigurationActionFailureId = 2;
		public static readonly short GenericConfigurationRequestErrorId = 3;
		public static readonly short MissingPluginId = 4;
		public static readonly short VersionDetectionFailureId = 5;
		public static readonly short MissingHTML5LaunchURLId = 6;
		public static readonly short SessionSettingsFailureId = 7;
		public static readonly short ConfigurationLoadFailureId = 8;
		public static readonly short EndpointsFailureId = 9;
		public static readonly short UnhandledExceptionId = 10;
		public static readonly short MissingDiscoveryServiceUrlId = 11;
		public static readonly short DiscoveryServiceFailureId = 12;
		public static readonly short MissingEndpointsServiceUrlId = 13;
		public static readonly short InitialiseIconCacheFailureId = 14;
		public static readonly short MissingAuthEndpointsServiceUrlId = 15;
		public static readonly short AuthEndpointsFailureId = 16;
		public static readonly short RunDiscoveryFailureId = 17;

		/// <summary>
		/// Each instance wraps its own CommonLogger, so the trace source passed here receives every
		/// entry logged through this object.
		/// </summary>
		public WebReceiverLogger(TraceSource traceSource)
		{
			_logger = new CommonLogger(traceSource);
		}

		/// <summary>
		/// This is the only Informational entry: no format arguments and no exception, so the trace
		/// holds just the resource text.
		/// </summary>
		public void LogApplicationStartInfo()
		{
			var message = Resources.ApplicationStartInfoMessage;
			_logger.LogMessage(ApplicationStartId, WebReceiverExeCategoryId, MessageType.Informational, null, message);
		}

		/// <summary>
		/// ex must not be null, because its Message is read to build the text. The exception is
		/// also passed on, so its message appears once in the formatted text and again in the
		/// appended exception string.
		/// </summary>
		public void LogGenericConfigurationRequestError(Exception ex)
		{
			var message = String.Format(Resources.GenericConfigurationRequestErrorMessage, ex.Message);
			_logger.LogMessage(GenericConfigurationRequestErrorId, WebReceiverExeCategoryId, MessageType.Critical, ex, message);
		}

		/// <summary>
		/// Missing-plugin and version failures are Warning rather than Critical. The path fills
		/// format argument 0, and no exception is attached.
		/// </summary>
		public void LogMissingPlugin(string pluginPath)
		{
			var message = String.Format(Resources.MissingWin32PluginMessage, pluginPath);
			_logger.LogMessage(MissingPluginId, WebReceiverExeCategoryId, MessageType.Warning, null, message);
		}

		public void LogVersionDetectionFailure(string pluginPath)
		{
			var message = String.Format(Resources.VersionDetectionFailureMessage, pluginPath);
			_logger.LogMessage(VersionDetectionFailureId, WebReceiverExeCategoryId, MessageType.Warning, null, message);
		}

		public void LogMissingHTML5LaunchURL(string launchUrlLocation)
		{
			var message = String.Format(Resources.MissingHTML5LaunchURLMessage, launchUrlLocation);
			_logger.LogMessage(MissingHTML5LaunchURLId, WebReceiverExeCategoryId, MessageType.Warning, null, message);
		}

		/// <summary>
		/// timeout and languages fill format arguments 0 and 1 in that order. Only CommonLogger
		/// reads ex, so a null ex simply adds nothing to the trace.
		/// </summary>
		public void LogSessionSettingsFailure(Exception ex, string timeout, string languages)
		{
			string message = String.Format(Resources.SessionSettingsFailureMessage, timeout, languages);
			_logger.LogMessage(SessionSettingsFailureId, WebReceiverExeCategoryId, MessageType.Critical, ex, message);
		}

		/// <summary>
		/// From here on, each method logs its resource text unchanged at Critical, which the trace
		/// source records as Error. Methods taking an exception attach it, while the Missing...Url
		/// ones pass null.
		/// </summary>
		public void LogConfigurationLoadFailure(Exception ex)
		{
			var message = Resources.ConfigurationLoadFailureMessage;
			_logger.LogMessage(ConfigurationLoadFailureId, WebReceiverExeCategoryId, MessageType.Critical, ex, message);
		}

		public void LogEndpointsServiceFailure(Exception ex)
		{
			var message = Resources.EndpointsServiceFailureMessage;
			_logger.LogMessage(EndpointsFailureId, WebReceiverExeCategoryId, MessageType.Critical, ex, message);
		}

		public void LogUnhandledException(Exception ex)
		{
			var message = Resources.UnhandledExceptionMessage;
			_logger.LogMessage(UnhandledExceptionId, WebReceiverExeCategoryId, MessageType.Critical, ex, message);
		}

		public void LogMissingDiscoveryServiceUrl()
		{
			var message = Resources.MissingDiscoveryServiceUrlMessage;
			_logger.LogMessage(MissingDiscoveryServiceUrlId, WebReceiverExeCategoryId, MessageType.Critical, null, message);
		}

		public void LogDiscoveryServiceFailure(Exception ex)
		{
			var message = Resources.DiscoveryServiceFailureMessage;
			_logger.LogMessage(DiscoveryServiceFailureId, WebReceiverExeCategoryId, MessageType.Critical, ex, message);
		}

		public void LogMissingEndpointsServiceUrl()
		{
			var message = Resources.MissingEndpointsServiceUrlMessage;
			_logger.LogMessage(MissingEndpointsServiceUrlId, WebReceiverExeCategoryId, MessageType.Critical, null, message);
		}

		public void LogInitialiseIconCacheFailure(Exception ex)
		{
			var message = Resources.InitialiseIconCacheFailureMessage;
			_logger.LogMessage(InitialiseIconCacheFailureId, WebReceiverExeCategoryId, MessageType.Critical, ex, message);
		}

		public void LogMissingAuthEndpointsServiceUrl()
		{
			var message = Resources.MissingAuthEndpointsServiceUrlMessage;
			_logger.LogMessage(MissingAuthEndpointsServiceUrlId, WebReceiverExeCategoryId, MessageType.Critical, null, message);
		}

		public void LogAuthEndpointsServiceFailure(Exception ex)
		{
			var message = Resources.AuthEndpointsServiceFailureMessage;
			_logger.LogMessage(AuthEndpointsFailureId, WebReceiverExeCategoryId, MessageType.Critical, ex, message);
		}
		/// <summary>
		/// As with its neighbours, the text is fixed, and the specific failure detail comes only
		/// from the attached exception.
		/// </summary>
		public void LogRunDiscoveryFailure(Exception ex)
		{
			var message = Resources.RunDiscoveryFailureMessage;
			_logger.LogMessage(RunDiscoveryFailureId, WebReceiverExeCategoryId, MessageType.Critical, ex, message);
		}
	}
}
