// Stand-in for Google.Apis.Calendar.v3 (not served here): only the scope names the login asks for.
namespace Google.Apis.Calendar.v3
{
    public class CalendarService
    {
        public static class Scope
        {
            public const string CalendarReadonly = "https://www.googleapis.com/auth/calendar.readonly";
            public const string CalendarEventsReadonly = "https://www.googleapis.com/auth/calendar.events.readonly";
        }
    }
}
