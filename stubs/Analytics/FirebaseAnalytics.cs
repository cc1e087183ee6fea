// Stand-in for the Firebase Analytics SDK (Firebase.Analytics.FirebaseAnalytics), written for this project.
// Analytics is a service: events are accepted and dropped.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
        }
    }
}
