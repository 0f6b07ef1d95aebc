// Part of the game-server stand-in: the three downloads (chess/getInfo, download/string,
// smelt/getGuide). The client sends the version it holds (-1 for none); it gets "" when that is
// the server's version, else the whole payload, encrypted as the client decrypts it.
namespace NomadsServer
{
	internal sealed partial class Api
	{
		readonly string chessmanPayload;
		readonly string stringPayload;
		readonly string smeltPayload;

		object GetChessmanDictionary(Account account, Form form) {
			return form.Int("version") == seed.chessmanVersion ? "" : chessmanPayload;
		}

		object GetStringDictionary(Account account, Form form) {
			return form.Int("version") == seed.stringVersion ? "" : stringPayload;
		}

		object GetSmeltGuide(Account account, Form form) {
			return form.Int("clientGuideVersion") == seed.smeltVersion ? "" : smeltPayload;
		}
	}
}
