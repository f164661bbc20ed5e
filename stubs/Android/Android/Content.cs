// Stands in for Android.Content (Mono.Android): Context and Intent. Starting an activity raises
// ActivityStarted, so the device can show what opens.
using System;

namespace Android.Content
{
    public class Context
    {
        /// <summary>Raised for every StartActivity; the device shows what opens.</summary>
        public static event Action<Context, Intent> ActivityStarted;

        public virtual void StartActivity(Intent intent)
        {
            ActivityStarted?.Invoke(this, intent);
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public Net.Uri Data { get; private set; }

        public string DataString => Data?.ToString();

        public Intent SetData(Net.Uri data)
        {
            Data = data;
            return this;
        }
    }
}
