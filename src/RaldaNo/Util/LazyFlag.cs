/*
 * Holds a country code and loads its flag sprite once both the code and a coroutine runner are
 * set, in either order. Changing the code drops the cached sprite and starts a new load, and
 * replies for a code that is no longer current are discarded. Set hands the cached sprite to a
 * callback at once. Otherwise it subscribes the callback to LoadCompleted, which then fires on
 * every later successful load.
 */
using UnityEngine;
using System;

namespace RaldaNo.Util
{
    /// <summary>
    /// Load the willed country's flag
    /// </summary>
    public class LazyFlag
    {
        /// <summary>
        /// Handlers accumulate: each Set call made before the sprite is ready adds one, and none
        /// are ever removed.
        /// </summary>
        event DoWhenCountryFlagLoaded LoadCompleted;

		private MonoBehaviour _coroutinePlayer;
		private string _countryCode;
		private Sprite _sprite;

		public LazyFlag(MonoBehaviour coroutineplayer, string pcountryCode)
		{
			this._coroutinePlayer = coroutineplayer;
			this.countryCode = pcountryCode;
		}
        public LazyFlag()
        {

        }

        void OnLoadCompleted(Sprite sprite, bool isSuccess)
        {
            if (this.LoadCompleted != null)
            {
                this.LoadCompleted(sprite, isSuccess);
            }
        }

        public MonoBehaviour coroutinePlayer
        {
            get
            {
                return this._coroutinePlayer;
            }
            set
            {
                this._coroutinePlayer = value;
                // Starts a load only when a code is waiting and no sprite is cached, so
                // reassigning the runner after loading does nothing.
                if (this._coroutinePlayer != null && this._countryCode != null && this._sprite == null)
                {
                    this.Loading();
                }
            }
        }
        public string countryCode
        {
            get
            {
                return this._countryCode;
            }
            set
            {
                if (this._countryCode == value)
                {
                    return;
                }
                this._countryCode = value;
                // Setting a null code clears the sprite without starting a load.
                this._sprite = null;
                if (this._coroutinePlayer != null && this._countryCode != null)
                {
                    this.Loading();
                }
            }
        }
        void Loading()
        {
            // Captured so that a slow reply for an earlier code is ignored. If us and then kr are
            // set quickly, only the kr sprite is kept.
            string requestedCode = this._countryCode;
            CountryFlag.GetCountryFlagByCode(this._coroutinePlayer, requestedCode, (Sprite sprite, bool isSuccess)=>{
                // A failed load is dropped silently, and neither the sprite nor the subscribers
                // change.
                if (isSuccess && requestedCode == this._countryCode)
                {
                    this._sprite = sprite;
                    this.OnLoadCompleted(sprite, isSuccess);
                }

            });


        }
        public void Set(DoWhenCountryFlagLoaded callback)
        {
            // With a null code, the callback is neither called now nor kept for later.
            if (this.countryCode == null)
                return;
            if (this._sprite != null)
            {
                callback(this._sprite, true);
            }
            else
            if (callback != null)
            {
                this.LoadCompleted += (Sprite sprite, bool isSuccess) =>
                {
                    // Exceptions from a subscriber are logged, so the other handlers on the event
                    // still run.
                    try
                    {
                        callback(sprite, isSuccess);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                };
            }
        }
    }
}
