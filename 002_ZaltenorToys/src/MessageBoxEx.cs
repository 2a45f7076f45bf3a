using System;
using System.Windows.Forms;



namespace Zaltenor.Toys
{
    /// <summary>
    /// Allow notifier unhanded events in both console or gui applications.
    /// Helps to display expected services.
    /// </summary>
    public static class NotifyBox
    {
        /// <summary>
        /// Is raised when notifier want to show some info message (application dependent).
        /// </summary>
        public static event EventHandler<NotifyMessageEventArgs> NotifyMessage;

        /// <summary>
        /// Is raised when notifier want to ask about unknown handled critical exception.
        /// If skip - no ask about sending msg  
        /// </summary>
        public static event EventHandler<NotifyCriticalEventArgs> NotifyCritical;

        //Windows.Forms MessageBox wappers:
        public static void ShowInfo(string text)
        {
            // Falls back to the localized title; the two-argument overload passes the title
            // through even when it is empty.
            ShowInfo(text, Localizer.Information);
        }
        public static void ShowInfo(string text, string title)
        {
            ShowMessage(title, text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowWarning(string text)
        {
            ShowWarning(text, Localizer.Warning);
        }
        public static void ShowWarning(string text, string title)
        {
            ShowMessage(title, text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowError(string text)
        {
            ShowError(text, Localizer.Error);
        }
        public static void ShowError(string text, string title)
        {
            ShowMessage(title, text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static DialogResult ShowError(string text, string title, MessageBoxButtons buttons)
        {
            // Unlike ShowError(text, title), this overload swaps an empty title for the Question
            // caption, not the Error one.
            return ShowMessage((string.IsNullOrEmpty(title)) ? Localizer.Question : title, text, buttons, MessageBoxIcon.Error);
        }

        public static DialogResult ShowQuestion(string text, MessageBoxButtons buttons)
        {
            return ShowQuestion(text, Localizer.Question, buttons);
        }
        public static DialogResult ShowQuestion(string text, string title, MessageBoxButtons buttons)
        {
            return ShowMessage((string.IsNullOrEmpty(title)) ? Localizer.Question : title, text, buttons, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Critical GUI exception event if NotifyCritical exist,
        /// otherwise show broken message.
        /// Log contains action history.
        /// Case of exception you can with or wothout knowledge of user send exception information and
        /// action history to the developer.
        /// </summary>
        public static void ShowCritical()
        {
            // The owner, last trace line and full log are captured before handlers run, so a
            // handler sees the state at the moment of the failure.
            NotifyCriticalEventArgs args = new NotifyCriticalEventArgs(Context.MainForm, Tracer.LastLine, Tracer.Log);
            if (NotifyCritical != null)
            {
                try
                {
                    // A handler that throws is caught and replaced by a plain error box, but any
                    // NeedtoSend value it set before throwing is still honoured below.
                    NotifyCritical(null, args);
                }
                catch
                {
                    ShowError(Tracer.LastLine);
                }
            }
            else
            {
                ShowError(Tracer.LastLine);
            }

            // Mail goes out only when a handler set NeedtoSend; with no handler it stays false and
            // nothing is sent.
            if (args.NeedtoSend)
            {
                SimpleMapi.Send(Tracer.Log, Context.ErrorReportSubject, Context.ErrorSupportEmails);
            }
        }

        /// <summary>
        /// Simple GUI message box.
        /// </summary>
        public static DialogResult ShowMessage(string caption, string message, MessageBoxButtons buttons, MessageBoxIcon icons)
        {
            // Uses the main form as owner so the box stays modal over the application window.
            return ShowMessage(Context.MainForm, caption, message, buttons, icons);
        }
        /// <summary>
        /// Simple GUI message box with owner set.
        /// </summary>
        public static DialogResult ShowMessage(IWin32Window owner, string caption, string message, MessageBoxButtons buttons, MessageBoxIcon icons)
        {
            DialogResult result = DialogResult.None;
            if (NotifyMessage != null)
            {
                try
                {
                    // The args start with Result set to Cancel, so a handler that ignores them
                    // still suppresses the built-in box and makes the caller see Cancel.
                    NotifyMessageEventArgs args = new NotifyMessageEventArgs(owner, caption, message, buttons, icons);
                    NotifyMessage(null, args);
                    result = args.Result;
                }
                catch { }
            }

            // Only a handler that sets Result back to None hands display over to the standard
            // MessageBox.
            if (DialogResult.None == result)
            {
                //No extenral notifier (or notifier can't show)
                result = MessageBox.Show(owner, message, caption, buttons, icons);
            }

            return result;
        }
    }

    /// <summary>
    /// It helps you to user known about some critical app exceptions
    /// </summary>
    public class NotifyCriticalEventArgs : EventArgs
    {
        IWin32Window _owner;
        string _line;
        string _log;
        /// <summary>
        /// Starts false; only a NotifyCritical handler can ask for the log to be mailed.
        /// </summary>
        bool _needtosend;

        public NotifyCriticalEventArgs(string line, string log)
        {
            _line = line;
            _log = log;
        }

        public NotifyCriticalEventArgs(IWin32Window owner, string line, string log)
        {
            _owner = owner;
            _line = line;
            _log = log;
        }

        public IWin32Window Owner { get { return _owner; } }
        public string Line { get { return _line; } }
        public string Log { get { return _log; } }
        public bool NeedtoSend
        {
            get { return _needtosend; }
            set { _needtosend = value; }
        }
    }

    /// <summary>
    /// Simple message box args
    /// </summary>
    public class NotifyMessageEventArgs : EventArgs
    {
        IWin32Window _owner;
        string _caption;
        string _message;
        MessageBoxButtons _buttons;
        MessageBoxIcon _icons;
        /// <summary>
        /// Cancel, not None, is the default: a handler that runs without answering counts as having
        /// shown the message.
        /// </summary>
        DialogResult _result = DialogResult.Cancel;

        public NotifyMessageEventArgs(string caption, string message, MessageBoxButtons buttons, MessageBoxIcon icons)
        {
            _caption = caption;
            _message = message;
            _buttons = buttons;
            _icons = icons;
        }

        public NotifyMessageEventArgs(IWin32Window owner, string caption, string message, MessageBoxButtons buttons, MessageBoxIcon icons)
        {
            _owner = owner;
            _caption = caption;
            _message = message;
            _buttons = buttons;
            _icons = icons;
        }

        public IWin32Window Owner { get { return _owner; } }
        public string Caption { get { return _caption; } }
        public string Message { get { return _message; } }
        public MessageBoxButtons Buttons { get { return _buttons; } }
        public MessageBoxIcon Icons { get { return _icons; } }
        public DialogResult Result
        {
            get { return _result; }
            set { _result = value; }
        }
    }
}
