// Stand-in for the Discord Game SDK client: no Discord runs here. UpdateActivity queues its result;
// RunCallbacks delivers Result.Ok and prints the presence that Discord would show.
using System;
using System.Collections.Generic;

namespace Discord
{
    public enum CreateFlags { Default = 0 }

    public enum Result { Ok = 0 }

    public struct ActivityAssets { public string LargeImage; }

    public struct ActivityTimestamps { public long Start; }

    public struct Activity
    {
        public string Details, State;
        public ActivityAssets Assets;
        public ActivityTimestamps Timestamps;
    }

    public class ActivityManager
    {
        public delegate void UpdateActivityHandler(Result result);
        internal readonly Queue<Action> pending = new Queue<Action>();

        public void UpdateActivity(Activity activity, UpdateActivityHandler callback) => pending.Enqueue(() =>
        {
            Console.WriteLine("Discord presence: " + activity.Details + " | " + activity.State);
            callback(Result.Ok);
        });
    }

    public class Discord : IDisposable
    {
        readonly ActivityManager activityManager = new ActivityManager();

        /// <summary>
        /// The client id and flags are ignored here; the SDK's constructor connects to the running
        /// Discord client and throws when it cannot.
        /// </summary>
        public Discord(long clientId, ulong flags) { }

        public ActivityManager GetActivityManager() => activityManager;

        public void RunCallbacks()
        {
            while (activityManager.pending.Count > 0) activityManager.pending.Dequeue()();
        }

        public void Dispose() => activityManager.pending.Clear();
    }
}
