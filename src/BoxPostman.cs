/*
 * Wraps the chesspiece sell and smelt APIs. Each method joins the _id of the chosen pieces into
 * one comma-separated string parameter and sends it through APIPostman expecting PlayerData. The
 * reply is merged into PlayerPostman, whose updated playerData is then passed to onSuccess; errors
 * go straight to onFail.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class BoxPostman {
    static private BoxPostman mInstance;

	public BoxPostman() {
	}
	
    static public BoxPostman instance {
        get {
            if (mInstance == null) {
                mInstance = new BoxPostman();
            }
            return mInstance;
        }
    }

    public void sellChesspieces(List<BoxData.ChessData> sellList,Action<PlayerData> onSuccess,APIPostman.OnFail onFail) {
        string[] sellArray = new string[sellList.Count];
        for(int i = 0;i < sellList.Count;i++) {
            sellArray[i] = sellList[i]._id;
        }

        Hashtable p = new Hashtable();
        // Ids "a1" and "b2" become "a1,b2"; an empty list sends an empty string.
        p.Add("string sellList",string.Join(",",sellArray));
        APIPostman.instance.send<PlayerData>("chess/sell",p,
            (response) => {
                PlayerPostman.instance.updatePlayerData(response.result);
                onSuccess(PlayerPostman.instance.playerData);
        },onFail);
    }

    public void smeltChesspiece(List<BoxData.ChessData> smeltList,Action<PlayerData> onSuccess,APIPostman.OnFail onFail) {
        // Exactly the first five pieces are sent. The list must hold at least five or the indexing
        // throws, and any pieces after the fifth are ignored.
        var smeltArray = new string[5];
        for(int i = 0;i < 5;i++) {
            smeltArray[i] = smeltList[i]._id;
        }

        Hashtable p = new Hashtable();
        p.Add("string smeltList",string.Join(",",smeltArray));
        APIPostman.instance.send<PlayerData>("smelt/smelt",p,
            (response) => {
                PlayerPostman.instance.updatePlayerData(response.result);
                onSuccess(PlayerPostman.instance.playerData);
        },onFail);
    }

    public void requestSpecialSmelt(string targetId,List<BoxData.ChessData> smeltList,Action<PlayerData> onSuccess,APIPostman.OnFail onFail) {
        string[] smeltArray = new string[smeltList.Count];
		for(int i = 0;i < smeltList.Count;i++) {
            smeltArray[i] = smeltList[i]._id;
		}

        Hashtable p = new Hashtable();
        p.Add("string targetId",targetId);
        // The target id travels in its own field, separate from the comma-joined list.
        p.Add("string smeltList",string.Join(",",smeltArray));

        APIPostman.instance.send<PlayerData>("smelt/specialSmelt",p,
            (response) => {
                PlayerPostman.instance.updatePlayerData(response.result);
                onSuccess(PlayerPostman.instance.playerData);
        },onFail);
    }
}
