// Stand-in of the game server: the shops, the billing point shop and in-app purchases. Nothing is ever
// paid here: a purchase receipt is refused, so the paid points never grow.
namespace GameServer
{
    public partial class Server
    {
        void RouteShop()
        {
            Route("POST", "/purchase/receipts", c => throw new ApiError(402, "A2306", "the purchase was not paid"));
        }
    }
}
