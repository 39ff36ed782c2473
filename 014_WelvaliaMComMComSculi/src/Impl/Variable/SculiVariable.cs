using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Welvalia.MCom.Internal;
using Welvalia.MCom.Internal.Wrapper;
using Welvalia.MCom.MComSculi.Variable;
using Welvalia.Sculi;
using Welvalia.MCom.Connection;
using Welvalia.MCom.ConnectionLayer.Util;
using Welvalia.MCom.SpsMonitoring.Variable;
using Welvalia.MCom.CommunicationLayer.Impl.Variable;

namespace Welvalia.MCom.MComSculi.Impl.Variable
{
	[Guid("239A6C87-124D-4CF4-A3C7-EE2C3BD0DA50")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public partial class SculiVariable : ISculiVariable, ISculiVariableSingle, ISculiTransaction, ISculiMComVariable
	{
		private readonly IVariable _peer;
		private object _BackupValue;
		private SculiVariableProviderWrapper _variableProviderWrapper;
		private string _oldValue = "";
		private bool _valueChanged;
		private bool _isWriting;
		private bool _initial = true;
		private MComVariableValueChangedEvent _sculiMcomVariableChangedEvent;
		private bool _readRequested;
		private int _varType;
		private bool _isRegistered;
		private string _minValue;
		private string _maxValue;
		private object _defaultValue;

		public SculiVariable(IVariable peer, SculiVariableProviderWrapper variableProviderWrapper)
		{
			_peer = peer;
			_variableProviderWrapper = variableProviderWrapper;
		}


		public void SetSculiMcomVariableChangedListener(int callbackPointer)
		{
			// The int is taken as a native function pointer. The delegate type must match the
			// signature of the client's callback.
			_sculiMcomVariableChangedEvent = (MComVariableValueChangedEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(MComVariableValueChangedEvent));
		}


		/// <summary>
		///     Retourniert die Beschreibung in der avigten Landessprache
		/// </summary>
		/// <param name="isoLanguage">Sprachkuerzel wie zB de, en, fr...</param>
		/// <returns> die Beschreibung in der Sprache isoLanguage</returns>
		public string DescriptionByLanguage(string isoLanguage)
		{
			return _peer.DescriptionByLanguage(isoLanguage);
		}


		/// <summary>
		/// Updatet die Variable wenn der Variablenstate nicht Invalid ist. Wenn der Variablenstate
		/// Running ist wird falls sich der update State noch geändert hat wird die Variable neu registriert.
		/// Dieses passiert immer bei einem reconnect.
		/// </summary>
		public void Update()
		{
			if (_variableProviderWrapper.IsConnected)
			{
				if (_peer.VariableState != VariableState.Invalid)
				{
					// Variable information is fetched again unless the variable is already Running
					// or Resolving.
					if (_peer.VariableState != VariableState.Running && _peer.VariableState != VariableState.Resolving)
					{
						_variableProviderWrapper.RetrieveVariableInformationAsync(_peer.Identifier.GetIdentifier());
					}
					// The update state is set to Registering before the register call, so a later
					// Update does not register the same variable twice while the request is in
					// flight.
					if (_peer.VariableState == VariableState.Running && _peer.VariableUpdateState != VariableUpdateState.Registering &&
						_peer.VariableUpdateState != VariableUpdateState.Registered)
					{
						((CommunicationLayer.Impl.Variable.Variable)_peer).VariableUpdateState = VariableUpdateState.Registering;
						_variableProviderWrapper.RegisterVariableForUpdate(_peer.Identifier.GetIdentifier());
					}
				}
				// The clean-up timer restarts on every Update while connected, including for
				// invalid variables.
				_variableProviderWrapper.RestartCleanUpTimer();
			}

		}

		/// <summary>
		/// Starts save transaction scope.
		/// </summary>
		/// <returns></returns>
		public bool StartTransaction()
		{
			// The backup holds the converted value from the Value getter. A rollback writes it
			// back through the setter and so goes through the same asynchronous write path.
			_BackupValue = Value;
			return true;
		}

		/// <summary>
		/// Rolls back transaction scope and resets the variables state to the backup value.
		/// </summary>
		public void RollbackTransaction()
		{
			// A value read while the peer had no current value is stored as "", not null, so the
			// rollback still writes "".
			if (_BackupValue != null)
			{
				Value = _BackupValue;
			}
		}

		/// <summary>
		/// Finishes transaction scope.
		/// </summary>
		public void CommitTransaction()
		{
			_BackupValue = null;
		}

		/// <summary>
		/// Method is called to tell the variable, that an client requests a new value for it.
		/// </summary>
		public void DoUpdate()
		{
			// Captures the current string as the baseline for change detection before the update
			// starts. Repeated calls do nothing until ReadRequested is reset to false.
			if (!_readRequested)
			{
				if (_peer.CurrentValue != null)
				{
					_oldValue = _peer.CurrentValue.AsString();
				}
				_readRequested = true;
				Update();
			}
		}

		/// <summary>
		/// Is called by the provider, when a value is read from the variable.
		/// </summary>
		public bool ReadRequested
		{
			get { return _readRequested; }
			set { _readRequested = value; }
		}

		/// <summary>
		/// Is called by the provider, when the variables value changed.
		/// </summary>
		public bool ValueChanged
		{
			get { return _valueChanged; }
		}


		/// <summary>
		/// Used by Sculi to store the type of the variable.
		/// </summary>
		public int VarType
		{
			get { return _varType; }
			set { _varType = value; }
		}

		/// <summary>
		/// Get method used by Sculi to retrieve the current value of the variable in Sculi Format.
		/// </summary>
		public object ValueAsVariant
		{
			get
			{
				if (_peer.CurrentValue != null)
				{
					string value = _peer.CurrentValue.AsString();

					return GetObjectValue(value);
				}
				// With no current value, a neutral value is returned per Sculi type code: 1 gives
				// int 0, 2 gives float 0, 3 gives "", and 4 gives int 0. Unknown codes give "".
				switch (_varType)
				{
					case 1: return 0;
					case 2: return AsFloat("0.0");
					case 3: return "";
					case 4: return 0;
				}
				return "";
			}
		}

		/// <summary>
		/// used to convert the value of the variable to the right data type of Sculi.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private object GetObjectValue(object value)
		{
			// A value of "" is returned as the peer's own string, whatever _varType is.
			if (((string)value).Equals(""))
			{
				return _peer.CurrentValue.AsString();
			}

			switch (_varType)
			{
				//vvInteger in sculi.
				case 1:
					return ((string)value).Equals("") ? (long)0 : AsLong((string)value);

				//vvReal in sculi.
				case 2:
					return ((string)value).Equals("") ? Single.NaN : AsFloat((string)value);

				// vvString in Sculi.
				case 3:
					return _peer.CurrentValue.AsString();
					// vvBool in Sculi
				case 4:
					return ((string)value).Equals("") ? 0 : AsIntBool((string)value);
				default:
					return _peer.CurrentValue.AsString();
			}
		}


		/// <summary>
		/// converts a string value to a long, requested from Sculi VM
		/// </summary>
		/// <param name="value">the value to be converted</param>
		private long AsLong(string value)
		{
			long result;
			if (long.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			// An unparsable integer throws here, unlike AsInt and AsFloat, which fall back to 0.
			throw new Exception("MCOM Exception: Value is not a long value");
		}

		/// <summary>
		/// Writes a value to the variable.
		/// </summary>
		/// <param name="value">the value to be written</param>
		public void WriteValue(object value)
		{
			// Only one write runs at a time. Calls that arrive while _isWriting is set are
			// dropped, not queued, until PostWriteValueAsync clears the flag.
			if (!_isWriting)
			{
				_isWriting = true;
				Value = value;
			}
		}

		public bool IsRegistered
		{
			get { return _isRegistered; }
			set { _isRegistered = value; }
		}

		/// <summary>
		/// Is the variable valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return !(_peer.VariableState == VariableState.Invalid);
			}
		}

		/// <summary>
		/// The category of the variable: I(nput), Q(output), M(initialized), C(persistent), R(retain), D(dynamic), N(namespace)
		/// </summary>
		public TSculiVariableCategory Category
		{
			get
			{
				// Both the one-letter code and the full name are accepted. Unknown categories map
				// to evcInitialized.
				switch (_peer.Category)
				{
					case "I":
					case "Input":
						return TSculiVariableCategory.evcInput;
					case "Q":
					case "Output":
						return TSculiVariableCategory.evcOutput;
					case "M":
					case "Initialized":
						return TSculiVariableCategory.evcInitialized;
					case "C":
					case "Persistent":
						return TSculiVariableCategory.evcPersistent;
					case "R":
					case "Retain":
						return TSculiVariableCategory.evcRetain;
					case "D":
					case "Dynamic":
						return TSculiVariableCategory.evcDynamic;
					case "N":
					case "Namespace":
						return TSculiVariableCategory.evcNamespace;
					default:
						return TSculiVariableCategory.evcInitialized;
				}

			}
		}

		/// <summary>
		/// The MCom URL or field bus address of the variable
		/// </summary>
		public string Address
		{
			get { return _peer.AbsoluteAddress ?? ""; }
		}

		/// <summary>
		/// Identifier of variable
		/// </summary>
		public string Identifier
		{
			get { return _peer.Identifier != null ? _peer.Identifier.GetIdentifier() : ""; }
		}


		/// <summary>
		/// Method is called when VM closes. Removes the listener to the variable.
		/// </summary>
		public void Clear()
		{
			// After this call VariableChangedEvent sends nothing until a new listener is set.
			_sculiMcomVariableChangedEvent = null;
		}


		/// <remarks>
		/// this method calls the mcom provider that the variable value changed.
		/// </remarks>
		public void VariableChangedEvent()
		{
			//(ini Value is '' or reload is called or another SOM changed value).
			if (_sculiMcomVariableChangedEvent != null)
			{
				// Values are compared and reported only while the peer is Running. Other states
				// are ignored without updating _oldValue.
				if (_peer.VariableState == VariableState.Running)
				{
					try
					{
						// A notification is sent only when the string form of the value differs
						// from the last one sent, or once on the first Running callback through
						// _initial. _oldValue is updated only after the callback returns, so a
						// throwing callback leaves the change to be sent again.
						_valueChanged = !_peer.CurrentValue.AsString().Equals(_oldValue);
						if (_valueChanged || _initial)
						{
							_initial = false;
							_sculiMcomVariableChangedEvent(this);
							_oldValue = _peer.CurrentValue.AsString();
						}
					}
					catch (Exception e)
					{
						Logger.GetInstance().Warning(this, "Could not send VariableChangedEvent to client software" + e);
					}
				}
			}
		}


		/// <summary>
		///     Retourniert die Beschreibung in der Systemsprache
		/// </summary>
		public string Description
		{
			get { return _peer.Description ?? ""; }
		}

		/// <summary>
		/// Is the variable writeable or not.
		/// </summary>
		public bool Writeable
		{
			get { return _peer.IsWriteable; }
		}

		/// <summary>
		/// The variables chache state: Valid, Invalid, Validating, or Writing
		/// </summary>
		public TSculiVariableState State
		{
			get
			{
				switch (_peer.VariableState)
				{
					case VariableState.Invalid:
						return TSculiVariableState.vsInvalid;
					case VariableState.Binding:
						return TSculiVariableState.vsValidating;

					// Bound is reported as a write outcome: Valid quality maps to vsWriteSucceeded
					// and any other quality to vsWriteFailed.
					case VariableState.Bound:
						{
							if (_peer.VariableQuality == VariableQuality.Valid)
							{
								return TSculiVariableState.vsWriteSucceeded;
							}

							return TSculiVariableState.vsWriteFailed;

						}
					case VariableState.Running:
						return TSculiVariableState.vsValid;
					default:
						return TSculiVariableState.vsInvalid;
				}
			}
		}

		/// <summary>
		/// Is the variable forced in the responsible model for this variable. Set this property to false cancels the forced state.
		/// </summary>
		public bool Forced
		{
			get { return _peer.ForceState == VariableForceState.Forced; }
			// Setting true has no effect. Only false triggers an unforce.
			set { if (!value) UnforceVariable(); }
		}

		private void UnforceVariable()
		{
			try
			{
				var task = _peer.UnforceAsync();
				// This blocks the calling thread until the unforce completes. Failures are logged,
				// not rethrown.
				task.Wait();
			}
			catch (Exception e)
			{
				Logger.GetInstance().Error(this, "Could not unforce variable: " + _peer.Identifier.GetIdentifier() + ". " + e);
			}
		}

		/// <summary>
		/// The age of the variables cached value in milliseconds.
		/// </summary>
		public int ValueAge
		{
			// The cast truncates the peer's value to int.
			get { return (int)_peer.MillisecondsSinceLastUpdate; }
		}

		/// <summary>
		/// Visibility of the variable, always public.
		/// </summary>
		public TSculiVariableVisibility Visibility
		{
			get { return TSculiVariableVisibility.evsPublic; }
		}

		/// <summary>
		/// Returns true whenn the access to this variable is on the safety service only
		/// </summary>
		public bool SafetyCritical
		{
			get { return false; }
		}

		/// <summary>
		/// Hyperlink of the variable, empty when none is set.
		/// </summary>
		public string Hyperlink
		{
			get { return _peer.HyperLink ?? ""; }
		}

		/// <summary>
		/// States that a write to the variable had been requested and that the model did not finish its processing yet.
		/// </summary>
		public bool WritePending
		{
			get
			{
				return _peer.VariableWriteState != VariableWriteState.Confirmed &&
					   _peer.VariableWriteState == VariableWriteState.Pending;
			}
		}

		/// <summary>
		/// States that the last write access to the variable has been successfully completed.
		/// </summary>
		public bool WriteSuccess
		{
			get
			{
				return _peer.VariableWriteState == VariableWriteState.Succeeded;
			}
		}

		/// <summary>
		/// Gets the provider of the variable.
		/// </summary>
		public ISculiVariableProvider Provider
		{
			get { return _variableProviderWrapper.SculiVariableProvider; }
		}

		/// <summary>
		/// Exact type of the value
		/// </summary>
		public TVariableValueType ValueType
		{
			get
			{
				// Line, Block and the 64-bit types all report as integers. Record and unknown
				// types report as strings.
				switch (_peer.GetValueType())
				{
					case ParameterType.Bool:
						return TVariableValueType.vvtBoolean;
					case ParameterType.Int:
						return TVariableValueType.vvtInteger;
					case ParameterType.Line:
						return TVariableValueType.vvtInteger;
					case ParameterType.Block:
						return TVariableValueType.vvtInteger;
					case ParameterType.LInt:
						return TVariableValueType.vvtInteger;
					case ParameterType.ULInt:
						return TVariableValueType.vvtInteger;
					case ParameterType.Float:
						return TVariableValueType.vvtReal;
					case ParameterType.Double:
						return TVariableValueType.vvtReal;
					case ParameterType.DateTime:
						return TVariableValueType.vvtDateTime;
					case ParameterType.Date:
						return TVariableValueType.vvtDateTime;
					case ParameterType.Time:
						return TVariableValueType.vvtDateTime;
					case ParameterType.DateTimeString:
						return TVariableValueType.vvtDateTime;
					case ParameterType.String:
						return TVariableValueType.vvtString;
					case ParameterType.Record:
						return TVariableValueType.vvtString;
					default:
						return TVariableValueType.vvtString;
				}
			}
		}

		/// <summary>
		/// Default value For an Address Variable.
		/// </summary>
		public object DefaultValue
		{
			get { return _peer.BaseDefaultValue; }
		}

		/// <summary>
		/// Gets a System.Object as formatted range
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private object GetRange(string value)
		{
			// Range strings are converted by the .NET data type. Integer types go through AsInt,
			// so a range can come back as int, long or uint.
			switch (Type.GetTypeCode(_peer.VarDataType))
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return AsInt(value);
				case TypeCode.Single:
				case TypeCode.Double:
					return AsFloat(value);
				case TypeCode.Boolean:
					return AsIntBool(value);
				case TypeCode.DateTime:
					return AsDateTime(value);
				default:
					return value;
			}
		}


