/*
 * Lets several dictionaries that name the same source share one loaded copy. The first one to set
 * a given Uri as Source loads it and registers itself in a static cache. Every later one merges
 * that cached instance instead of parsing the source again.
 */
using System.Windows;
using System.Collections.Generic;
using System;

namespace Obrotro.Console.CommonControls
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        #region Private instance properties

        /// <summary>
        /// Shared by all instances for the life of the process and never emptied.
        /// </summary>
        private static readonly Dictionary<Uri, ResourceDictionary> SharedDictionaries = new Dictionary<Uri, ResourceDictionary>();
        private Uri sourceUri;
        #endregion
        
        #region Public instance properties
        /// <summary>
        /// Shared resource dictionary source.
        /// </summary>
        public new Uri Source
        {
            get
            {
                return this.sourceUri;
            }
            set
            {
                this.sourceUri = value;
                if (!SharedDictionaries.ContainsKey(value))
                {
                    base.Source = value;
                    SharedDictionaries.Add(value, this);
                }
                else
                {
                    this.MergedDictionaries.Add(SharedDictionaries[this.sourceUri]);
                }
            }
        }
        #endregion
    }
}
