using UnityEngine;
using Xunit;

/// <summary>ResourceLoader.getChessmanData, the one way the game turns an id into a piece.</summary>
public class ResourceLoaderTests : ServerTest
{
	[Fact]
	public void idsComeAsKeyAsOverwriteAndAsExtension() {
		signIn();
		ResourceLoader loader = ResourceLoader.instance;

		ChessmanData plain = loader.getChessmanData("1");
		Assert.Equal("1", plain.id);
		Assert.Equal(4f, plain.hp);
		Assert.Equal(2, plain.components.Length);

		// key:json extends the entry: fields given replace, components are added.
		string extendedId = "1:{\"hp\":9,\"components\":[{\"type\":\"BattleStart\",\"name\":\"IntroCombatRule\"}]}";
		ChessmanData extended = loader.getChessmanData(extendedId);
		Assert.Equal(extendedId, extended.id);
		Assert.Equal(9f, extended.hp);
		Assert.Equal(3, extended.components.Length);
		Assert.Equal("IntroCombatRule", extended.components[2].name);
		Assert.Equal("1", extended.getChessId());

		// {json} overwrites the entry its "id" names: components are replaced.
		string overwriteId = "{\"id\":\"2\",\"components\":[{\"type\":\"ChessmanAction\",\"name\":\"MoveToBattlefield\"}]}";
		ChessmanData overwritten = loader.getChessmanData(overwriteId);
		Assert.Equal(overwriteId, overwritten.id);
		Assert.Single(overwritten.components);
		Assert.Equal(loader.getChessmanData("2").hp, overwritten.hp);
		Assert.Equal("2", ChessmanData.getChessId(overwriteId));

		// The cached entry is left as it was.
		ChessmanData again = loader.getChessmanData("1");
		Assert.Same(plain, again);
		Assert.Equal(4f, again.hp);
		Assert.Equal(2, again.components.Length);

		// Unknown keys and broken JSON give null.
		Assert.Null(loader.getChessmanData("no such piece"));
		Assert.Null(loader.getChessmanData("{broken"));
	}
}
