/*
 * Wraps one group policy setting held in a COM group (IGPFSetting) as a typed data object that can
 * be edited and saved back. Values read from COM and values derived from them are cached lazily in
 * a transactional property bag, and clearing the bag makes the next read reload them. The static
 * LoadDocument matches in-memory settings to the group's COM settings and hands each one its COM
 * object. BeginEdit makes a linked copy, and Commit validates that copy and copies it back into
 * the original. SaveDocument then writes configured settings to the group and deletes unconfigured
 * ones; keepComObjects decides whether COM references are held after a load or save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.DataModel.Resources;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Microsoft.Practices.Unity;
using ScriptingLib;
using System.Text;
using System.Runtime.InteropServices;

namespace Obrotro.GroupPolicy.DataModel
{
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "FxCop bug")]
	[DebuggerDisplay("SettingInstance {Definition.Name}")]
	public class SettingInstance : INotifyPropertyChanged
	{
		/// <summary>
		/// Metadata key for the comment; lookups ignore case because Metadata builds its dictionary
		/// with OrdinalIgnoreCase.
		/// </summary>
		const string CommentMetaData = "COMMENT";

		/// <summary>
		/// Holds the cached Comment, Configured, State, DataObject, Metadata and Parameters values,
		/// plus the PropertyChanged handlers; Clear empties the cache so each getter reloads.
		/// </summary>
		readonly TransactionalPropertyBag _propertyBag;
		readonly IUnityContainer _container;
		/// <summary>
		/// Changed only through ReplaceGpfSetting, so a replaced COM object is released.
		/// </summary>
		IGPFSetting _gpfSetting;
		/// <summary>
		/// Set only on copies made by BeginEdit; Commit requires it and copies the edit back into
		/// it.
		/// </summary>
		SettingInstance _baseSetting;

		/// <summary>
		/// Value written for a null property, looked up by ConvertToParameter; it has an entry for
		/// each type GetValueType can return.
		/// </summary>
		static readonly IDictionary<GPFParameterValueType, object> _defaultValues = new ReadOnlyDictionary<GPFParameterValueType, object>(new Dictionary<GPFParameterValueType, object>
		{
			{ GPFParameterValueType.gpfsvString, string.Empty },
			{ GPFParameterValueType.gpfsvBoolean, false },
			{ GPFParameterValueType.gpfsvComplex, 0 },
			{ GPFParameterValueType.gpfsvSingleLineStringArray, new byte[0] },
		});

		internal SettingInstance(IUnityContainer container, SettingDefinition defition)
		{
			_propertyBag = new TransactionalPropertyBag(this);

			_container = container;
			Definition = defition;
		}

		public SettingDefinition Definition { get; private set; }

		public string Comment
		{
			get
			{
				// A null here means not loaded yet or cleared; the first read falls back to the
				// COMMENT metadata, then to empty, and caches the result.
				string comment = _propertyBag.Get<string>("Comment");
				if (comment == null)
				{
					comment = Metadata.ValueOrDefault(CommentMetaData) ?? string.Empty;

					_propertyBag.Set("Comment", comment);
				}

				return comment;
			}
			set
			{
				_propertyBag.Set("Comment", value ?? string.Empty);
			}
		}

		public State State
		{
			get
			{
				// Reads State from the data object only if it is already built; otherwise it takes
				// the raw State parameter without building the object, defaulting to
				// NotConfigured.
				var dataObject = _propertyBag.Get<object>("DataObject");
				object state;
				if (dataObject != null)
					state = Definition.SettingType.GetProperty("State").GetValue(dataObject, null);
				else
					state = Parameters.ValueOrDefault("State") ?? State.NotConfigured;

				return (State)state;
			}
			set
			{
				// Going through DataObject builds the object first if needed.
				Definition.SettingType.GetProperty("State").SetValue(DataObject, value, null);
			}
		}

		public bool Configured
		{
			get
			{
				// Derived from State on first read, then kept current by SettingChanged and
				// SetConfigured.
				bool? value = _propertyBag.Get<bool?>("Configured");
				if (value == null)
				{
					value = State != State.NotConfigured;
					_propertyBag.Set("Configured", value);
				}

				return value.Value;
			}
			private set { _propertyBag.Set("Configured", value); }
		}

		public object DataObject
		{
			get
			{
				var dataObject = _propertyBag.Get<object>("DataObject");
				if (dataObject == null)
				{
					// PrepDataObject builds it from Parameters and subscribes SettingChanged.
					dataObject = PrepDataObject();
					_propertyBag.Set("DataObject", dataObject);
				}

				return dataObject;
			}
		}

		IDictionary<string, string> Metadata
		{
			get
			{
				var metadata = _propertyBag.Get<IDictionary<string, string>>("Metadata");
				if (metadata == null)
				{
					if (_gpfSetting != null)
					{
#pragma warning disable 612,618
						using (ComDisposer disposer = new ComDisposer())
						{
							var unwrap = disposer.Unwrap<IGPFMetaDataString>(_gpfSetting.MetaData);
							// Surrounding double quotes are stripped from each text; two names
							// equal ignoring case make ToDictionary throw.
							metadata = unwrap.ToDictionary(m => m.Name, m => m.Text.Trim('"'), StringComparer.OrdinalIgnoreCase);
						}
#pragma warning restore 612,618
					}
					else
					{
						// With no COM setting, the metadata is empty, so Comment becomes empty.
						metadata = new Dictionary<string, string>();
					}

					_propertyBag.Set("Metadata", metadata);
				}

				return metadata;
			}
		}

		IDictionary<string, object> Parameters
		{
			get
			{
				var parameters = _propertyBag.Get<IDictionary<string, object>>("Parameters");
				if (parameters == null)
				{
					if (_gpfSetting != null)
					{
						using (var com = new ComDisposer())
						{
							// Collects parameters from all inputs, keeping only names that match a
							// public property of the setting type; a name repeated across inputs
							// makes ToDictionary throw.
							var r = from i in com.Unwrap<IGPFInput>(_gpfSetting.Inputs)
								from p in com.Unwrap<IGPFParameter>(i.Parameters)
								where Definition.SettingType.GetProperty(p.Name) != null
								select new { p.Name, Value = p.Value };

							parameters = new ReadOnlyDictionary<string, object>(r.ToDictionary(p => p.Name, p => p.Value));
						}
					}
					else
					{
						parameters = ReadOnlyDictionary<string, object>.Empty;
					}

					_propertyBag.Set("Parameters", parameters);
				}

				return parameters;
			}
		}

		public void RevertToDefault()
		{
			State = State.NotConfigured;
			Comment = string.Empty;
			// Each default is applied after State is set, so it is not overwritten.
			foreach (var kv in Definition.Defaults)
			{
				SetProperty(DataObject, kv.Key, kv.Value);
			}
		}

		public SettingInstance BeginEdit()
		{
			// Edits are refused when the resolved filter set is a read-only template.
			Template template = _container.Resolve<FilterSetBase>() as Template;
			if (template != null && template.ReadOnly)
			{
				throw new InvalidOperationException(Strings.ModifyReadOnlyTemplate(template.Name));
			}

			SettingInstance edit = new SettingInstance(_container, Definition);
			// The copy shares this instance's COM setting object; ReplaceGpfSetting does not
			// release a reference it is given again.
			edit.CopyFrom(this, true);
			edit._baseSetting = this;

			return edit;
		}

		public void Commit()
		{
			if (_baseSetting == null) throw new InvalidOperationException();

			Validate();

			// Reset all defined defaults for settings that are not enabled
			var state = State;
			// Settings that are not enabled have their properties reset to defaults; State is set
			// again afterwards in case a default changed it.
			if (state != State.Enabled)
			{
				foreach (var kv in Definition.Defaults)
				{
					SetProperty(DataObject, kv.Key, kv.Value);
				}

				State = state;
			}

			// Copies the edited values and the COM reference back into the original.
			_baseSetting.CopyFrom(this, true);
		}

		internal void CopyFrom(SettingInstance rhs, bool takeComObjects)
		{
			Definition = rhs.Definition;

			if (takeComObjects)
				ReplaceGpfSetting(rhs._gpfSetting);

			// Clearing makes DataObject below build a fresh object from this instance's Parameters
			// before rhs's property values overwrite it.
			_propertyBag.Clear();

			_propertyBag.Set("Metadata", new Dictionary<string, string>(rhs.Metadata));
			_propertyBag.Set("Comment", rhs.Comment);

			foreach (PropertyInfo property in Definition.SettingType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				// Indexed properties are skipped; read-only properties are handled only if they
				// are string collections.
				if (property.GetIndexParameters().Length == 0)
				{
					SetProperty(DataObject, property, property.GetValue(rhs.DataObject, null));
				}
			}
		}

		void Validate()
		{
			var dataObject = _propertyBag.Get<object>("DataObject");
			// If the data object was never built, nothing was edited, so nothing is validated.
			if (dataObject == null) return;

			try
			{
				var validateMethod = Definition.SettingType.GetMethod("Validate");
				if (validateMethod != null)
					validateMethod.Invoke(dataObject, null);
			}
			catch (TargetInvocationException invocation)
			{
				// Unwraps the reflection wrapper so the caller sees the Validate message.
				throw new InvalidOperationException(invocation.InnerException.Message, invocation.InnerException);
			}
		}

		internal static IEnumerable<SettingInstance> LoadDocument(IGPFGroup gpfGroup, IEnumerable<SettingInstance> settings, bool keepComObjects)
		{
#pragma warning disable 612,618
			using (var com = new ComDisposer())
			{
				var visited = new List<IGPFSetting>();
				var gpfSettings = gpfGroup.Settings.Cast<IGPFSetting>().ToArray();

				// Left outer join on FullInternalName, so each setting is paired with each
				// matching COM setting, or with null. For example, with settings A and B and COM
				// settings for A and X, A loads from its COM setting, B loads with null and reads
				// as NotConfigured, and X becomes a new uninstalled instance.
				var joinSettings =
					settings.GroupJoin(gpfSettings,
									   setting => setting.Definition.FullInternalName,
									   gpfSetting => com.Add(gpfSetting.Type).FullInternalName(),
									   (setting, g) => new { setting, g })
							.SelectMany(a => a.g.DefaultIfEmpty(), (a, gpfSetting) => new { a.setting, gpfSetting });

				foreach (var s in joinSettings)
				{
					visited.Add(s.gpfSetting);

					// Uninstalled types with known definitions load their raw data only when COM
					// objects are kept.
					if (s.setting.Definition.InstalledSettingType)
					{
						s.setting.LoadDocument(s.gpfSetting, keepComObjects);
					}
					else if (keepComObjects && s.gpfSetting != null)
					{
						s.setting.LoadUninstalled(s.gpfSetting);
					}
				}

				var newSettings = new List<SettingInstance>();
				foreach (var gpfSetting in gpfSettings.Except(visited))
				{
					// Needs at least one input setting whenever an unmatched COM setting exists.
					var container = settings.First()._container;

					var setting = new SettingInstance(container, SettingDefinition.CreateNullDefinition(gpfSetting.Type));
					setting.LoadUninstalled(gpfSetting);

					newSettings.Add(setting);
				}

				return newSettings;
			}
#pragma warning restore 612,618
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "unused")]
		void LoadDocument(IGPFSetting setting, bool keepComObjects)
		{
			ReplaceGpfSetting(setting);

			var dataObject = _propertyBag.Get<object>("DataObject");
			// Unhooks from the old data object before clearing, so it no longer updates this
			// instance.
			if (dataObject != null) ((INotifyPropertyChanged)dataObject).PropertyChanged -= SettingChanged;
			_propertyBag.Clear();
			if (setting != null && !keepComObjects)
			{
				// Force eager load from COM
				var unused = Metadata;
				var unused2 = Parameters;

				ReplaceGpfSetting(null);
			}
		}

		void LoadUninstalled(IGPFSetting setting)
		{
			ReplaceGpfSetting(setting);

#pragma warning disable 612,618
			using (var com = new ComDisposer())
			{
				// Takes every parameter except State; byte arrays are decoded as UTF-16, split on
				// NUL, and stored as read-only string lists. The cast requires the definition to
				// create a NullDataObject.
				var r = from i in com.Unwrap<IGPFInput>(_gpfSetting.Inputs)
					from p in com.Unwrap<IGPFParameter>(i.Parameters)
					where p.Name != "State"
					select new { p.Name, Value =
						p.Value is byte[]
							? new System.Collections.ObjectModel.ReadOnlyCollection<string>(Encoding.Unicode.GetString((byte[])p.Value).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
							: p.Value };

				var parameters = r.ToDictionary(p => p.Name, p => p.Value);

				((NullDataObject)DataObject).UnknownData = new ReadOnlyDictionary<string, object>(parameters);
			}
#pragma warning restore 612,618
		}

		internal static void SaveDocument(IGPFGroup gpfGroup, IEnumerable<SettingInstance> settings, bool keepComObjects)
		{
			foreach (var setting in settings)
			{
				setting.SaveDocument(gpfGroup, keepComObjects);
			}
		}

		void SaveDocument(IGPFGroup group, bool keepComObjects)
		{
			// In kept mode, an unread data object and comment mean nothing changed since load, so
			// nothing is written.
			if (keepComObjects && _propertyBag.Get<object>("DataObject") == null && _propertyBag.Get<string>("Comment") == null)
			{
				return;
			}

#pragma warning disable 612,618
			using (var com = new ComDisposer())
			{
				// An unconfigured setting is removed: the kept COM object is deleted directly, or
				// else one is looked up by its generated name and deleted if found.
				if (!Configured)
				{
					if (keepComObjects && _gpfSetting != null)
					{
						_gpfSetting.Delete();
						ReplaceGpfSetting(null);
					}
					else
					{
						IGPFSetting newSetting = com.Add(com.Add(group.Settings)[CreateGpfSettingName(group)]);
						if (newSetting != null)
						{
							newSetting.Delete();
						}
					}

					return;
				}

				// Uninstalled types are not written back, so their stored COM data stays as
				// loaded.
				if (!Definition.InstalledSettingType)
					return;

				try
				{
					Validate();
				}
				catch (Exception ex)
				{
					Log.Dump(ex);
					// Logs the error and prefixes the setting type name.
					throw new InvalidOperationException(Definition.SettingTypeName + ": " + ex.Message, ex);
				}

				IGPFSetting newGpfSetting;
				// Kept mode reuses the held COM object and renames it; otherwise a temporary one
				// is registered for release with com.
				if (keepComObjects)
				{
					if (_gpfSetting == null)
						_gpfSetting = group.EnsureSetting(CreateGpfSettingName(group), Definition.GpfObjectType);
					else
						_gpfSetting.Name = CreateGpfSettingName(group);
					newGpfSetting = _gpfSetting;
				}
				else
				{
					newGpfSetting = com.Add(group.EnsureSetting(CreateGpfSettingName(group), Definition.GpfObjectType));
				}

				newGpfSetting.EnsureMetaData(com, CommentMetaData, Comment ?? string.Empty);

				// Each parameter declared by the object type's inputs is ensured, then written
				// from the data object property with the same name.
				foreach (var inputType in com.Unwrap<IGPFInputType>(Definition.GpfObjectType.Inputs))
				{
					var settingInput = com.Add(com.Add(newGpfSetting.Inputs)[inputType.Name]);

					var parameterTypes = com.Unwrap<IGPFParameterType>(inputType.Parameters);
					var parameters = parameterTypes.Select(pt => settingInput.EnsureParameter(com, pt.Name)).ToArray();

					foreach (var parameter in parameters)
					{
						var property = Definition.SettingType.GetProperty(parameter.Name);
						var type = GetValueType(property.PropertyType);

						parameter.SetValue(type, ConvertToParameter(type, property.GetValue(DataObject, null)));
					}
				}
			}
#pragma warning restore 612,618
		}

		string CreateGpfSettingName(IGPFGroup group)
		{
			// For example, type name "A.B" gives "setting_" plus the encoded group name plus
			// "_AB".
			return "setting_" + group.GetBaseEncodedName() + "_" + Definition.SettingTypeName.Replace(".", string.Empty);
		}

		static GPFParameterValueType GetValueType(Type t)
		{
			// The collection check comes before the name switch, so List<string> maps to a string
			// array; any other type not handled below throws.
			if (t.IsEnum)
				return GPFParameterValueType.gpfsvComplex;
			if (typeof(ICollection<string>).IsAssignableFrom(t))
				return GPFParameterValueType.gpfsvSingleLineStringArray;

			switch (t.Name)
			{
				case "String":
					return GPFParameterValueType.gpfsvString;
				case "Int32":
					return GPFParameterValueType.gpfsvComplex;
				case "Boolean":
					return GPFParameterValueType.gpfsvBoolean;
				default:
					throw new ArgumentException("Cannot translate type " + t, "t");
			}
		}

		/// <summary>
		/// Converts a property value into what a parameter of gpfType holds: the stored default for
		/// a null value, UTF-16 bytes for a string collection, and the value itself otherwise.
		/// </summary>
		static object ConvertToParameter(GPFParameterValueType gpfType, object value)
		{
			if (value == null)
			{
				return _defaultValues[gpfType];
			}
			else if (gpfType == GPFParameterValueType.gpfsvSingleLineStringArray)
			{
				IEnumerable<string> collection = (IEnumerable<string>)value;

				if (!collection.Any())
					return new byte[0];

				// For ["a","b"] the joined string is "a\0b\0\0", which ends in a double NUL; an
				// empty collection gives an empty byte array.
				IEnumerable<string> withEmpty = collection.Concat(new[] { "\0" });
				string joined = string.Join("\0", withEmpty.ToArray());
				return Encoding.Unicode.GetBytes(joined);
			}

			return value;
		}

		INotifyPropertyChanged PrepDataObject()
		{
			INotifyPropertyChanged dataObject = Definition.CreateDataObject();
			dataObject.PropertyChanged += SettingChanged;

			var state = Parameters.ValueOrDefault("State") ?? State.NotConfigured;
			// State is applied first; other parameters are copied only for Enabled settings, so
			// other states keep the type's own values.
			SetProperty(dataObject, Definition.SettingType.GetProperty("State"), state);

			if ((State)state == State.Enabled)
			{
				foreach (var p in Parameters.Where(p => p.Key != "State"))
				{
					SetProperty(dataObject, Definition.SettingType.GetProperty(p.Key), p.Value);
				}
			}

			return dataObject;
		}

		void SettingChanged(object sender, PropertyChangedEventArgs e)
		{
			// An empty property name means all properties changed; the cached State and Configured
			// are refreshed.
			if (String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "State")
			{
				var state = State;
				_propertyBag.Set("State", state);
				Configured = state != State.NotConfigured;
			}
		}

		/// <summary>
		/// Refreshes the cached State and Configured from the current State on demand.
		/// </summary>
		public void SetConfigured()
		{
			var state = State;
			_propertyBag.Set("State", state);
			Configured = state != State.NotConfigured;
		}

		internal static void SetProperty(object obj, PropertyInfo property, object value)
		{
			// Any setter, even a private one, is used directly; without one, only string
			// collection properties are changed, by clearing and refilling them.
			if (property.GetSetMethod(true) != null)
			{
				property.SetValue(obj, value, null);
			}
			else if (typeof(ICollection<string>).IsAssignableFrom(property.PropertyType))
			{
				var collection = (ICollection<string>)property.GetValue(obj, null);
				collection.Clear();

				var sourceValues = value as ICollection<string>;
				if (sourceValues != null)
				{
					foreach (var item in sourceValues)
						collection.Add(item);
				}
				else if (value is byte[])
				{
					// Bytes are read as UTF-16 and split on NUL characters.
					string valueString = Encoding.Unicode.GetString((byte[])value);
					foreach (var str in valueString.Split(new[] { "\0" }, StringSplitOptions.RemoveEmptyEntries))
						collection.Add(str);
				}
				else if (value is String)
				{
					// Strings are split on the two-character sequence backslash and zero, not on
					// NUL.
					foreach (var str in ((String)value).Split(new[] { "\\0" }, StringSplitOptions.RemoveEmptyEntries))
						collection.Add(str);
				}
				else
				{
					throw new ArgumentException(Strings.ErrorCantTranslate(value.ToString(), property.PropertyType.ToString()), "value");
				}
			}
		}

		void ReplaceGpfSetting(IGPFSetting setting)
		{
#pragma warning disable 612,618
			// Releases the previous COM object unless the same one is passed again; passing null
			// releases it and clears the field.
			if (_gpfSetting != null && _gpfSetting != setting)
			{
				ComDisposer.Release(_gpfSetting);
				_gpfSetting = null;
			}

			_gpfSetting = setting;
#pragma warning restore 612,618
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			// Handlers are stored in the property bag, which raises change events for its values.
			add { _propertyBag.AddPropertyChangedHandler(this, value); }
			remove { _propertyBag.RemovePropertyChangedHandler(this, value); }
		}
	}
}
