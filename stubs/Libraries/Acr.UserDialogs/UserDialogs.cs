// Replacement of Acr.UserDialogs (not served): the loading indicator the app shows while it works.
// As on the phone, there is one shared indicator: the dialog last shown is UserDialogs.Showing,
// until any dialog is hidden or disposed; a text screen shows it and Changed tells it to redraw.
using System;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        string Title { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        /// <summary>A loading indicator with the title, shown at once (as the library does by default).</summary>
        IProgressDialog Loading(string title = null);
    }

    public static class UserDialogs
    {
        private static readonly object _lock = new object();

        public static IUserDialogs Instance { get; } = new SharedUserDialogs();

        /// <summary>The indicator on screen, or null.</summary>
        public static IProgressDialog Showing { get; private set; }

        /// <summary>Raised when an indicator is shown or hidden.</summary>
        public static event EventHandler Changed;

        /// <summary>The platform hands over its activity; nothing else is needed here.</summary>
        public static void Init(object activity) { }

        private static void SetShowing(IProgressDialog dialog)
        {
            lock (_lock) { Showing = dialog; }
            Changed?.Invoke(null, EventArgs.Empty);
        }

        private sealed class SharedUserDialogs : IUserDialogs
        {
            public IProgressDialog Loading(string title = null)
            {
                var dialog = new ProgressDialog(title);
                dialog.Show();
                return dialog;
            }
        }

        private sealed class ProgressDialog : IProgressDialog
        {
            public ProgressDialog(string title) { Title = title ?? string.Empty; }
            public string Title { get; }
            public void Show() => SetShowing(this);
            public void Hide() => SetShowing(null);
            public void Dispose() => Hide();
        }
    }
}
