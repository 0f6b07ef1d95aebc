/*
 * Sends tutorial steps to the server through APIPostman and updates the cached player data from
 * each reply before calling onSuccess; failures go to onFail. The instance is created on first
 * access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPostman {
    #region singleton
    private static TutorialPostman mInstance;
    #endregion


    public static TutorialPostman instance { get {
            if (mInstance == null) {
                mInstance = new TutorialPostman();
            }
            return mInstance;
        }
    }

    public void finishTutorial(int tutorialIndex, Action<RewardData> onSuccess, APIPostman.OnFail onFail) {
        Hashtable parameters = new Hashtable();
        parameters.Add ("int finishedIndex", tutorialIndex);

        APIPostman.instance.send<PlayerAndRewardData>("player/finishTutorial", parameters, delegate(ConnectionData<PlayerAndRewardData> response) {
            PlayerPostman.instance.updatePlayerData(response.result.player);
            // The player part of the reply is stored, and just the reward part goes to the caller.
            onSuccess(response.result.reward);
        }, onFail);
    }

    public void requestSetFirstLeader(string leaderId, Action<PlayerData> onSuccess, APIPostman.OnFail onFail) {
        Hashtable parameters = new Hashtable();
        parameters.Add ("string leaderId", leaderId);

        APIPostman.instance.send<PlayerData>("player/setFirstLeader", parameters, delegate(ConnectionData<PlayerData> response) {
            PlayerPostman.instance.updatePlayerData(response.result);
            // The caller gets PlayerPostman's cached player data after the update rather than the
            // raw reply.
            onSuccess(PlayerPostman.instance.playerData);
        }, onFail);
    }

    public void requestTryPoke(Action<string> onSuccess, APIPostman.OnFail onFail) {
        Hashtable parameters = new Hashtable();

        APIPostman.instance.send<Dictionary<string, string>>("player/tryFirstPoke", parameters, delegate(ConnectionData<Dictionary<string, string>> response) {
            // The server's id is passed on when the reply has a "chessId" key; a missing result or
            // key logs an error and passes "0" to onSuccess instead, so the caller is still
            // called.
            if (response.result != null && response.result.ContainsKey("chessId")) {
                onSuccess(response.result["chessId"]);
            } else {
                Debug.LogError("[TutorialPostman][requestTryPoke] No chessId sent from server");
                onSuccess("0");
            }
        }, onFail);
    }

    public void requestKeepPoke(Action<PlayerData> onSuccess, APIPostman.OnFail onFail) {
        Hashtable parameters = new Hashtable();

        APIPostman.instance.send<PlayerData>("player/keepFirstPoke", parameters, delegate(ConnectionData<PlayerData> response) {
            PlayerPostman.instance.updatePlayerData(response.result);
            // As in requestSetFirstLeader, the caller receives the cached player data after it has
            // been updated.
            onSuccess(PlayerPostman.instance.playerData);
        }, onFail);
    }
}
