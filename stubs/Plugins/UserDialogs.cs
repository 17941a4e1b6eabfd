// Stand-in for Acr.UserDialogs (not served by any registry): only the members the app calls.
// Every dialog is shown through AlviVio.Stubs.PhoneDialogs and waits for whoever answers it
// (the phone's text screen or a test); toasts and the loading text are kept there as well.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlviVio.Stubs;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum InputType { Default, Number, NumericPassword, Password }
    public enum ToastPosition { Top, Bottom }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; set; }
        public ToastPosition Position { get; set; }
        public Color BackgroundColor { get; set; }
        public Color MessageTextColor { get; set; }
        public TimeSpan Duration { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text) { Ok = ok; Text = text; }
        public bool Ok { get; }
        public string Text { get; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Placeholder { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public InputType InputType { get; set; }
        public Action<PromptResult> OnAction { get; set; }
        public void SetAction(Action<PromptResult> action) => OnAction = action;
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string imageKey = null) { Text = text; Action = action; }
        public string Text { get; }
        public Action Action { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
        public ActionSheetOption Destructive { get; set; }
        public ActionSheetOption Cancel { get; set; }
    }

    public interface IUserDialogs
    {
        void Toast(ToastConfig config);
        void Toast(string title, TimeSpan? dismissTimer = null);
        void ShowLoading(string title = null);
        void HideLoading();
        void Alert(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        void Prompt(PromptConfig config);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default);
        void ActionSheet(ActionSheetConfig config);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new PhoneUserDialogs();
    }

    class PhoneUserDialogs : IUserDialogs
    {
        /// <summary>
        /// Only the message is recorded here. Acr.UserDialogs uses the position, colours and
        /// duration to show the toast, but this stub ignores them.
        /// </summary>
        public void Toast(ToastConfig config)
        {
            lock (PhoneDialogs.Toasts) PhoneDialogs.Toasts.Add(config.Message);
            PhoneDialogs.RaiseChanged();
        }

        /// <summary>
        /// This stub ignores the dismiss timer, so the toast gets no duration. Acr.UserDialogs uses
        /// the timer as the toast's duration.
        /// </summary>
        public void Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title));

        public void ShowLoading(string title = null) { PhoneDialogs.Loading = title ?? ""; PhoneDialogs.RaiseChanged(); }

        public void HideLoading() { PhoneDialogs.Loading = null; PhoneDialogs.RaiseChanged(); }

        public void Alert(string message, string title = null, string okText = null) =>
            PhoneDialogs.Show(new PendingDialog { Kind = "alert", Title = title, Message = message, Choices = new[] { okText ?? "OK" } });

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null) =>
            (await PhoneDialogs.Show(new PendingDialog { Kind = "confirm", Title = title, Message = message, Choices = new[] { okText, cancelText } }).Result).Choice == 0;

        public async void Prompt(PromptConfig config) =>
            config.OnAction?.Invoke(await PromptAsync(config.Message, config.Title, config.OkText, config.CancelText, config.Placeholder, config.InputType));

        public async Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default)
        {
            var (keuze, tekst) = await PhoneDialogs.Show(new PendingDialog { Kind = "prompt", Title = title, Message = message,
                Choices = new[] { okText, cancelText }, Placeholder = placeholder, InputType = inputType.ToString() }).Result;
            return new PromptResult(keuze == 0, tekst ?? "");
        }

        // Choices: the options, then the destructive one, then cancel; the chosen option's action runs.
        public async void ActionSheet(ActionSheetConfig config)
        {
            var opties = config.Options.Concat(new[] { config.Destructive, config.Cancel }.Where(o => o != null)).ToList();
            var keuze = (await PhoneDialogs.Show(new PendingDialog { Kind = "actionsheet", Title = config.Title, Message = config.Message,
                Choices = opties.Select(o => o.Text).ToList(), Destructive = config.Destructive == null ? null : config.Options.Count }).Result).Choice;
            opties[keuze].Action?.Invoke();
        }

        // Returns the chosen text (the cancel text when cancelled).
        public async Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            // This stub ignores the cancellation token, so cancelling it never closes the sheet.
            // Acr.UserDialogs dismisses the sheet when the token is cancelled.
            var keuzes = buttons.Concat(new[] { destructive, cancel }.Where(t => t != null)).ToList();
            var keuze = (await PhoneDialogs.Show(new PendingDialog { Kind = "actionsheet", Title = title, Choices = keuzes,
                Destructive = destructive == null ? null : buttons.Length }).Result).Choice;
            return keuzes[keuze];
        }
    }
}
