/*
 * Static front for the multiplayer backend. Every call is forwarded to one shared IOpponentProxy,
 * which is created lazily on first use unless SetInstance supplied one. The isFake flag forces the
 * fake proxy, which is built on MonoBehaviour. Otherwise Android gets the Google Play Games proxy,
 * and the Windows or macOS editor and the Windows player get the fake.
 */
using GooglePlayGames;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using RaldaNo.MPGame;
using RaldaNo.Util;

namespace RaldaNo.MPGame
{
    public class OpponentProxy
    {
        private static IOpponentProxy sInstance = null;
		/// <summary>
		/// Read only while no instance exists, so changing it after the first GetInstance call has
		/// no effect.
		/// </summary>
		public static bool isFake = false;
        public OpponentProxy()
        {
        }

        /// <summary>
        /// Replaces any instance, including one already created lazily.
        /// </summary>
        public static void SetInstance(IOpponentProxy proxy)
        {
            sInstance = proxy;
        }

        public static IOpponentProxy GetInstance()
        {
            if (sInstance == null)
            {
				if ( isFake == true){
					// The fake proxy is a component, so it needs a GameObject, and
					// DontDestroyOnLoad keeps that object across scene loads.
					GameObject go = new GameObject ("OpponentProxyFake");
					sInstance = go.AddComponent<OpponentProxyFakeBase> ();
					GameObject.DontDestroyOnLoad (go);
				} else if (Application.platform == RuntimePlatform.Android) {
					sInstance = new OpponentProxyGPGS ();
				} else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
					GameObject go = new GameObject ("OpponentProxyFake");
					sInstance = go.AddComponent<OpponentProxyFakeBase> ();
					GameObject.DontDestroyOnLoad (go);
				}
            }
            return sInstance;
        }

        public static void CreateQuickGame(uint min, uint max, uint variant, MultiPlayerGame listener)
        {
            GetInstance().CreateQuickGame(min, max, variant, listener);
        }

        public static void CleanUp()
        {
            GetInstance().CleanUp();
        }

        public static void SendMessageAll(bool isReliable, byte[] data)
        {
            GetInstance().SendMessageAll(isReliable, data);
        }

        public static List<Participant> GetAllGamers()
        {
            return GetInstance().GetAllGamers();
        }

        public static Participant GetSelf()
        {
            return GetInstance().GetSelf();
        }

        public static Participant GetGamer(string participant_id)
        {
            return GetInstance().GetGamer(participant_id);
        }
    }
}
