/*
 * Subscribes to change notifications across the object graph of a Scope and saves the scope
 * whenever something changes. Watch creates a watcher and has the nested TreeWalker walk filter
 * sets, filter collections, filters and setting values, passing each object it finds to Attach.
 * Attach hooks each object's collection or property events. When a collection changes, removed
 * items are detached, and added items are walked and attached, so new subtrees are watched as
 * well. A save follows only when the drive's auto-write-back flag is set and no visitor is active,
 * so notifications raised while saving do not start another save.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;

namespace Obrotro.GroupPolicy.PowerShellProvider
{
    /// <summary>
    /// Watch for changes in the Scope passed on construction, and if found,
    /// recursively attaching itself to watch for changes. Designed to not miss
    /// anything.
    /// </summary>
    internal class ModelWatcher {

        /// <summary>
        /// The watcher is not kept in a field here; it stays reachable through the event handlers
        /// it subscribes on the model objects.
        /// </summary>
        public static void Watch(DriveInfo drive, Scope scope) {
            var watcher = new ModelWatcher(drive, scope);

            // Tell TreeWalker to look for stuff that might change.
            TreeWalker.FindMutables(scope, watcher.Attach);
        }

        private ModelWatcher(DriveInfo drive, Scope scope) {
            this._drive = drive;
            this._scope = scope;
        }

        private DriveInfo _drive;
        private Scope _scope;
        
            
        /// <summary>
        /// Replace detaches the old items before it attaches the new ones. Move and Reset match no
        /// case, so nothing is attached or detached, but the handler still forwards to
        /// PropertyChanged and may save.
        /// </summary>
        private void CollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs e) 
        {
            // Changed the management of mutable objects that's subscribed.
            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems) {
                        Dispatch(item, this.Attach);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems) {
                        Dispatch(item, this.Detach);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (var item in e.OldItems) {
                        Dispatch(item, this.Detach);
                    }
                    foreach (var item in e.NewItems) {
                        Dispatch(item, this.Attach);
                    }
                    break;
            }

            // And any changes to those mutables triggers a write.
            PropertyChanged(sender, null);
        }

        private void PropertyChanged(
            object sender, 
            PropertyChangedEventArgs e) 
        {
            // When something in the model has been touched, the scope is saved.
            if (this._drive.AutoWriteBack && ! this._drive.HasActiveVisitor) {
                // AddVisitor makes HasActiveVisitor true for the length of Save, so a change fired
                // during the save skips the nested save. The finally block removes the visitor
                // even when Save throws, so later changes can still be written.
                try {
                    this._drive.AddVisitor();
                    this._scope.Save();
                } finally {
                    this._drive.RemoveVisitor();
                }
            }
        }

        /// <summary>
        /// Picks the static FindMutables overload whose first parameter type equals the object's
        /// exact runtime type. For example, a FilterSet added to the FilterSets collection resolves
        /// to the FilterSet overload. Because the type must match exactly, an object whose type is
        /// only derived from a parameter type, or only implements it, finds no overload here. Such
        /// objects go to FindSettingMutables.
        /// </summary>
        private static void Dispatch(object obj, Action<object> found) {
            var finder = typeof(TreeWalker).GetMethods().SingleOrDefault(
                method => 
                    method.IsStatic 
                    && method.Name == "FindMutables"
                    && method.GetParameters().First().ParameterType ==
                        obj.GetType());

            if (finder != null) {
                finder.Invoke(null, new Object[] {obj, found});
            } else {
                TreeWalker.FindSettingMutables(obj, found);
            }
        }

        /// <summary>
        /// An object that implements both interfaces gets only its collection event subscribed.
        /// Detach follows the same order so that unsubscribing mirrors subscribing. Attaching the
        /// same object twice adds the handler twice.
        /// </summary>
        private void Attach(object obj) {
            // add a watcher for changes.
            var coll = obj as INotifyCollectionChanged;
            if (coll != null) {
                coll.CollectionChanged += CollectionChanged;
            } else {
                var prop = obj as INotifyPropertyChanged;
                if(prop != null) {
                    prop.PropertyChanged += PropertyChanged;
                }
            }
        }

        private void Detach(object obj) {
            var coll = obj as INotifyCollectionChanged;
            if (coll != null) {
                coll.CollectionChanged -= CollectionChanged;
            } else {
                var prop = obj as INotifyPropertyChanged;
                if(prop != null) {
                    prop.PropertyChanged -= PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Each overload reports objects that may change to found and then recurses into their
        /// children. The walk runs from the Scope to its FilterSets collection, then to each
        /// FilterSet, then to its Filters collection and each node's filter. It also runs through
        /// each filter set's settings tree down to the setting values.
        /// </summary>
        private static class TreeWalker {
            /// <remarks>Not the prettiest code, seemed best balance between
            /// not changing API too much, limited code bloat. </remarks>
            public static void FindMutables(Scope s, Action<Object> found) {
                // The collection itself is reported, so filter sets that are added or removed
                // later raise CollectionChanged.
                found(s.FilterSets);
                foreach(var fs in s.FilterSets) {
                    FindMutables(fs, found);
                }
            }
            public static void FindMutables(FilterSet fs, Action<Object> found) {
                found(fs);
                FindMutables(fs.Filters, found);

                // SettingNode objects are not passed to found. Only their Setting values, and
                // those of their descendants, are reported.
                foreach(SettingNode setting in fs.Settings()) {
                    FindMutables(setting, found);
                }
            }

            public static void FindMutables(
                FilterCollection fc, 
                Action<Object> found) 
            {
                found(fc);
                foreach(var node in fc) {
                    FindMutables(node, found);
                }
            }
            
            public static void FindMutables(
                FilterNode node,
                Action<Object> found) 
            {
                FindMutables(node.Filter, found);
            }
            
            public static void FindMutables(
                IFilter filter,
                Action<Object> found) 
            {
                // Entirely a read-only curently.
                found(filter);
            }
            
            public static void FindMutables(
                SettingNode setting,
                Action<Object> found) 
            {
                foreach(SettingNode child in setting.Children){
                    FindMutables(child, found);
                }
                if(setting.Setting != null) {
                    FindSettingMutables(setting.Setting, found);
                }
            }

            /// <summary>
            /// Called for settings and their values.
            /// Adds a notification watcher for collections and objects
            /// of classes that are instrumented to track changes.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
            public static void FindSettingMutables(object obj, Action<Object> found) 
            {
                // Base, not very context sensitive business
                if (obj == null || Utilities.IsIgnoredType(obj.GetType())) {
                    // Null values and types that Utilities reports as ignored end the descent at
                    // this branch.
                    return;
                }

                // possibly mutable objects.
                found(obj);

                // Descend thru collections
                var setColl = obj as INotifyCollectionChanged;
                if (setColl != null) {
                    // Collection items are walked in addition to the collection's own properties,
                    // which are read below.
                    foreach (var settingMem in (IEnumerable)setColl) {
                        FindSettingMutables(settingMem, found);
                    }
                }

                // Descend members
                var members = from prop in obj.GetType().GetProperties()
                                  where !prop.GetIndexParameters().Any() 
                                  select prop;
                // Only properties without index parameters are read. A getter that throws skips
                // just that property, so the rest of the object is still walked.
                foreach (var memb in members) {
                    try {
                        FindSettingMutables(memb.GetValue(obj, null), found);
                    } catch(Exception) {
                        // Eat exceptions in read properties.
                    }
                }
            }
        }
    }
}
