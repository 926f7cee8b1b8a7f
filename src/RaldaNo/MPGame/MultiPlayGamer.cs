/*
 * Wraps a multiplayer participant as a display model with its name, participant id, avatar and
 * country flag. Static helpers fetch participants through OpponentProxy and wrap each one. Setting
 * avatarURL or countryCode hands the new value, with GameDirector.Instance as the coroutine
 * runner, to the owned LazyImage or LazyFlag. Assigning the current value again does nothing.
 */
using System.Collections.Generic;
using RaldaNo.Util;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
namespace RaldaNo.MPGame
{
    public class MultiPlayGamer
    {
        public string DisplayName;
        public string ParticipantId;
        private string _avatarURL;
        public LazyImage avatarLI
        {
            get
            {
                return this._avatarLI;
            }
            private set
            {
                this._avatarLI = value;
            }
        }

        public string avatarURL
        {
            get
            {
                return this._avatarURL;
            }
            set
            {
                if (this._avatarURL == value)
                {
                    return;
                }
                this._avatarURL = value;
                // Follows the same order as the countryCode setter: the runner is set first, then
                // the value.
                this.avatarLI.coroutinePlayer = GameDirector.Instance;
                this.avatarLI.uri = this._avatarURL;
            }
        }

        public LazyFlag flagLF
        {
            get
            {
                return this._flagLF;
            }
            private set
            {
                this._flagLF = value;
            }
        }
        private string _countryCode;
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
                // The runner must come first for LazyFlag, because its countryCode setter starts a
                // load only when a runner is already present.
                this.flagLF.coroutinePlayer = GameDirector.Instance;
                this.flagLF.countryCode = this._countryCode;
            }
        }
        /// <summary>
        /// Both lazy loaders are created with the object, so the setters above can use them without
        /// null checks.
        /// </summary>
        private LazyImage _avatarLI = new LazyImage();
        private LazyFlag _flagLF = new LazyFlag();

        public MultiPlayGamer()
        {

        }

        /// <summary>
        /// A null participant yields an empty gamer. A participant without a Player keeps its name
        /// and id but gets no avatar URL.
        /// </summary>
        public MultiPlayGamer(Participant pt)
        {
            if (pt == null)
            {
                return;
            }
            this.DisplayName = pt.DisplayName;
            this.ParticipantId = pt.ParticipantId;
            if (pt.Player == null)
            {
                RaldaNo.Util.Log.d("There is no Player object!!");
                return;
            }
            // Goes through the setter, so a non-null URL is passed on to the avatar loader, since
            // the field starts unset.
            this.avatarURL = pt.Player.AvatarURL;
        }

        public static MultiPlayGamer GetSelf()
        {
            return new MultiPlayGamer(OpponentProxy.GetSelf());
        }

        /// <summary>
        /// Keeps the proxy's participant order. With the fake proxy, that is the order in which
        /// SetOpponent and SetMe added players.
        /// </summary>
        public static List<MultiPlayGamer> GetAllGamers()
        {
            List< MultiPlayGamer > result = new List<MultiPlayGamer> ();
            List<Participant> gamers = OpponentProxy.GetAllGamers();
            foreach(Participant gamer in gamers){
                result.Add(new MultiPlayGamer(gamer));
            }
            return result;
        }

        /// <summary>
        /// When the proxy returns null for an unknown id, the result is an empty gamer rather than
        /// null.
        /// </summary>
        public static MultiPlayGamer GetGamer(string participant_id)
        {
            return new MultiPlayGamer(OpponentProxy.GetGamer(participant_id));
        }
    }
}
