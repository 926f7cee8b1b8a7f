/*
 * Holds an image URI and loads it into a sprite as soon as both the URI and a MonoBehaviour to run
 * the coroutine are set, whether through either setter or the constructor. Callers register
 * through Set: if a sprite is already held it is handed over at once; otherwise the callback waits
 * on an event raised when a load succeeds.
 */
using System;
using UnityEngine;

namespace RaldaNo.Util
{
    public class LazyImage
    {
        private MonoBehaviour _coroutinePlayer = null;
        private string _uri = null;
        
        private Sprite _sprite = null;
        #region [constructors]
        public LazyImage(MonoBehaviour coroutineplayer, string path)
		{
			_coroutinePlayer = coroutineplayer;
			uri = path;
        }
        public LazyImage()
        {
        }
        #endregion
        #region [events]
        private event ImageLoaderWebCallback LoadCompleted;
		private void OnLoadCompleted(Sprite sprite, bool isSuccess)
        {
            if (LoadCompleted != null) {
				LoadCompleted (sprite, isSuccess);
            }
        }
        #endregion
        #region [Setter/Getter]
        public MonoBehaviour coroutinePlayer
        {
            get {
                return _coroutinePlayer;
            }
            set {
                _coroutinePlayer = value;
                if (_coroutinePlayer != null && _uri != null && _sprite == null)
                {
                    Loading();
                }
            }
        }
        public string uri
        {
            get {
                return _uri;
            }

            set 
            {
                // Reassigning the same URI keeps the current sprite and starts no new load.
                if (_uri == value)
                {
                    return;
                }
                _uri = value;
                _sprite = null;
                if (_coroutinePlayer != null && _uri != null)
                {
                    Loading();
                }
            }
        }
        #endregion
        #region [private Methods]
        private void Loading()
		{
			// Captured so that a response for an earlier URI is dropped after uri changes. A
			// failed load stores nothing and raises no event.
			string requestedUri = _uri;
			LoaderWeb.LoadImage (_coroutinePlayer, requestedUri, 100, 100, delegate (Sprite sprite, bool isSuccess) {
				if(isSuccess && requestedUri == _uri) {
					_sprite = sprite;
					OnLoadCompleted(sprite, isSuccess);
				}
			});
        }
        #endregion
        #region [public Methods]
		public void Set(ImageLoaderWebCallback callback)
        {
            if (_sprite != null) {
                callback(_sprite, true);
            } else if (callback != null) {
                // Handlers are never removed, so each later successful load, such as one after a
                // new uri, calls every earlier callback again.
                LoadCompleted += delegate (Sprite sprite, bool isSuccess) {
                    try {
                        callback(sprite, isSuccess);
                    } catch(Exception e) {
                        Debug.Log(e);
                    }
                };
            }
        }
        #endregion
    }
}
