/*
 * Turns Windows Installer external-UI callback messages, each an integer type code plus text, into
 * .NET events, and returns the integer reply the installer expects. ProcessMessage is the entry
 * point. It passes the call to InternalProcessMessage, which splits the message kind from the flag
 * bits and hands off to one Process* method per kind. Each Process* method parses the text, raises
 * its event through an On* helper, and replies through MakeResult. Progress state lives in fields
 * across calls: a Reset progress message must come first before the other progress sub-types take
 * effect. Setting CancellationPending turns every reply built by MakeResult into IDCANCEL (2)
 * until a Terminate message, after which Reset clears all state.
 */
namespace Obrotro.WindowsInstaller
{
    using System;
    using System.Globalization;

    //------------------------------------------------------------------------------
    // MessageProcessor
    //
    public sealed class MessageProcessor
    {
        /// <summary>
        /// Values of the "1: " field in a common-data message. Only CancelShow is acted on; every
        /// other value is ignored.
        /// </summary>
        private enum CommonDataSubMessageType
        {
            Language = 0,
            Caption = 1,
            CancelShow = 2
        }

        /// <summary>
        /// When true, MakeResult answers IDCANCEL in place of any other reply, including a
        /// message-box answer. Besides this setter, only Reset clears it, and Reset runs after a
        /// Terminate message.
        /// </summary>
        public bool CancellationPending { get { return _cancellationPending; } set { _cancellationPending = value; } }

        /// <summary>
        /// Values of the "1: " field in a progress message. The value chosen decides how
        /// ProcessProgress reads fields "2: " and "3: ".
        /// </summary>
        private enum ProgressSubMessageType
        {
            Reset = 0,
            ActionInfo = 1,
            ProgressReport = 2,
            ProgressAddition = 3
        }

        public event EventHandler<InstallerActionDataEventArgs> ActionData;
        public event EventHandler<InstallerActionStartEventArgs> ActionStart;
        public event EventHandler<InstallerCancelStateEventArgs> CancelState;
        public event EventHandler<InstallerInformationEventArgs> Information;
        public event EventHandler<InstallerEventArgs> Initialize;
        public event EventHandler<InstallerMessageBoxEventArgs> MessageBox;
        public event EventHandler<InstallerProgressEventArgs> Progress;
        public event EventHandler<InstallerEventArgs> Terminate;

        /// <summary>
        /// Progress fields keep their values across calls, so the order of progress messages
        /// matters. Reset puts them back to their initial values.
        /// </summary>
        private bool   _cancellationPending;
        /// <summary>
        /// Set by a Reset progress message. Until it is set, ActionInfo, ProgressReport and
        /// ProgressAddition messages change nothing.
        /// </summary>
        private bool   _progressReset;
        /// <summary>
        /// True when progress counts up from 0 toward _progressTotal; false when it counts down
        /// from _progressTotal.
        /// </summary>
        private bool   _progressForward;
        private int    _progressValue;
        private int    _progressTotal;
        /// <summary>
        /// Set by an ActionInfo message whose field 3 is nonzero. Each ActionData message then
        /// moves _progressValue by _progressStepValue.
        /// </summary>
        private bool   _progressStep;
        private int    _progressStepValue;

        /// <summary>
        /// Called only after a Terminate message is handled, so a processor used for a later
        /// session starts with no pending cancel and no progress.
        /// </summary>
        private void Reset()
        {
            _cancellationPending = false;
            _progressReset = false;
            _progressForward = false;
            _progressValue = 0;
            _progressTotal = 0;
            _progressStep = false;
            _progressStepValue = 0;
        }

        /// <summary>
        /// Native code calls this for each installer message. The reply is 0 or a dialog ID,
        /// IDCANCEL (2) while cancellation is pending, or -1 when any exception escapes the
        /// handling or an event handler.
        /// </summary>
        internal int ProcessMessage(int messageType, string message)
        {
            // this is a callback function from native code, so an unhandled exception would
            // most likely cause the CLR to shut down. take extra precautions and allow any
            // exceptions to be traced.
            try
            {
                return InternalProcessMessage(messageType, message);
            }
            catch (Exception e)
            {
                // The exception is traced and not rethrown, so a failing subscriber ends up as a
                // -1 reply to the installer.
                LocalTrace.WriteLine(e.ToString());
                return -1;
            }
        }

