/*
 * Player state in which -1, null and a zero-tick DateTime mean "not set". update merges another
 * record field by field and copies only the fields that are set. A partial record therefore
 * changes only what it carries. Display IDs are formatted as grouped nine-digit strings.
 */
using System;

public class PlayerData : JsonData<PlayerData>
{
	public string playerName;
	public int displayId;
	public int coin;
	public int gem;
	public int rank;
	public int exp;
	
	public float maxStamina;
	public float lastStamina;
	
	public DateTime lastPlayTime;
	
	public BoxData _box;
	public AchievementData _achievement;
	public MessageBoxData _messageBox;
	
	public PlayerData(){
		playerName = null;
		displayId = -1;
		coin = -1;
		gem = -1;
		rank = -1;
		exp = -1;
		maxStamina = -1f;
		lastStamina = -1f;
		lastPlayTime = new DateTime(0L);
		
		_box = null;
		_achievement = null;
	}
	
	public static string getDisplayId(int displayId){
		// Pads to nine digits with group separators: 12345678 becomes "012,345,678", using the
		// current culture's separator.
		return string.Format("{0:000,000,000}",displayId);
	}

	public static int toNumberDisplayId(string displayId){
		int rt = -1;
		// Only plain digit strings parse; a grouped form such as "012,345,678" fails and yields
		// -1.
		if(int.TryParse(displayId, out rt)){
			return rt;
		}
		return -1;
	}

	public string getDisplayId(){
		return getDisplayId(displayId);
	}

	public void update(PlayerData data){
		// A genuine value of -1, null or tick 0 in data cannot overwrite the current one, because
		// those mean "absent".
		if(data.playerName!=null)			playerName = data.playerName;
		if(data.displayId!=-1)				displayId = data.displayId;
		if(data.coin!=-1)					coin = data.coin;
		if(data.gem!=-1)					gem = data.gem;
		if(data.rank!=-1)					rank = data.rank;
		if(data.exp!=-1)					exp = data.exp;
		if(data.maxStamina!=-1f)			maxStamina = data.maxStamina;
		if(data.lastStamina!=-1f)			lastStamina = data.lastStamina;
		if(data.lastPlayTime!=new DateTime(0L))	lastPlayTime = data.lastPlayTime;
		if(data._box!=null)					_box = data._box;
		if(data._achievement!=null)			_achievement = data._achievement;
		if(data._messageBox!=null)			_messageBox = data._messageBox;
	}
}
