/// <summary>
/// Sends event names to GA; a business event becomes name:USD:cents, such as Buy:USD:99.
/// </summary>
public class EventLogManager
{
    public static void logGAEvents(string eventName)
    {
        GA.Log(eventName);
    }

    public static void logGABusinessEvents(string eventName, int amountInCents)
    {
        GA.Log(eventName + ":USD:" + amountInCents);
    }
}
