/*
 * Adds an EnergyHeart component to GameDirector's object with heart limits; GetInstance later
 * fetches it. Each extra Initialize adds another component, and GetComponent returns the first
 * one.
 */
namespace RaldaNo.Customize.Heart
{
    public class HeartLive
    {
        public static void Initialize()
        {
            var live = RaldaNo.Energy.EnergySystem.Initialize<EnergyHeart>(new RaldaNo.Energy.EnergySystem.Config
            {
                AutoFillAmount = 1,
                MaxAmount = EnergyHeart.MAX_AMOUNT,
                RefillSeconds = EnergyHeart.REFILL_SECONDS,
                TimeChecker = GameDirector.Instance.gameObject
            }, new EnergyHeart());
        }

        public static EnergyHeart GetInstance()
        {
            return GameDirector.Instance.GetComponent<EnergyHeart>();
        }
    }
}
