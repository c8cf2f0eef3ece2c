/*
 * Upper limits for displayed counts per item kind. The fields are public and not readonly, so any
 * code can change a limit at run time.
 */
namespace Y3.Data
{
	public static class DisplayMaxCount
	{
		public static int EnhancementItem = 999;
		public static int EvolutionItem = 9999;
		public static int EvolutionStoryItem = 999;
		public static int BraveCoinPoint = 999999999;
		public static int ClubActivityRequest = 99;
		public static int GachaTicket = 9999;
		public static int StaminaItem = 9999;
		public static int GameCoinPoint = 999999999;
		public static int BillingPoint = 999999;
		public static int FriendPoint = 999999;
		public static int Card = 999;
		public static int Accessory = 999;
	}
}
