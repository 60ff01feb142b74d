// Part of the start program (stubs/Android/Start), no Android type: the dialogs Xamarin.Forms asks
// the platform for (Page.DisplayAlert, DisplayActionSheet, DisplayPromptAsync send them through
// MessagingCenter, as to Android's popup manager). They stay on screen, newest on top, until the
// person answers; the answer completes the page's await.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Android.Start
{
    public sealed class Dialogs
    {
        private readonly List<object> _open = new List<object>();

        public Dialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _open.Add(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => _open.Add(sheet));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, prompt) => _open.Add(prompt));
        }

        public bool IsOpen => _open.Count > 0;

        public void Draw(Action<string> line)
        {
            if (_open.Count == 0) return;
            switch (_open[_open.Count - 1])
            {
                case AlertArguments alert:
                    line($"*** {alert.Title} ***");
                    if (!string.IsNullOrWhiteSpace(alert.Message)) line(alert.Message);
                    line("answer: " + string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
                    break;
                case ActionSheetArguments sheet:
                    line($"*** {(string.IsNullOrWhiteSpace(sheet.Title) ? "choose" : sheet.Title)} ***");
                    line("answer: " + string.Join(" | ", new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Cancel }).Where(b => b != null)));
                    break;
                case PromptArguments prompt:
                    line($"*** {prompt.Title} ***");
                    if (!string.IsNullOrWhiteSpace(prompt.Message)) line(prompt.Message);
                    line($"answer: <text> | {prompt.Cancel}");
                    break;
            }
        }

        /// <summary>Answers the top dialog with a button's text (ok/cancel also name an alert's buttons); false if it does not fit.</summary>
        public bool Answer(string answer)
        {
            if (_open.Count == 0) return false;
            var dialog = _open[_open.Count - 1];
            bool Is(string button) => button != null && string.Equals(answer, button, StringComparison.OrdinalIgnoreCase);
            bool cancel = string.Equals(answer, "cancel", StringComparison.OrdinalIgnoreCase);
            switch (dialog)
            {
                case AlertArguments alert:
                    if (Is(alert.Cancel) || (cancel && alert.Cancel != null)) Close(() => alert.SetResult(false));
                    else if (Is(alert.Accept) || string.Equals(answer, "ok", StringComparison.OrdinalIgnoreCase) || (alert.Cancel == null && cancel)) Close(() => alert.SetResult(true));
                    else return false;
                    return true;
                case ActionSheetArguments sheet:
                    var button = new[] { sheet.Destruction, sheet.Cancel }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).FirstOrDefault(Is);
                    if (button == null && cancel) button = sheet.Cancel;
                    if (button == null) return false;
                    Close(() => sheet.SetResult(button));
                    return true;
                case PromptArguments prompt:
                    // The text is passed on at any length here, while the Xamarin.Forms Android
                    // prompt limits what can be typed to PromptArguments.MaxLength when one is
                    // set.
                    Close(() => prompt.SetResult(Is(prompt.Cancel) || cancel ? null : answer));
                    return true;
            }
            return false;
        }

        /// <summary>Back on the top dialog cancels it, as on Android: an alert answers false, the others null.</summary>
        public bool Cancel()
        {
            if (_open.Count == 0) return false;
            switch (_open[_open.Count - 1])
            {
                case AlertArguments alert: Close(() => alert.SetResult(false)); break;
                case ActionSheetArguments sheet: Close(() => sheet.SetResult(null)); break;
                case PromptArguments prompt: Close(() => prompt.SetResult(null)); break;
            }
            return true;
        }

        private void Close(Action complete)
        {
            _open.RemoveAt(_open.Count - 1);
            complete();
        }
    }
}
