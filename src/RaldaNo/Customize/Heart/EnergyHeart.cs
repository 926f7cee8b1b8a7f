/*
 * Heart energy: at most 5 units, one more every 1800 seconds, current count read from the game
 * asset.
 */
namespace RaldaNo.Customize.Heart
{
    public class EnergyHeart : RaldaNo.Energy.EnergySystem
    {
        public const int MAX_AMOUNT = 5;
        public const int REFILL_SECONDS = 1800;

        protected override int energy
        {
            get
            {
                return GameDirector.Instance.asset.HeartRemained;
            }
        }
    }
}
