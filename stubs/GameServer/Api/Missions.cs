// Stand-in of the game server: missions and their rewards.
namespace GameServer
{
    public partial class Server
    {
        void RouteMissions()
        {
        }

        public bool HasCompleteMission(User user) => false;
    }
}
