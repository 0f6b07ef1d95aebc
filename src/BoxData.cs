/*
 * Holds a player's box as JSON-backed data: the owned chess pieces, the teams built from them (a
 * leader plus members), the capacity and a selected team index. A piece counts as in a team when
 * its _id equals the leader's or any member's _id. Pieces are matched by chess ID after both sides
 * pass through ChessmanData.getChessId.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxData: JsonData<BoxData>
{
	public class ChessData
	{
		public string       _id;
		public string       chessId;
		public bool         favorite;
		
		public System.DateTime createAt;
	}

	public class TeamData
	{
		public ChessData	leader;
		public ChessData[]	member;
	}
	
	public int space;
	public int extendTimes;
	public int selectedTeam;
	public ChessData[] chesspieces;
	public TeamData[]  teams;
	
	public BoxData()
	{
	}
	
	// 是否该id是存在于TeamData
	public static bool isChesspieceInTeam(BoxData boxData, string _id){
		if (boxData == null) {
			return false;
		}
		if (boxData.teams == null) {
			return false;
		}
		for (int i = 0; i < boxData.teams.Length; i++) {
			if (isTeamContainsChesspiece(boxData.teams[i], _id)) {
				return true;
			}
		}
		return false;
	}
	
	public static List<ChessData> findChesspiecesByChessId(BoxData boxData, string chessId){
		List<ChessData> chessdatas = new List<ChessData> ();
		if (boxData == null) {
			return chessdatas;
		}
		
		// The search ID is normalized once here and each stored chessId the same way below, so
		// only the normalized forms must match.
		string searchChessId = ChessmanData.getChessId (chessId);
		for (int i = 0; i < boxData.chesspieces.Length; i++) {
			if (ChessmanData.getChessId(boxData.chesspieces[i].chessId) == searchChessId) {
				chessdatas.Add(boxData.chesspieces[i]);
			}
		}
		return chessdatas;
	}

    public bool isBoxFull()
    {
        // The box is full once the piece count reaches space; for example, 30 pieces with a space
        // of 30 gives true.
        return (chesspieces.Length >= space);
    }
	
	private static bool isTeamContainsChesspiece(TeamData teamData, string _id){
		if (teamData.leader._id == _id) {
			return true;
		}
		for (int i = 0; i < teamData.member.Length; i++) {
			if (teamData.member[i]._id == _id) {
				return true;
			}
		}
		return false;
	}
}
