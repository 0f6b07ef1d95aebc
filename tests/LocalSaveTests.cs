using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The encrypted local save behind the saved battle and the downloaded data.</summary>
public class LocalSaveTests : EngineTest
{
	[Fact]
	public void savedDataReadsBackAndIsNotPlainOnDisk() {
		DCIo io = DCIo.instance;
		ConditionData data = new ConditionData();
		data.name = "Stunned";
		data.param = new System.Collections.Generic.Dictionary<string, string> { { "turn", "2" } };
		io.writePersistentData("d_9", data);

		ConditionData back = io.readPersistentData<ConditionData>("d_9");
		Assert.Equal("Stunned", back.name);
		Assert.Equal("2", back.param["turn"]);

		// The file is named by toPrivacy of the key, not by the key itself.
		string file = Path.Combine(Application.persistentDataPath, io.toPrivacy("d_9"));
		string onDisk = File.ReadAllText(file);
		Assert.DoesNotContain("Stunned", onDisk);
		// The file holds exactly the encrypted JSON of the object.
		Assert.Equal(io.encrypt(data.toJson()), onDisk);

		io.removePersistentData("d_9");
		// A removed key reads back as null.
		Assert.Null(io.readPersistentData<ConditionData>("d_9"));
	}
}
