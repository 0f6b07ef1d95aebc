/*
 * Sends team changes to the server through APIPostman and, on success, copies the results into the
 * cached player box; failures go straight to onFail. The instance is created on first access.
 */
using System;
using System.Collections;
using UnityEngine;

public class TeamPostman {
    #region singleton
    private static TeamPostman mInstance;
    #endregion


    public static TeamPostman instance { get {
            if (mInstance == null) {
                mInstance = new TeamPostman();
            }
            return mInstance;
        }
    }

    public void changeSelectedTeam(int teamIndex, Action onSuccess, APIPostman.OnFail onFail) {
        Hashtable parameters = new Hashtable();
        parameters.Add ("int teamIndex", teamIndex);

        APIPostman.instance.send<string>("team/changeSelectedTeam", parameters, delegate(ConnectionData<string> response) {
            // The response body isn't used; the local selection is set from the requested index.
            PlayerPostman.instance.playerData._box.selectedTeam = teamIndex;
            onSuccess();
        }, onFail);
    }

    public void editTeam(int teamIndex, string leaderId, string[] memberIdList, Action onSuccess, APIPostman.OnFail onFail) {
        Hashtable parameters = new Hashtable();
        parameters.Add ("int teamIndex", teamIndex);
        parameters.Add ("string leader", leaderId);
        // Member ids are joined with commas, e.g. {"a", "b"} gives "a,b"; a null list sends an
        // empty string.
        parameters.Add ("string member", memberIdList == null ? string.Empty : string.Join(",", memberIdList));

        APIPostman.instance.send<BoxData>("team/editTeam", parameters, delegate(ConnectionData<BoxData> response) {
            // The whole cached box is replaced by the one the server returns.
            PlayerPostman.instance.playerData._box = response.result;
            onSuccess();
        }, onFail);
    }
}
