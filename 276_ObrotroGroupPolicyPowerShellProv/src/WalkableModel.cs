/*
 * Holds the pieces shared by the provider's path walks. PathElements maps the user and computer
 * phases to their path names and back, case-insensitively. ModelVisitor carries a walk's settings
 * and collects its outcome. Walkers call Process for each item; it applies the filter, include and
 * exclude patterns and ShouldProcess, then runs the handler registered for the item's type.
 * Finished is called at the end and passes whether any handler matched, with the visited scopes,
 * to FinishedAction. Either call stops the walk with UserBreakException once the provider is
 * stopping. ActionProperty exposes a getter and setter pair as a PowerShell property.
 */
#region usings

using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Diagnostics.CodeAnalysis;

using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.DataModel;

#endregion

namespace Obrotro.GroupPolicy.PowerShellProvider
{
    internal static class PathElements
    {
        #region Constants

        public const string User = "User";
        public const string Server = "Computer";
        public const string Filters = "Filters";
        public const string Settings = "Settings";

        public static readonly IDictionary<Phase, string> PhaseToElement;
        public static readonly IDictionary<string, Phase> ElementToPhase;

        #endregion

        #region Constructors

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static PathElements()
        {
            var phaseToElement = new Dictionary<Phase, string>();
            // Case-insensitive, so "computer" and "COMPUTER" both map to Phase.Computer.
            var elementToPhase = new Dictionary<string, Phase>(StringComparer.CurrentCultureIgnoreCase);
            phaseToElement[Phase.User] = User;
            phaseToElement[Phase.Computer] = Server;
            // The reverse map is built from the forward one, so a phase added to phaseToElement
            // appears in both maps.
            foreach (var pair in phaseToElement)
            {
                elementToPhase[pair.Value] = pair.Key;
            }
            PhaseToElement = new ReadOnlyDictionary<Phase, string>(phaseToElement);
            ElementToPhase = new ReadOnlyDictionary<string, Phase>(elementToPhase);
        }

        #endregion
    }

    internal class ModelVisitor
    {
        #region Fields

        /// <summary>
        /// Set once any handler returns true and reported by Finished; nothing in this class resets
        /// it.
        /// </summary>
        private bool _matched;

        private Provider _provider;
        /// <summary>
        /// Empty by default, so the include and exclude checks in AcceptItem pass when no patterns
        /// are given.
        /// </summary>
        private IEnumerable<WildcardPattern> _includePatterns = new WildcardPattern[0];
        private IEnumerable<WildcardPattern> _excludePatterns = new WildcardPattern[0];
        private WildcardPattern _filterPattern;

        /// <summary>
        /// Keyed by the exact type T given to Process, so a handler registered for a base type is
        /// not used for a derived T.
        /// </summary>
        private Dictionary<Type,Delegate> _handlers = new Dictionary<Type, Delegate>();

        #endregion

        #region Constructors

        /// <summary>
        /// Without a provider, UserBreak stays false. By default items count as unmatched and
        /// Finished does nothing.
        /// </summary>
        public ModelVisitor(ResolvePathTarget target)
        {
            Target = target;
            VisitedScopes = new Dictionary<string, IScope>();
            FilterItems = true;
            IncludeHidden = true;
            DefaultHandler = (s, o) => false;
            FinishedAction = (b, s) => { };
        }

        public ModelVisitor(Provider provider, ResolvePathTarget target, System.Collections.ObjectModel.Collection<string> include, System.Collections.ObjectModel.Collection<string> exclude) : this(target)
        {
            _provider = provider;

            if (include != null && include.Count > 0)
            {
                // The query is deferred, so new WildcardPattern objects are built each time
                // AcceptItem enumerates it.
                _includePatterns = from s in include select new WildcardPattern(s, WildcardOptions.Compiled | WildcardOptions.IgnoreCase);
            }
            if (!string.IsNullOrEmpty(_provider.Filter))
            {
                // The provider's Filter is kept apart from the include patterns, so an item must
                // satisfy Filter and also match at least one Include pattern.
                _filterPattern = new WildcardPattern(_provider.Filter, WildcardOptions.Compiled | WildcardOptions.IgnoreCase);
            }
            if (exclude != null && exclude.Count > 0)
            {
                _excludePatterns = from s in exclude select new WildcardPattern(s, WildcardOptions.Compiled | WildcardOptions.IgnoreCase);
            }
        }

        #endregion

        #region Properties

