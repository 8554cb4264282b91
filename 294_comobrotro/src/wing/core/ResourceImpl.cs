/*
 * A plain Resource that keeps attributes and behaviors in two dictionaries. The read and write
 * accessors return the same live instances, so a write is immediately visible to readers and
 * nothing is copied.
 */
using System;
using System.Collections.Generic;

using com.obrotro.wing;
using com.obrotro.wing.core;


namespace com.obrotro.wing.core {
	public sealed class ResourceImpl: Resource {
		/// <summary>
		/// The capacity of 42 only presizes the buckets; it does not cap the number of entries.
		/// </summary>
		private readonly Dictionary<String, List<Object>> attributes = new Dictionary<String, List<Object>>(42);
		
		private readonly Dictionary<String, Behavior> behaviors = new Dictionary<string, Behavior>();

		public override Dictionary<String, List<Object>> getAttributesForRead() { return attributes; }
		public override Dictionary<String, List<Object>> getAttributesForWrite() { return attributes; }
		
		protected internal override Dictionary<String, Behavior> getBehaviorsForRead() { return behaviors; }
		protected internal override Dictionary<String, Behavior> getBehaviorsForWrite()
		{
			return behaviors;
		}
	}
}
