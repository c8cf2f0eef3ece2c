namespace DRAVILOR.Data
{
	/// <summary>
	/// What a gacha lineup or a shop product is paid with (consumption_resource_id). The daily
	/// billing point lineup is paid in billing points once a day.
	/// </summary>
	public enum ConsumptionResourceId
	{
		BillingPoint = 1,
		DailyBillingPoint = 2,
		FriendPoint = 3,
		GameCoinPoint = 4,
		BraveCoinPoint = 5,
		TicketSingle = 6,
		TicketMulti = 7,
	}
}
