// Stand-in for the TalkingData analytics SDK: records nothing and sends nothing.
public enum AccountType
{
    ANONYMOUS,
}

public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId)
    {
    }

    public static string GetDeviceId()
    {
        return "";
    }
}

public class TDGAAccount
{
    public static TDGAAccount SetAccount(string accountId)
    {
        return new TDGAAccount();
    }

    public void SetAccountType(AccountType type)
    {
    }
}