        public ResolvePathTarget Target { get; set; }
        public IDictionary<string, IScope> VisitedScopes { get; private set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public bool Recurse { get; set; }

        public bool ReadOnly { get; set; }

        public string ShouldProcessAction { get; set; }

        public bool FilterItems
        {
            get;
            set;
        }

        public bool IncludeHidden
        {
            get;
            set;
        }

        public Obrotro.GroupPolicy.Utilities.VersionToken SupportedVersions
        {
            get;
            set;
        }

        public bool AutoWriteBack
        {
            get;
            set;
        }

        public Func<object, string, bool> DefaultHandler
        {
            get;
            set;
        }

        public Action<bool, IEnumerable<KeyValuePair<string, IScope>>> FinishedAction
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A later call for the same T replaces the earlier handler.
        /// </summary>
        public void AssignHandler<T>(Func<T, string, bool> action)
        {
            _handlers[typeof(T)] = action;
        }

        public void Process<T>(string parentPath, string item, T obj)
        {
            if (UserBreak)
            {
                throw new UserBreakException();
            }
            // Rejected items are skipped before any handler runs and leave the matched result
            // unchanged.
            if (FilterItems && !AcceptItem(parentPath, item))
            {
                return;
            }

            Delegate handler;
            if (!_handlers.TryGetValue(typeof(T), out handler))
            {
                handler = DefaultHandler;
            }
            try
            {
                // Invoked by reflection because handlers are stored as an untyped Delegate. The
                // second argument is the full path: parent "User" and item "Settings" give
                // "User\Settings" on Windows.
                _matched |= (bool)handler.Method.Invoke(handler.Target, new object[] { obj, Path.Combine(parentPath, item) });
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                Exception unwound = ex;
                // Strips nested reflection wrappers, so callers see the handler's own exception.
                do
                {
                    unwound = unwound.InnerException;
                } while (unwound is System.Reflection.TargetInvocationException);
                throw unwound;
            }
        }

        /// <summary>
        /// An item must match the filter, any include pattern and no exclude pattern. With no patterns, every
        /// item passes. ShouldProcess is asked last, so the user is never prompted for items
        /// already filtered out.
        /// </summary>
        public bool AcceptItem(string parentPath, string item)
        {
            if (_filterPattern != null && !_filterPattern.IsMatch(item))
            {
                return false;
            }
            if (_includePatterns.Any() && !_includePatterns.Any(p => p.IsMatch(item)))
            {
                return false;
            }
            if (_excludePatterns.Any(p => p.IsMatch(item)))
            {
                return false;
            }
            // A declined prompt rejects only this item; the walk goes on with the next one.
            if (ShouldProcessAction != null
                && !_provider.ShouldProcess(Path.Combine(parentPath, item), ShouldProcessAction))
            {
                return false;
            }
            return true;
        }

        public void Finished()
        {
            if (UserBreak)
            {
                throw new UserBreakException();
            }
            // The first argument is true if any handler matched during the walk.
            FinishedAction.Invoke(_matched, VisitedScopes);
        }

        private bool UserBreak
        {
            get
            {
                // Stopping becomes true when the user interrupts the command, for example with
                // Ctrl+C.
                return _provider != null && _provider.Stopping;
            }
        }

        #endregion
    }

    /// <summary>
    /// Presents a getter and setter pair as a PowerShell note property whose value is computed on
    /// each read.
    /// </summary>
    public class ActionProperty<T> : PSNoteProperty
    {
        #region Fields

        private Func<T> _getter;
        private Action<T> _setter;

        #endregion

        #region Constructors

        public ActionProperty(string name, Func<T> getter, Action<T> setter) : base(name, null)
        {
            _getter = getter;
            _setter = setter;
        }

        /// <summary>
        /// Builds the pair from a component-model descriptor; a read-only descriptor gives no
        /// setter, so IsSettable is false.
        /// </summary>
        public ActionProperty(System.ComponentModel.PropertyDescriptor descriptor, object item) : base(descriptor.Name, null)
        {
            _getter = () => (T)descriptor.GetValue(item);
            if (!descriptor.IsReadOnly)
            {
                _setter = (o) => descriptor.SetValue(item, o);
            }
        }

        #endregion

        #region Properties

        public override object Value
        {
            get
            {
                return _getter();
            }
            set
            {
                if (_setter == null) {
                    throw new InvalidOperationException();
                }
                // Incoming values are converted to T before the setter runs.
                _setter(Utilities.Convert<T>(value));
            }
        }

        #endregion

        #region Overrides

        public override string TypeNameOfValue
        {
            get { return typeof(T).FullName; }
        }

        public override bool IsGettable
        {
            get
            {
                return _getter != null;
            }
        }

        public override bool IsSettable
        {
            get
            {
                return _setter != null;
            }
        }

        public override PSMemberTypes MemberType
        {
            // Reported as a code property, although the class derives from PSNoteProperty.
            get { return PSMemberTypes.CodeProperty; }
        }

        public override PSMemberInfo Copy()
        {
            // The copy shares the same delegates, so it reads and writes the same underlying
            // value.
            return new ActionProperty<T>(Name, _getter, _setter);
        }

        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(TypeNameOfValue);
            builder.Append(" ");
            builder.Append(Name);
            builder.Append("=");
            // Reading Value runs the getter, giving text such as "System.String Key=abc".
            builder.Append(Value);
            return builder.ToString();
        }

        #endregion
    }

}
