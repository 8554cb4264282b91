/*
 * A copy-on-write view over another Resource. Reads go to the wrapped resource until the first
 * write access. That access copies the data into this shield, and every later read and write then
 * uses the copy. Attributes and behaviors are copied independently, each on its own first write.
 * The wrapped dictionaries and lists are not changed through the shield, but list elements and
 * Behavior objects stay shared.
 */
using System;
using System.Collections.Generic;

using com.obrotro.wing;
using com.obrotro.wing.core;


namespace com.obrotro.wing.core {
	public sealed class ResourceShield: Resource {
		private Resource wrapped;
		private Dictionary<String, List<Object>> attributes;
		private Dictionary<String, Behavior> behaviors;

		public ResourceShield(Resource toWrap) { wrapped = toWrap; }

		public override Dictionary<String, List<Object>> getAttributesForRead() {
			if (attributes == null) return wrapped.getAttributesForRead();
			else return attributes;
		}

		public override Dictionary<String, List<Object>> getAttributesForWrite() {
			if (attributes == null) {
				Dictionary<String, List<Object>> orig = wrapped.getAttributesForRead();
				Dictionary<String, List<Object>> copy = new Dictionary<String, List<Object>>(orig.Count);
				foreach (KeyValuePair<String, List<Object>> e in orig) {
					// Each value list is copied as well, so adding to or removing from a list here
					// leaves the wrapped resource's list untouched, while the objects inside it
					// are the same instances.
					copy[e.Key] = new List<Object>(e.Value);
				}
				attributes = copy;
			}
			return attributes;
		}
		
		protected internal override Dictionary<String, Behavior> getBehaviorsForRead()
		{
			if (behaviors == null) return wrapped.getBehaviorsForRead();
			else return behaviors;
		}
		
		protected internal override Dictionary<String, Behavior> getBehaviorsForWrite()
		{
			if (behaviors == null) {
				// Only the dictionary is copied; each Behavior entry still refers to the object
				// the wrapped resource holds.
				behaviors = new Dictionary<String, Behavior>(wrapped.getBehaviorsForRead());
			}
			return behaviors;
		}

	}
}
