// Stand-in for PUN 1.x's Extensions (ToStringFull on dictionaries) and its plain enums.
using System.Collections;
using System.Text;

public static class Extensions
{
    // Prints every entry as {key=value, key=value}; nested dictionaries are printed the same way.
    public static string ToStringFull(this IDictionary origin)
    {
        if (origin == null)
        {
            return "null";
        }
        StringBuilder sb = new StringBuilder("{");
        bool first = true;
        foreach (DictionaryEntry entry in origin)
        {
            if (!first)
            {
                sb.Append(", ");
            }
            first = false;
            sb.Append(ValueToString(entry.Key)).Append('=').Append(ValueToString(entry.Value));
        }
        sb.Append('}');
        return sb.ToString();
    }

    private static string ValueToString(object value)
    {
        if (value == null)
        {
            return "null";
        }
        IDictionary dictionary = value as IDictionary;
        if (dictionary != null)
        {
            return dictionary.ToStringFull();
        }
        return value.ToString();
    }
}

public enum PhotonTargets
{
    All
}

public enum PhotonLogLevel
{
    ErrorsOnly
}

// PUN 1.x causes, plus Inactivity and LatencyTooHigh which the game's code names.
public enum DisconnectCause
{
    ExceptionOnConnect,
    TimeoutDisconnect,
    DisconnectByClientTimeout,
    InternalReceiveException,
    DisconnectByServerTimeout,
    DisconnectByServerLogic,
    DisconnectByServerUserLimit,
    Exception,
    InvalidRegion,
    MaxCcuReached,
    InvalidAuthentication,
    Inactivity,
    LatencyTooHigh
}
