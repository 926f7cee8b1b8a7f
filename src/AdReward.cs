/// <summary>
/// A class to store the reward given to the user by Google AdMob
/// </summary>
public class AdReward : System.EventArgs
{
    /// <summary>
    /// Copies type and amount out of the network's reward; a null reward throws here.
    /// </summary>
    public AdReward(GoogleMobileAds.Api.Reward reward)
    {
        Amount  = reward.Amount;
        Type    = reward.Type;
    }

    public AdReward(string type, double amount)
    {
        Amount  = amount;
        Type    = type;
    }

    public string Type { set; get; }

    public double Amount { set; get; }

}
