// Stand-in for the phone's screen where plug-in dialogs appear (no package). The UserDialogs and Fingerprint stand-ins show their dialogs here; the phone's
// text screen (stubs/Android) or a test prints and answers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace AlviVio.Stubs
{
    // What the phone's screen (stubs/Android) or a test must show and answer.
    public class PendingDialog
    {
        public string Kind;            // "alert", "confirm", "prompt", "actionsheet", "fingerprint", "filepicker"
        public string Title;
        public string Message;
        public IList<string> Choices;
        public string Placeholder;     // prompt only
        public string InputType;       // prompt only
        public int? Destructive;       // actionsheet: index in Choices of the destructive option
        readonly TaskCompletionSource<(int Choice, string Text)> antwoord = new TaskCompletionSource<(int Choice, string Text)>();
        public Task<(int Choice, string Text)> Result => antwoord.Task;

        // Runs the waiting code on the answering thread (the phone's main thread).
        public void Answer(int choice, string text = null)
        {
            lock (PhoneDialogs.Pending) PhoneDialogs.Pending.Remove(this);
            PhoneDialogs.RaiseChanged();
            antwoord.TrySetResult((choice, text));
        }
    }

    public static class PhoneDialogs
    {
        public static readonly List<PendingDialog> Pending = new List<PendingDialog>();
        public static readonly List<string> Toasts = new List<string>();
        public static string Loading;
        public static event Action Changed;

        public static PendingDialog Show(PendingDialog d)
        {
            lock (Pending) Pending.Add(d);
            RaiseChanged();
            return d;
        }

        public static void Reset()
        {
            lock (Pending) Pending.Clear();
            lock (Toasts) Toasts.Clear();
            Loading = null;
            RaiseChanged();
        }

        internal static void RaiseChanged() => Changed?.Invoke();
    }

    public static class PhoneData
    {
        // $PHONE_DATA_DIR, default ~/.alvivio-phone; read on every use so tests can switch it.
        public static string Folder => Directory.CreateDirectory(Environment.GetEnvironmentVariable("PHONE_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".alvivio-phone")).FullName;
    }
}
