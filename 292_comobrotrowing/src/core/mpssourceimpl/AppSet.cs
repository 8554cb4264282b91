namespace com.obrotro.wing.core.mpssourceimpl
{
	using System;
	using System.Collections.Generic;

    using com.obrotro.wing.core.xmlclient.types;

    /// <summary>
	/// Response object to be returned by the farm query to combine both resolved application set and status into one API structure.
	/// </summary>
	public class AppSet
	{
		/// <summary>
		/// Constructs a result consisting of an application set and a status.
		/// </summary>
		/// <param name="apps">The set of applications to be returned from the provider.</param>
		/// <param name="status">The status result of the enumeration.</param>
		public AppSet(List<App> apps, QueryStatus status)
		{
			// Apps must not be null; an empty list is allowed and means nothing was enumerated.
			if (apps == null)
			{
				throw new ArgumentNullException("apps");
			}

			this.Apps = apps;
			// Status is stored as given, so a caller can return apps together with a partial or
			// failure status.
			this.Status = status;
		}

		/// <summary>
		/// Gets apps.
		/// </summary>
		public List<App> Apps { get; private set; }

		/// <summary>
		/// Gets status.
		/// </summary>
		public QueryStatus Status { get; private set; }
	}
}
