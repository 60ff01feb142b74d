// Replacement of Xamarin.Essentials.MainThread (its netstandard build throws): runs through the
// main-thread queue of Xamarin.Forms (Device.BeginInvokeOnMainThread / Device.IsInvokeRequired).
using System;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => !Device.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread) action();
            else Device.BeginInvokeOnMainThread(action);
        }
    }
}