		/// <summary>
		/// Range min.
		/// </summary>
		public object RangeMin
		{
			get
			{
				return GetRange(_peer.MinValue);
			}
		}

		/// <summary>
		/// Range max.
		/// </summary>
		public object RangeMax
		{
			get
			{
				return GetRange(_peer.MaxValue);
			}
		}


		/// <summary>
		/// Physical unit.
		/// </summary>
		public string PhysicalUnit
		{
			get
			{
				var value = _peer.PhysicalUnit;
				return value ?? "";
			}
		}

		/// <summary>
		/// The format type of this variable. Atm its just a mapping Pme1 Formats.
		/// </summary>
		private Pme1FormatType GetFormatType()
		{
			// DateTime, Date and Time are not mapped here and get ftSTRING, so DefaultFormat
			// returns "%s" for them.
			switch (_peer.GetValueType())
			{
				case ParameterType.Bool:
					return Pme1FormatType.ftINT1;

				case ParameterType.Int:
					return Pme1FormatType.ftINT4;

				case ParameterType.Line:
					return Pme1FormatType.ftINT5;

				case ParameterType.Block:
					return Pme1FormatType.ftINT11;

				case ParameterType.ULInt:
					return Pme1FormatType.ftUINT64;

				case ParameterType.LInt:
					return Pme1FormatType.ftINT64;

				case ParameterType.Float:
					return Pme1FormatType.ftFLOAT;

				case ParameterType.Double:
					return Pme1FormatType.ftDOUBLE;

				case ParameterType.DateTimeString:
					return Pme1FormatType.ftUnixDateTime;

				case ParameterType.String:
					return Pme1FormatType.ftSTRING;
				default:
					return Pme1FormatType.ftSTRING;
			}
		}