        private int InternalProcessMessage(int messageType, string message)
        {
            // The high byte selects the message kind and the low 24 bits carry flags. For example,
            // 0x05000031 splits into 0x05000031 & 0xFF000000 = 0x05000000 and flags 0x31.
            UnsafeNativeMethods.INSTALLMESSAGE installMessage = (UnsafeNativeMethods.INSTALLMESSAGE)(int)(messageType & 0xFF000000);
            // These flags are used only by the message-box kinds, where ConvertMessageBoxFlags
            // decodes them.
            int messageFlags = messageType & 0x00FFFFFF;

            switch (installMessage)
            {
                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_ACTIONDATA:
                    return ProcessActionData(message);

                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_ACTIONSTART:
                    return ProcessActionStart(message);

                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_COMMONDATA:
                    return ProcessCommonData(message);

                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_INFO:
                    return ProcessInformation(message);

                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_INITIALIZE:
                    return ProcessInitialize();

                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_FATALEXIT:
                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_ERROR:
                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_WARNING:
                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_USER:
                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_OUTOFDISKSPACE:
                    return ProcessMessageBox(message, messageFlags);

                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_PROGRESS:
                    return ProcessProgress(message);

                case UnsafeNativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_TERMINATE:
                    return ProcessTerminate();

                // Kinds not listed here raise no event but still get the default reply, which is 0
                // or IDCANCEL.
                default:
                    return MakeResult();
            }
        }

        /// <summary>
        /// Raises ActionData with the text. If an earlier ActionInfo enabled stepping, it then
        /// moves progress by one step and raises Progress. For example, counting forward with a
        /// step of 100 and a value of 500 gives 600.
        /// </summary>
        private int ProcessActionData(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return MakeResult();
            }

            OnActionData(message);

            // do basic progress processing on action data (needed for Action Data used as time remaining).
            if (_progressStep)
            {
                if (_progressForward)
                {
                    _progressValue += _progressStepValue;
                }
                else
                {
                    _progressValue -= _progressStepValue;
                }
                OnProgress();
            }
            return MakeResult();
        }

        private int ProcessActionStart(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return MakeResult();
            }

            string actionName;
            string actionDescription;
            DateTime actionStartTime;

            // Text that does not begin with "Action " raises no ActionStart event and gets only
            // the default reply.
            if (!ParseActionStartMessage(message, out actionName, out actionDescription, out actionStartTime))
            {
                return MakeResult();
            }

            OnActionStart(actionName, actionDescription, actionStartTime);

