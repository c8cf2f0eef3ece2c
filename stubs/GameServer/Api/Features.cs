// Stand-in of the game server: the calls of the game's later jobs (story and battle, gacha, shops, cards,
// decks, accessories, friends, missions, presents, club activity, story album, brave system).
namespace GameServer
{
    public partial class Server
    {
        void RouteFeatures()
        {
            RouteStory();
            RouteGacha();
            RouteMissions();
            RouteShop();
            RouteCards();
            RouteFriends();
            RouteClub();
        }
    }
}
