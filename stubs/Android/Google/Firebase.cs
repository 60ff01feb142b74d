// Stand-in of the Firebase (Messaging, Iid) and Google Play services (Auth, Tasks) bindings TalmeDorUK.Droid
// uses. There is no Google account or push service here: nothing delivers messages or tokens to
// the services; the instance id answers a token made once per process; sign-in results are empty.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string p0) { }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh() { }
    }

    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token { get; } = Guid.NewGuid().ToString("N");
    }
}

namespace Android.Gms.Tasks
{
    public abstract class Task : Java.Lang.Object { }
}

namespace Android.Gms.Auth.Api.SignIn
{
    public static class GoogleSignIn
    {
        public static Android.Gms.Tasks.Task GetSignedInAccountFromIntent(Android.Content.Intent data) => null;
    }
}
