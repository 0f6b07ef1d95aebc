using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The JSON data model that saves, server replies and dungeon data go through.</summary>
public class JsonDataTests : EngineTest
{
	[Fact]
	public void startPointRoundTripsItsVectorThroughVectorConverter() {
		// The two-argument Vector3 has z = 0, so the point is (2, 3, 0).
		DungeonChessmanStartData start = new DungeonChessmanStartData("hero_1", new Vector3(2, 3), DCPlayer.Camp.Hero);
		string json = start.toJson();
		// The camp enum is written by its name, not its number.
		Assert.Contains("\"camp\":\"Hero\"", json);

		DungeonChessmanStartData back = JsonData<DungeonChessmanStartData>.convertFromJson(json);
		Assert.Equal(new Vector3(2, 3), back.point);
		Assert.Equal(DCPlayer.Camp.Hero, back.camp);
		Assert.Equal("hero_1", back.id);

		// Absent keys keep the constructor's defaults; unknown keys are ignored.
		DungeonChessmanStartData bare = JsonData<DungeonChessmanStartData>.convertFromJson("{\"id\":\"1\",\"extra\":5}");
		Assert.Equal(DCPlayer.Camp.Dungeon, bare.camp);
		Assert.Equal(Vector3.zero, bare.point);
		// The text has no rate, so the 1 comes from the class's own default.
		Assert.Equal(1f, JsonData<DungeonBehaviorData>.convertFromJson("{\"skillIndex\":1}").rate);
	}

	[Fact]
	public void serverReplyReadsItsErrorCodeByNameOrNumber() {
		ConnectionData<Dictionary<string, string>> ok =
			ConnectionData<Dictionary<string, string>>.json2Data("{\"errorCode\":\"OK\",\"result\":{\"token\":\"t1\",\"n\":2}}");
		Assert.Equal(ServerConnection.ErrorCode.OK, ok.errorCode);
		Assert.Equal("t1", ok.result["token"]);
		Assert.Equal("2", ok.result["n"]);

		int noAccount = (int)ServerConnection.ErrorCode.NoAccount;
		// The error code is sent as a number here; code is not a field, and result is absent, so
		// it stays null.
		ConnectionData<string> failed = ConnectionData<string>.json2Data("{\"errorCode\":" + noAccount + ",\"code\":\"000008\"}");
		Assert.Equal(ServerConnection.ErrorCode.NoAccount, failed.errorCode);
		Assert.Null(failed.result);
	}
}