		/// <summary>
		/// Default format for this variable.
		/// </summary>
		public string DefaultFormat
		{
			get
			{
				// A format is produced only when the peer has a default format string. That
				// string's content is not used. The result is derived from the value type instead.
				if (_peer.DefaultFormatString != null)
				{
					Pme1FormatType formatType = GetFormatType();

					// The date part follows the current culture. The time part is always 24-hour.
					string shortDate = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
					string shortTime = "HH:mm:ss";
					var combinedDateTimeFormat = shortDate + ", " + shortTime;

					switch (formatType)
					{
						case Pme1FormatType.ftNone:
							return "";

						//Integer format type escape codes
						case Pme1FormatType.ftINT1:
						case Pme1FormatType.ftINT4:
						case Pme1FormatType.ftINT5:
						case Pme1FormatType.ftINT11:
						case Pme1FormatType.ftUINT64:
						case Pme1FormatType.ftINT64:
							return "%.0f";

						// float format type escape codes
						case Pme1FormatType.ftFLOAT:
							switch (ValueType)
							{
								case TVariableValueType.vvtString: return "%.1f";

								case TVariableValueType.vvtReal:
									var single = _peer.CurrentValue != null ? _peer.CurrentValue.AsFloat() : 0f;
									// Decimals shrink as magnitude grows. For example, 0.5 gives
									// "%.4f", 5 gives "%.3f", 50 gives "%.2f" and 500 gives
									// "%.1f".
									if (Math.Abs(single) >= 100.0) return "%.1f";
									if (Math.Abs(single) >= 10.0) return "%.2f";
									if (Math.Abs(single) >= 1.0) return "%.3f";
									return "%.4f";
							}
							// Any other value type leaves the inner switch and ends with "".
							break;

						// double format type escape codes
						case Pme1FormatType.ftDOUBLE:
							switch (ValueType)
							{
								case TVariableValueType.vvtString: return "%.1f";

								case TVariableValueType.vvtReal:
									var doub = _peer.CurrentValue != null ? _peer.CurrentValue.AsDouble() : 0.0;
									if (Math.Abs(doub) >= 100.0) return "%.1f";
									if (Math.Abs(doub) >= 10.0) return "%.2f";
									if (Math.Abs(doub) >= 1.0) return "%.3f";
									return "%.4f";
							}
							break;

						case Pme1FormatType.ftSTRING:
							return "%s";

						//Date format type escape codes
						case Pme1FormatType.ftDateTime:
							return combinedDateTimeFormat;

						case Pme1FormatType.ftDateOnly:
							return shortDate;

						case Pme1FormatType.ftTimeOnly:
							return shortTime;

						case Pme1FormatType.ftUnixDateTime:
							return combinedDateTimeFormat;

						default:
							return "";
					}
				}
				return "";
			}
		}


		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public Object Value
		{
			get
			{
				if (_peer.CurrentValue != null)
				{
					try
					{
						switch (_peer.GetValueType())
						{
							case ParameterType.Bool:
								return _peer.CurrentValue.AsIntBool();

							case ParameterType.Line:
							case ParameterType.Int:
								return _peer.CurrentValue.AsInt();

							case ParameterType.Block:
							case ParameterType.LInt:
							case ParameterType.ULInt:
								return _peer.CurrentValue.AsLong();

							case ParameterType.Float:
								// NaN is returned as the peer's string form instead of a number.
								var single = _peer.CurrentValue.AsFloat();
								if (!Single.IsNaN(single)) return single;
								else return _peer.CurrentValue.AsString();

							case ParameterType.Double:
								var doub = _peer.CurrentValue.AsDouble();
								if (!Double.IsNaN(doub)) return doub;
								else return _peer.CurrentValue.AsString();

							case ParameterType.String:
								return _peer.CurrentValue.AsString();

							case ParameterType.DateTime:
								return DateTimeToDelphiTime(_peer.CurrentValue.AsDateTime());

							case ParameterType.Date:
								return DateTimeToDate(_peer.CurrentValue.AsDateTime());

							case ParameterType.Time:
								return DateTimeToTime(_peer.CurrentValue.AsDateTime());

							case ParameterType.DateTimeString:
								return _peer.CurrentValue.AsDateTimeString("yyyy-MM-ddTHH:mm:ss");

							default:
								return _peer.CurrentValue.AsString();
						}
					}
					catch (Exception)
					{
						return _peer.CurrentValue.AsString();
					}
				}
				// A missing current value reads as "", so it is never null.
				return "";
			}
			set
			{
				// A null value is replaced by a per-type default before dispatch. For example, an
				// Int variable gets 0 and a String variable gets "".
				if (value == null)
				{
					try
					{
						value = "";
						switch (_peer.GetValueType())
						{
							case ParameterType.String: value = ""; break;
							case ParameterType.Bool: value = 0; break;
							case ParameterType.Int: value = 0; break;
							case ParameterType.Line: value = 0; break;
							case ParameterType.Block: value = 0; break;
							case ParameterType.LInt: value = 0; break;
							case ParameterType.ULInt: value = 0; break;
							case ParameterType.Float: value = 0; break;
							case ParameterType.Double: value = 0; break;
							case ParameterType.DateTime: value = DateTime.MinValue; break;
							case ParameterType.Date: value = DateTime.MinValue.Date; break;
							case ParameterType.Time: value = DateTime.MinValue.TimeOfDay; break;
							case ParameterType.DateTimeString: value = DateTime.MinValue; break;
							default: value = 0; break;
						}
					}
					catch (Exception)
					{
						value = "";
					}
				}
				// Only Int32, Double and String values are written. Any other runtime type, such
				// as the DateTime or TimeSpan set for null above, is not written and clears
				// _isWriting.
				switch (Type.GetTypeCode(value.GetType()))
				{
					case TypeCode.Int32:
						try
						{
							var writeTask = _peer.WriteValueAsync(new Value(Convert.ToString((int)value)));
							// The continuation runs whether the write succeeds or fails, so
							// _isWriting is always reset once the task ends. The setter returns
							// before the write completes.
							writeTask.ContinueWith(t => PostWriteValueAsync(writeTask));
						}
						catch (Exception e)
						{
							_isWriting = false;
							Logger.GetInstance().Warning(this, "Could not write integer value:" + e);
						}
						break;
					case TypeCode.Double:
						try
						{
							// Convert.ToString uses the current culture, so a comma decimal
							// separator becomes a point. For example, "1,5" becomes "1.5".
							var doubleValue = Convert.ToString((double)value).Replace(",", ".");
							var writeTask = _peer.WriteValueAsync(new Value(doubleValue));
							writeTask.ContinueWith(t => PostWriteValueAsync(writeTask));
						}
						catch (Exception e)
						{
							_isWriting = false;
							Logger.GetInstance().Warning(this, "Could not write float value:" + e);
						}
						break;
					case TypeCode.String:
						try
						{
							var writeTask = _peer.WriteValueAsync(new Value((string)value));
							writeTask.ContinueWith(t => PostWriteValueAsync(writeTask));
						}
						catch (Exception e)
						{
							_isWriting = false;
							Logger.GetInstance().Warning(this, "Could not write string value:" + e);
						}
						break;
					default:
						_isWriting = false;
						break;
				}
			}
		}

