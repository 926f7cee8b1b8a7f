/*
 * Runs the PVP matchmaking wait popup. Start loads the player's own avatar and flag, subscribes to
 * the PVP player list and starts a quick multiplayer game. When the list arrives, one hidden copy
 * of OpponentObj is built per player, and Update shows one copy at a time, switching every 150 ms.
 * In config pvp mode 1, if no match comes within the configured waiting time, Update starts a PVE
 * game or shows an opponent-lost message, depending on whether the PVP log load failed.
 * ShowMatchOpponent shows the real opponent, closes the popup after two seconds and then runs the
 * caller's action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using RaldaNo.Lang;
using RaldaNo.MPGame;
using System;
using System.Collections.Generic;
using RaldaNo.Util;
using System.Collections;

public class UIPopupPVPWaiting : UIDialogBase {
    public Image myAvatar;
    public Image myCountryFlag;
    public Image opAvatar;
    public Image opCountryFlag;
    public GameObject OpponentObj;
    public GameObject LoadingObj;
    public GameObject TextMatch;

    List<GameObject> opponents = new List<GameObject>();
    int maxTimeout = 10;

    long startEpoch;
    long waitingEpochMilliseconds;

    /// <summary>
    /// Rotation interval in milliseconds; Update shows the next opponent copy only when more than
    /// this has passed since the last switch.
    /// </summary>
    const long WAITING_MILLISECS = 150;

    /// <summary>
    /// Starts at -1 so the first MoveNextOpponent call shows index 0.
    /// </summary>
    int currentIndex = -1;
    /// <summary>
    /// Set once the PVE fallback or the opponent-lost message has begun; it stops the timeout check
    /// in Update and makes a second StartPVE call return early.
    /// </summary>
    bool isStartPVE;
    /// <summary>
    /// Set by ShowMatchOpponent; once true, the timeout in Update never fires.
    /// </summary>
    bool isMatched;
    /// <summary>
    /// Becomes true only after the opponent copies are built, which turns on the rotation in
    /// Update.
    /// </summary>
    bool isRotate = false;

    float agg;

    static Action qw;

    public void ShowMatchOpponent(Action action) {
        //강제로 멈추기 때문에 무조건 이 부분으로 진입하도록 함.
        isRotate = false;
        // Setting isMatched before the coroutine starts keeps Update's timeout from starting PVE
        // or showing the opponent-lost text during the two-second display.
        isMatched = true;
        StartCoroutine(Matched(action));
    }

    IEnumerator Matched(Action action) {
        GameDirector.Instance.pvpgame.opponent.avatarLI.Set(new ImageLoaderWebCallback((sprite, isSuccess) => {
            if (isSuccess && opAvatar != null) {
                opAvatar.sprite = sprite;
            }
        }));
        GameDirector.Instance.pvpgame.opponent.flagLF.Set(new DoWhenCountryFlagLoaded((flagsprite, isSuccess) => {
            if (!isSuccess || opCountryFlag == null) {
                return;
            }
            opCountryFlag.sprite = flagsprite;
            // The x scale is set to 1 and the y scale to height divided by width, so a 64x32 flag
            // gets scale (1, 0.5).
            opCountryFlag.transform.localScale = new Vector2(1, flagsprite.textureRect.height / flagsprite.textureRect.width);
        }));
        yield return opAvatar.sprite;
        yield return opCountryFlag.sprite;

        // Hides every rotating placeholder so only the matched opponent stays on screen.
        foreach (GameObject o in opponents) {
            o.SetActive(false);
        }
        if (LoadingObj != null) {
            LoadingObj.SetActive(false);
            TextMatch.SetActive(true);
        }
        yield return new WaitForSeconds(2.0f);
        // Hides this popup through the dialog manager before the caller's action runs.
        GameDirector.Instance.dialogs.ShowGameDialog("CanvasPopupWaitingPVP", false);
        action();
    }

    void Start() {
        try {
            Text matchTitle = transform.Find("TextMatch").GetComponent<Text>();
            matchTitle.text = MText.GetStr("mode_pvp_match");
        } catch (Exception e) {
        }

        startEpoch = GetNowEpochMilliseconds();

        // This is a count of seconds, because Update compares it against whole elapsed seconds.
        maxTimeout = MapLoader.config.pvp.waiting_time;

        if (GameDirector.Instance.pvpgame != null) {
            GameDirector.Instance.pvpgame.me.avatarLI.Set(new ImageLoaderWebCallback((sprite, isSuccess) => {
                if (isSuccess) {
                    myAvatar.sprite = sprite;
                }
            }));
            GameDirector.Instance.pvpgame.me.flagLF.Set(new DoWhenCountryFlagLoaded((flagsprite, isSuccess) => {
                if (!isSuccess) {
                    return;
                }
                myCountryFlag.sprite = flagsprite;
                // Keeps the current x scale and multiplies the current y scale by the flag's
                // height-to-width ratio.
                myCountryFlag.transform.localScale = new Vector2(myCountryFlag.transform.localScale.x, myCountryFlag.transform.localScale.y * flagsprite.textureRect.height / flagsprite.textureRect.width);
            }));
        }

        GameDirector.Instance.pvpplayerlistloader.DoWhenLoaded(GameDirector_Instance_pvpplayerlist_LoadCompleted);
        MultiPlayerGame.CreateQuickGame(GameDirector.Instance.pvpgame);
    }

    void GameDirector_Instance_pvpplayerlist_LoadCompleted(object sender, PVPPlayerListLoader.EventArgs e) {
        if (OpponentObj == null || e.isSuccess == false) {
            return;
        }

        try {
            List<PlayerItem> playerList = GameDirector.Instance.pvpplayerlistloader.Get();
            for (int i = 0; i < playerList.Count; i++) {
                // Walks the list from its end, so with 3 players the copies are created for
                // indexes 2, 1 and 0 in that order.
                PlayerItem player = playerList[playerList.Count - i - 1];

                GameObject node = Instantiate(OpponentObj);
                node.SetActive(false);
                // Each copy gets the template's parent, position and scale, so all copies overlap
                // and MoveNextOpponent makes only one of them visible.
                node.transform.SetParent(OpponentObj.transform.parent);
                node.transform.localPosition = OpponentObj.transform.localPosition;
                node.transform.localScale = OpponentObj.transform.localScale;

                var avatar = node.transform.Find("ImageAvatar");
                if (avatar != null) {
                    // avatar and country are declared inside the loop, so each callback updates
                    // the images of its own copy.
                    player.avatarLI.Set(new ImageLoaderWebCallback((sprite, isSuccess) => {
                        if (isSuccess) {
                            avatar.GetComponent<Image>().sprite = sprite;
                        }
                    }));
                }

                var country = node.transform.Find("ImageFlag");
                if (country != null) {
                    player.flagLF.Set(new DoWhenCountryFlagLoaded((flagsprite, isSuccess) => {
                        if (!isSuccess) {
                            return;
                        }
                        Image image = country.GetComponent<Image>();
                        image.sprite = flagsprite;
                        image.transform.localScale = new Vector2(image.transform.localScale.x, image.transform.localScale.y * flagsprite.textureRect.height / flagsprite.textureRect.width);
                    }));
                }
                opponents.Add(node);
            }
            // The handler unsubscribes only after a successful build; an early return or an
            // exception leaves it subscribed.
            GameDirector.Instance.pvpplayerlistloader.LoadCompleted -= GameDirector_Instance_pvpplayerlist_LoadCompleted;
            isRotate = true;
        } catch (Exception e1) {
        }
    }

    public override void OnClickClose() {
        if (LoadingObj != null) {
            LoadingObj.SetActive(false);
        }

        if (GameDirector.Instance.GameMode == "pvp" && GameDirector.Instance.pvpgame != null) {
            // Shared by both callbacks below. Whichever runs first, the 20-second loading timeout
            // or LeftGame's completion, loads the main scene, and the other becomes a no-op.
            bool isCallback = false;

            GameDirector.Instance.HideLoadingView();
            GameDirector.Instance.Pause(false);
            GameDirector.Instance.CreateLoadingInstance(false, 20f, delegate (object sender, EventArgs e) {
                if (isCallback) {
                    return;
                }
                isCallback = true;

                // Only the timeout path resumes the director, which was paused before the loading
                // view was created.
                GameDirector.Instance.Resume();
                GameDirector.Instance.LoadScene("main", LoadSceneMode.Single, null);
            }, true, MText.GetStr("multiplay_popup_processing"));
            GameDirector.Instance.pvpgame.LeftGame(delegate () {
                if (isCallback) {
                    return;
                }
                isCallback = true;

                GameDirector.Instance.HideLoadingView();
                GameDirector.Instance.LoadScene("main", LoadSceneMode.Single, null);
            });
        } else {
            GameDirector.Instance.LoadScene("main", LoadSceneMode.Single, null);

        }
    }

    void Update() {
        long nowEpochMilliseconds = GetNowEpochMilliseconds();

        // waitingEpochMilliseconds starts at 0, so the first rotation happens on the first frame
        // after isRotate turns true.
        if (isRotate && nowEpochMilliseconds - waitingEpochMilliseconds > WAITING_MILLISECS) {
            waitingEpochMilliseconds = nowEpochMilliseconds;
            MoveNextOpponent();
        }

        // Integer seconds truncate: with maxTimeout 10 this fires once 10000 ms have passed.
        // isStartPVE stops it from firing again, and isMatched once a real opponent is matched.
        if (MapLoader.config != null && MapLoader.config.pvp.mode == 1 && !isStartPVE && !isMatched && (int)((nowEpochMilliseconds - startEpoch) / 1000) >= maxTimeout) {

            // With a failed PVP log load there is nothing to start PVE from, so the opponent-lost
            // message is shown instead.
            if (GameDirector.Instance.pvplogloader.loadFail) {
                ShowOpponentLeft();
            } else {
                StartPVE();
            }
        }
    }

    /// <summary>
    /// Milliseconds since the Unix epoch, taken from UTC time.
    /// </summary>
    static long GetNowEpochMilliseconds() {
        return (long) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
    }

    void MoveNextOpponent() {
        currentIndex += 1;
        // Wraps around; with 3 copies the shown index goes 0, 1, 2, 0, and so on.
        if (currentIndex >= opponents.Count) {
            currentIndex = 0;
        }
        opponents[currentIndex].SetActive(true);
        for (int i = 0; i < opponents.Count; i++) {
            if (i != currentIndex) {
                opponents[i].SetActive(false);
            }
        }
    }

    public void OnOpponentLeft() {
        Debug.Log("PVPLobbyUI::OnOpponentLeft");

        // In mode 1, a leave becomes a PVE game only when Random.value is at or below match_prob.
        // With 0.3, that happens in about 30 percent of cases.
        if (MapLoader.config != null && MapLoader.config.pvp.mode == 1 && UnityEngine.Random.value <= MapLoader.config.pvp.match_prob) {
            if (GameDirector.Instance.pvplogloader.loadFail) {
                ShowOpponentLeft();
            } else {
                StartPVE();
            }
        } else {
            ShowOpponentLeft();
        }
    }

    void StartPVE() {
        // When offline, the game is told the opponent left, and isStartPVE is not set.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            GameDirector.Instance.pvpgame.OnOpponentLeftGame();
            return;
        }

        if (isStartPVE) {
            return;
        }

        isStartPVE = true;
        // After cleanup, the opponent-left flag is cleared and the game is marked PVE. The current
        // OpponentProxy is stored in prevOpponentProxy before an OpponentProxyLogPlayerABB
        // replaces it, and only then is a new quick game created.
        MultiPlayerGame.CleanUp(delegate () {
            GameDirector.Instance.stagepvp.isOpponentLeft = false;
            GameDirector.Instance.pvpgame.isPVE = true;

            var logFaker = new OpponentProxyLogPlayerABB();

            GameDirector.Instance.prevOpponentProxy = OpponentProxy.GetInstance();
            OpponentProxy.SetInstance(logFaker);

            MultiPlayerGame.CreateQuickGame(GameDirector.Instance.pvpgame);
        });
    }

    void ShowOpponentLeft() {
        // Blocks any later timeout or StartPVE call and stops the opponent rotation.
        isStartPVE = true;
        isRotate = false;

        LoadingObj.SetActive(false);

        Text text = TextMatch.GetComponent<Text>();
        text.fontSize = 60;
        text.color = Color.white;
        text.text = MText.GetStr("multiplay_popup_opponentlost");

        TextMatch.SetActive(true);
    }
}
