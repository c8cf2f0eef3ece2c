// Stand-in of the game server: gachas, their tickets and draws.
namespace GameServer
{
    public partial class Server
    {
        void RouteGacha()
        {
        }

        /// <summary>A gacha is open between its start and end (0 for no limit).</summary>
        public bool GachaOpen(long productId)
        {
            var g = Master.ById("gacha_products", productId);
            return g != null && (g.Long("start_at") == 0 || g.Long("start_at") <= Now) && (g.Long("end_at") == 0 || Now < g.Long("end_at"));
        }
    }
}