            return MakeResult();
        }

        private int ProcessCommonData(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return MakeResult();
            }

            int subMessageType = 0;

            // A message whose "1: " field is missing or not a number is ignored.
            if (!GetIntegerField(message, "1: ", out subMessageType))
            {
                return MakeResult();
            }

            // For CancelShow, field "2: " being nonzero means the cancel control should be
            // enabled. If field 2 is missing, no event is raised.
            if ((CommonDataSubMessageType)subMessageType == CommonDataSubMessageType.CancelShow)
            {
                int cancelState;

                if (GetIntegerField(message, "2: ", out cancelState))
                {
                    OnCancelState(cancelState != 0);
                }
            }

            return MakeResult();
        }

        private int ProcessInformation(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return MakeResult();
            }

            OnInformation(text);
            return MakeResult();
        }

        private int ProcessInitialize()
        {
            OnInitialize();
            return MakeResult();
        }

        /// <summary>
        /// An empty text raises no event. Otherwise the reply is the dialog ID the handler chose,
        /// unless cancellation is pending.
        /// </summary>
        private int ProcessMessageBox(string text, int flags)
        {
            if (string.IsNullOrEmpty(text))
            {
                return MakeResult();
            }

            return MakeResult(OnMessageBox(text, flags));
        }

        private int ProcessProgress(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return MakeResult();
            }

            int field1;
            int field2;
            int field3;
            int field4;

            // Only field 1 is required. Fields 2 to 4 stay 0 when they are missing or not numbers.
            if (!ParseProgressMessage(message, out field1, out field2, out field3, out field4))
            {
                return MakeResult();
            }

            // Sub-type values outside 0 to 3 match no case and leave the state unchanged.
            switch ((ProgressSubMessageType)field1)
            {
                // Starts a new progress run. Field 2 is the total, and field 3 equal to 0 means
                // forward. For "1: 0 2: 1000 3: 0", the total is 1000 and the value starts at 0.
                // With "3: 1", the value starts at 1000 and counts down.
                case ProgressSubMessageType.Reset:
                    _progressReset = true;
                    _progressForward = field3 == 0;
                    _progressTotal = field2;
                    _progressStep = false;
                    _progressStepValue = 0;
                    if (_progressForward)
                    {
                        _progressValue = 0;
                    }
                    else
                    {
                        _progressValue = _progressTotal;
                    }
                    OnProgress();
                    break;

                // Field 3 nonzero turns on stepping by field 2 for each ActionData message. Field
                // 3 equal to 0 turns it off. Ignored until a Reset has been seen.
                case ProgressSubMessageType.ActionInfo:
                    if (_progressReset)
                    {
                        if (field3 == 0)
                        {
                            _progressStep = false;
                            _progressStepValue = 0;
                        }
                        else
                        {
                            _progressStep = true;
                            _progressStepValue = field2;
                        }
                    }
                    break;

                // Moves the value by field 2 in the current direction. For example, a forward
                // value of 250 and "2: 100" give 350.
                case ProgressSubMessageType.ProgressReport:
                    if (_progressReset)
                    {
                        if (_progressForward)
                        {
                            _progressValue += field2;
                        }
                        else
                        {
                            _progressValue -= field2;
                        }
                        OnProgress();
                    }
                    break;

                // Grows the total by field 2 without moving the value, so a forward bar's fraction
                // shrinks.
                case ProgressSubMessageType.ProgressAddition:
                    if (_progressReset)
                    {
                        _progressTotal += field2;
                        OnProgress();
                    }
                    break;
            }

            return MakeResult();
        }

        /// <summary>
        /// The reply is computed before Reset, so a pending cancellation is still answered as
        /// IDCANCEL on Terminate. Reset then clears it for the next session.
        /// </summary>
        private int ProcessTerminate()
        {
            OnTerminate();

            int result = MakeResult();
            Reset();
            return result;
        }

        private void OnActionData(string data)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot leave a null invoke. The other On* helpers use
            // the same pattern.
            var handler = ActionData;

            if (handler != null)
            {
                handler(this, new InstallerActionDataEventArgs(data));
            }
        }

        private void OnActionStart(string name, string description, DateTime startTime)
        {
            var handler = this.ActionStart;

            if (handler != null)
            {
                handler(this, new InstallerActionStartEventArgs(name, description, startTime));
            }
        }

        private void OnCancelState(bool enabled)
        {
            var handler = this.CancelState;

            if (handler != null)
            {
                handler(this, new InstallerCancelStateEventArgs(enabled));
            }
        }

        private void OnInformation(string text)
        {
            var handler = this.Information;

            if (handler != null)
            {
                handler(this, new InstallerInformationEventArgs(text));
            }
        }

        private void OnInitialize()
        {
            var handler = Initialize;

            if (handler != null)
            {
                handler(this, new InstallerEventArgs());
            }
        }

        /// <summary>
        /// With no subscriber the answer is 0. Otherwise the flags are decoded into button, icon,
        /// default-button and option values, and the handler sets args.Result. That result is then
        /// mapped to a Win32 dialog ID.
        /// </summary>
        private int OnMessageBox(string text, int flags)
        {
            int result = 0;

            if (this.MessageBox != null)
            {
                InstallMessageBoxButtons buttons;
                InstallMessageBoxIcon icon;
                InstallMessageBoxDefaultButton defaultButton;
                InstallMessageBoxOptions options;

                ConvertMessageBoxFlags(flags, out buttons, out icon, out defaultButton, out options);

                InstallerMessageBoxEventArgs args = new InstallerMessageBoxEventArgs(text, buttons, icon, defaultButton, options);

                this.MessageBox(this, args);

                result = ConvertMessageBoxResult(args.Result);
            }

            return result;
        }

        private void OnProgress()
        {
            var handler = Progress;

            if (handler != null)
            {
                handler(this, new InstallerProgressEventArgs(_progressValue, _progressTotal));
            }
        }

        private void OnTerminate()
        {
            var handler = Terminate;

            if (handler != null)
            {
                handler(this, new InstallerEventArgs());
            }
        }

        private int MakeResult()
        {
            return MakeResult(0);
        }

        /// <summary>
        /// Every Process* reply passes through here. A pending cancellation overrides
        /// nonCancelResult with 2.
        /// </summary>
        private int MakeResult(int nonCancelResult)
        {
            return _cancellationPending ? 2 /* IDCANCEL */ : nonCancelResult;
        }

        /// <summary>
        /// Expects text shaped as "Action &lt;time&gt;: &lt;name&gt;. &lt;description&gt;". For
        /// example, "Action 12:00:00: CopyStep. Copying files" gives the time 12:00:00, the name
        /// "CopyStep" and the description "Copying files". The first ": " is found after the time's
        /// own colons because those are not followed by a space. The time is parsed with the
        /// invariant culture, and the description is trimmed.
        /// </summary>
        private static bool ParseActionStartMessage(string message, out string actionName, out string actionDescription, out DateTime actionStartTime)
        {
            actionName = null;
            actionDescription = null;
            actionStartTime = DateTime.MinValue;

            if (!message.StartsWith("Action ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            int start = "Action ".Length;
            int length = message.IndexOf(": ", start, StringComparison.OrdinalIgnoreCase) - start;

            actionStartTime = DateTime.Parse(message.Substring(start, length), CultureInfo.InvariantCulture);

            start = start + length + ": ".Length;
            length = message.IndexOf(". ", start, StringComparison.OrdinalIgnoreCase) - start;

            actionName = message.Substring(start, length);

            start = start + length + ". ".Length;
            actionDescription = message.Substring(start).Trim();

            return true;
        }

        /// <summary>
        /// Returns false only when field "1: " is missing or not a number. Later fields are
        /// optional.
        /// </summary>
        private static bool ParseProgressMessage(string message, out int field1, out int field2, out int field3, out int field4)
        {
            field1 = 0;
            field2 = 0;
            field3 = 0;
            field4 = 0;

            if (!GetIntegerField(message, "1: ", out field1))
            {
                return false;
            }

            GetIntegerField(message, "2: ", out field2);
            GetIntegerField(message, "3: ", out field3);
            GetIntegerField(message, "4: ", out field4);
            return true;
        }

        /// <summary>
        /// Finds the first case-insensitive match of leadString, takes the text up to the next
        /// space or the end, and parses it as an int. For "1: 2 2: 350" with "2: ", the match
        /// begins after "1: 2 " and the value is 350. On a missing field or a non-numeric value,
        /// value is 0 and the result is false.
        /// </summary>
        private static bool GetIntegerField(string message, string leadString, out int value)
        {
            value = 0;

            int start = message.IndexOf(leadString, StringComparison.OrdinalIgnoreCase);
                
            if (start == -1)
            {
                return false;
            }

            start += leadString.Length;

            int finish = message.IndexOf(' ', start);
            string valueString;
            
            if (finish == -1)
            {
                valueString = message.Substring(start);
            }
            else
            {
                valueString = message.Substring(start, finish - start);
            }

            return int.TryParse(valueString, out value);
        }

        /// <summary>
        /// Reads the button set from the low nibble, the icon from the next nibble, the default
        /// button from bits 0x100 and 0x200, and the RightAlign and RtlReading options from 0x80000
        /// and 0x100000. For example, 0x124 gives YesNo, Question and Button2. Unknown values fall
        /// back to OK, None and Button1.
        /// </summary>
        private static void ConvertMessageBoxFlags(int flags, out InstallMessageBoxButtons buttons, out InstallMessageBoxIcon icon, out InstallMessageBoxDefaultButton defaultButton, out InstallMessageBoxOptions options)
        {
            int buttonType = flags & 0x0F;
            switch (buttonType)
            {
                case 0x00: // MB_OK
                    buttons = InstallMessageBoxButtons.OK;
                    break;

                case 0x01: // MB_OKCANCEL
                    buttons = InstallMessageBoxButtons.OKCancel;
                    break;

                case 0x02: // MB_ABORTRETRYIGNORE
                    buttons = InstallMessageBoxButtons.AbortRetryIgnore;
                    break;

                case 0x03: // MB_YESNOCANCEL
                    buttons = InstallMessageBoxButtons.YesNoCancel;
                    break;

                case 0x04: // MB_YESNO
                    buttons = InstallMessageBoxButtons.YesNo;
                    break;

                case 0x05: // MB_RETRYCANCEL
                    buttons = InstallMessageBoxButtons.RetryCancel;
                    break;

                default:
                    buttons = InstallMessageBoxButtons.OK;
                    break;
            }

            int iconType = flags & 0xF0;
            switch (iconType)
            {
                case 0x10: // MB_ICONHAND
                    icon = InstallMessageBoxIcon.Error;
                    break;

                case 0x20: // MB_ICONQUESTION
                    icon = InstallMessageBoxIcon.Question;
                    break;

                case 0x30: // MB_ICONEXCLAMATION
                    icon = InstallMessageBoxIcon.Exclamation;
                    break;

                case 0x40: // MB_ICONASTERISK
                    icon = InstallMessageBoxIcon.Asterisk;
                    break;

                default:
                    icon = InstallMessageBoxIcon.None;
                    break;
            }

            int defaultButtonType = flags & 0xF00;
            switch (defaultButtonType)
            {
                case 0x100: // MB_DEFBUTTON2
                    defaultButton = InstallMessageBoxDefaultButton.Button2;
                    break;

                case 0x200: // MB_DEFBUTTON3
                    defaultButton = InstallMessageBoxDefaultButton.Button3;
                    break;

                default:
                    defaultButton = InstallMessageBoxDefaultButton.Button1;
                    break;
            }

            options = 0;
            int optionsType = flags & (0x80000 | 0x100000);
            if ((optionsType & 0x80000) == 0x80000) // MB_RIGHT
            {
                options |= InstallMessageBoxOptions.RightAlign;
            }
            if ((optionsType & 0x100000) == 0x100000) // MB_RTLREADING
            {
                options |= InstallMessageBoxOptions.RtlReading;
            }
        }

        /// <summary>
        /// Maps the handler's choice to the Win32 dialog ID that the installer reads as the answer.
        /// None and any unmapped value give 0.
        /// </summary>
        private static int ConvertMessageBoxResult(InstallMessageBoxResult messageBoxResult)
        {
            switch (messageBoxResult)
            {
                case InstallMessageBoxResult.Abort:
                    return 3; // IDABORT

                case InstallMessageBoxResult.Cancel:
                    return 2; // IDCANCEL

                case InstallMessageBoxResult.Ignore:
                    return 5; // IDIGNORE

                case InstallMessageBoxResult.No:
                    return 7; // IDNO

                case InstallMessageBoxResult.OK:
                    return 1; // IDOK

                case InstallMessageBoxResult.Retry:
                    return 4; // IDRETRY

                case InstallMessageBoxResult.Yes:
                    return 6; // IDYES

                case InstallMessageBoxResult.None:
                default:
                    return 0;
            }
        }
    }
}