		private void PostWriteValueAsync(System.Threading.Tasks.Task<IVariable> task)
		{
			// The flag is cleared before the fault check so that a failed write still lets the
			// next WriteValue through. A faulted write is reported to the provider as a
			// not-connected state carrying a write-access error.
			_isWriting = false;
			if (task.IsFaulted)
			{
				if (_variableProviderWrapper != null)
					_variableProviderWrapper.HandleVariableWriteException(Identifier, new MCom.Connection.ConnectionStateChangedEventArgs(null, ConnectionState.CN_NOT_CONNECTED, new MComRuntimeError(ConnectionError.VariableWriteAccessError, task.Exception), null));
			}
		}

		private object DateTimeToDelphiTime(DateTime asDateTime)
		{
			return asDateTime.ToOADate();
		}

		private object AsDateTimeString(string value)
		{
			string FORMAT_FOR_ISO_TIMESTAMP = "yyyy-MM-dd hh:mm:ss";
			try
			{
				double d = double.Parse(value);
				DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
				time = time.AddSeconds(d);
				return time.ToString(FORMAT_FOR_ISO_TIMESTAMP);
			}
			catch (Exception)
			{
				return new DateTime(1970, 1, 1, 0, 0, 0, 0).ToString(FORMAT_FOR_ISO_TIMESTAMP);
			}
		}

