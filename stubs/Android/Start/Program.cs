// The start program (stubs/Android/Start), no Android type: runs the app on this machine as Android
// runs it on a phone, from its MainActivity, on a text screen read and driven from the console.
using System;
using TalmeDor.UK.Droid;

namespace Stubs.Android.Start
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine(Host.Help);
            Host.Run<MainActivity>(Console.In, Console.Out);
        }
    }
}
