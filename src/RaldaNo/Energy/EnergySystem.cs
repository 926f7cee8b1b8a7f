/*
 * Time-based energy meter that lives as a component on the Config's TimeChecker object. Roughly
 * once per second, Update calls UpdateAutoFill. UpdateAutoFill compares the current epoch seconds
 * with a timestamp stored in GameDirector's asset and adds one unit for each whole RefillSeconds
 * elapsed, up to MaxAmount. Subclasses supply the current count through the energy property. All
 * writes go through the shared asset.
 */
using System;
using UnityEngine;

namespace RaldaNo.Energy
{
    public class EnergySystem : MonoBehaviour, IEnergy
    {
        protected Config Configure;

        /// <summary>
        /// Starting at 1 means the first frame's deltaTime pushes it past the threshold, so the
        /// first check happens at once.
        /// </summary>
        float accumulativeTime = 1f;
        protected virtual int energy { get; set; }

        protected int lastEnergyRecords
        {
            get { return GameDirector.Instance.asset.LastEnergyRecords; }
        }

        void Start()
        {
        }

        void Update()
        {
            accumulativeTime += Time.deltaTime;

            // The counter resets to 0 rather than subtracting 1, so overshoot is dropped and
            // checks run about once per second.
            if (accumulativeTime > 1.0f)
            {
                accumulativeTime = 0f;
                UpdateAutoFill();
            }
        }

        void OnDestroy()
        {
            Configure = null;
        }

        /// <summary>
        /// The Awake of a newly added component runs before Configure is assigned, but Update only
        /// starts on a later frame, so Configure is in place by the first fill check.
        /// </summary>
        public static T Initialize<T>(Config conf, T energy) where T : EnergySystem
        {
            var live = conf.TimeChecker.AddComponent<T>();

            live.Configure = conf;
            return live;
        }

        public int GetRemain()
        {
            return energy;
        }

        /// <summary>
        /// This only checks that at least one unit remains, not that amount fits. With 1 left,
        /// Consume(3) still saves -3 and returns true.
        /// </summary>
        public bool Consume(int amount)
        {
            if (energy > 0)
            {
                GameDirector.Instance.asset.SaveEnergy(amount * -1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false only when SaveEnergy throws.
        /// </summary>
        public bool Fill(int amount)
        {
            try
            {
                GameDirector.Instance.asset.SaveEnergy(amount);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// With RefillSeconds 1800, MaxAmount 5, energy 3 and 4000 seconds elapsed: 2 units accrue,
        /// 3+2 reaches the cap, so 2 is saved. With energy 1 instead, 2 is saved. Returns 0 after a
        /// fill or when full; otherwise it returns the seconds until the next unit.
        /// </summary>
        public int UpdateAutoFill()
        {
            if (isReadyToGetHeart())
            {
                if (energy < Configure.MaxAmount)
                {
                    var amount = getLastHeartAmount();
                    //have 1 outside, fill 4 amount = 3
                    var fillAmount = ((energy + amount) >= (Configure.MaxAmount))
                        ? Configure.MaxAmount - energy
                        : amount;

                    GameDirector.Instance.asset.SaveEnergy(fillAmount);
                    GameDirector.Instance.asset.EarnEnergy();

                    // Re-reads energy after saving, so AutoFillFull fires only when this fill
                    // reached the cap; AutoFill fires on every fill.
                    if (energy == Configure.MaxAmount)
                    {
                        OnAutoFillFull(EventArgs.Empty);
                    }

                    OnAutoFill(EventArgs.Empty);
                }

                GameDirector.Instance.asset.EarnEnergy();
            }
            else
            {
                // A full meter reports 0 seconds remaining.
                if (energy >= Configure.MaxAmount)
                {
                    GameDirector.Instance.asset.EarnEnergy();
                    return 0;
                }
                return getHeartRemainTotalSeconds();
            }

            return 0;
        }

        public event EventHandler AutoFill;

        protected void OnAutoFill(EventArgs e)
        {
            var handler = AutoFill;
            if (handler != null) handler(this, e);
        }

        public event EventHandler AutoFillFull;

        protected void OnAutoFillFull(EventArgs e)
        {
            var handler = AutoFillFull;
            if (handler != null) handler(this, e);
        }

        private int getHeartRemainTotalSeconds()
        {
            // Despite its name, this holds the seconds left: 600 seconds elapsed gives 1800-600 =
            // 1200.
            var elapsedTime = Configure.RefillSeconds - (UserAssets.GetNowEpochSeconds() - lastEnergyRecords);

            return elapsedTime;
        }

        private bool isReadyToGetHeart()
        {
            var now = UserAssets.GetNowEpochSeconds();

            // Strict comparison, so exactly RefillSeconds elapsed is not ready yet and reports 0
            // seconds remaining.
            return now - lastEnergyRecords > Configure.RefillSeconds;
        }

        private int getLastHeartAmount()
        {
            var now = UserAssets.GetNowEpochSeconds();

            // Integer division floors: 4000 / 1800 = 2 whole units.
            return (now - lastEnergyRecords) / Configure.RefillSeconds;
        }

        /// <summary>
        /// AutoFillAmount is set by callers, but the fill logic here derives amounts only from
        /// elapsed time.
        /// </summary>
        public class Config
        {
            public int AutoFillAmount;
            public int RefillSeconds;
            public int MaxAmount;
            public GameObject TimeChecker;
        }
    }
}