		private DateTime AsDateTime(string value)
		{
			// The string is read as seconds since the Unix epoch in UTC. For example, "86400"
			// gives 1970-01-02 00:00 UTC.
			DateTime utcStartDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			double seconds = double.Parse(value, CultureInfo.InvariantCulture);
			return utcStartDateTime.AddSeconds(seconds);
		}

		private object AsFloat(string value)
		{
			float result;
			// Parsing uses the invariant culture, so "1.5" parses and "1,5" does not. A failure
			// returns int 0, not float 0.
			if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return 0;
		}

		private object AsInt(string value)
		{
			int result;
			if (int.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			// Values outside int range fall back to long. 4294967295 is returned as a uint, so it
			// is boxed as UInt32.MaxValue rather than as a long. For example, "3000000000" gives a
			// long and "4294967295" gives a uint.
			long tmpLongVal;
			if (long.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmpLongVal))
			{
				if (tmpLongVal == 4294967295)
				{
					return UInt32.MaxValue;
				}
				return tmpLongVal;
			}
			return 0;
		}

		private object AsIntBool(string value)
		{
			int result;
			// This parses with the current culture and default integer style. Any non-integer
			// text, such as "true", gives 0.
			if (int.TryParse(value, out result))
			{
				return result;
			}
			return 0;
		}

