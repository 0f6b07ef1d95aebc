using System;
using JsonFx.Json;

/// <summary>
/// Settings sent by the server. initAfterDownload records how far the device's UTC clock is from
/// serverTime. getNow subtracts that offset to give server-aligned time. Before initAfterDownload
/// runs, the offset is zero and getNow returns device time.
/// </summary>
public class ServerSettingData{
	public bool needLoginKey;
	public float smeltCostFactor;
	public int maxFriendExtendTime;
	public int maxBoxExtendTime;
	public float staminaRecoverSeconds;
	public DateTime serverTime;
	public bool giftCodeEnabled;
	public bool communityEnabled;
	
	// unit: second
	public int transferCooldownSecond;
	public int pokeCost;
	public int gemCostPoke;
    public int gemCostBox;
    public int gemCostRecharge;
    public int gemCostResetCooldown;
	public int gemCostExtendFriendSpace;

	private TimeSpan timeOffset;
	
	public void initAfterDownload(){
		// If the device is 5 s ahead of the server, the offset is +5 s and getNow subtracts it.
		timeOffset = DateTime.UtcNow-serverTime.ToUniversalTime();
	}
	
	public DateTime getNow(){
		DateTime now = DateTime.UtcNow;
		return now - timeOffset;
	}
	
	public int getTransferCooldownDays(){
		// Integer division truncates: 172800 s gives 2 days and 100000 s gives 1.
		return transferCooldownSecond/(60*60*24);
	}
}
