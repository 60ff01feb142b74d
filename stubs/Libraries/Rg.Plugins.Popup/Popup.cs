// Replacement of Rg.Plugins.Popup (not served): popup pages over the current page. PopupNavigation
// keeps the real stack of open popups (top = last); pushing sends Appearing and popping Disappearing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>The platform hands over its context; nothing else is needed here.</summary>
        public static void Init(object context, object bundle = null) { }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>Whether a tap outside the popup closes it.</summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}

// Imported by DiaryPage, which uses nothing of it; a namespace exists in an assembly only with a type in it.
namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs { }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        public static IReadOnlyList<PopupPage> PopupStack => Instance.PopupStack;

        public static Task PopAsync(bool animate = true) => Instance.PopAsync(animate);

        private sealed class PopupStackNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack
            {
                get { lock (_stack) { return _stack.ToList(); } }
            }

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null) throw new ArgumentNullException(nameof(page));
                lock (_stack)
                {
                    if (_stack.Contains(page)) throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                    _stack.Add(page);
                }
                // The popup belongs to the application, so it finds the app's resources.
                if (page.Parent == null && Application.Current != null) page.Parent = Application.Current;
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage top;
                lock (_stack)
                {
                    if (_stack.Count == 0) throw new IndexOutOfRangeException("No Page in PopupStack");
                    top = _stack[_stack.Count - 1];
                }
                return RemovePageAsync(top, animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                if (PopupStack.Count == 0) throw new IndexOutOfRangeException("No Page in PopupStack");
                foreach (var page in PopupStack.Reverse())
                {
                    await RemovePageAsync(page, animate);
                }
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                lock (_stack)
                {
                    if (!_stack.Remove(page)) throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                }
                page.SendDisappearing();
                if (ReferenceEquals(page.Parent, Application.Current)) page.Parent = null;
                return Task.CompletedTask;
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>Popup calls made on a page's Navigation; they act on the one popup stack.</summary>
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);

        public static Task PopAllPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAllAsync(animate);
    }
}