		/// <summary>
		/// The value type derived from the data type of the variable.
		/// </summary>
		public TVariableValueType DataType
		{
			get
			{
				switch (Type.GetTypeCode(_peer.VarDataType))
				{
					case TypeCode.SByte:
					case TypeCode.Byte:
					case TypeCode.Int16:
					case TypeCode.UInt16:
					case TypeCode.Int32:
					case TypeCode.UInt32:
					case TypeCode.Int64:
					case TypeCode.UInt64:
						return TVariableValueType.vvtInteger;
					case TypeCode.Single:
					case TypeCode.Double:
						return TVariableValueType.vvtReal;

					case TypeCode.Boolean:
						return TVariableValueType.vvtBoolean;
					case TypeCode.DateTime:
						return TVariableValueType.vvtDateTime;
					default:
						return TVariableValueType.vvtString;
				}
			}
		}

		public void UpdateCache()
		{
			// The range strings are cached here. RangeMin and RangeMax read the peer directly.
			_minValue = _peer.MinValue;
			_maxValue = _peer.MaxValue;
		}

		#region Implementation of ISculiVariableSingle Wrapping

		object ISculiVariableSingle.DefaultValue
		{
			get => DefaultValue;
		}

		object ISculiVariableSingle.RangeMin
		{
			get => RangeMin;
		}

		object ISculiVariableSingle.RangeMax
		{
			get => RangeMax;
		}

		object ISculiVariableSingle.Value { get => Value; set => Value = value; }
		#endregion
	}
}
