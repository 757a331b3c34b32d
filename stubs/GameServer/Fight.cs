// Stand-in for the game server: the requests of FightMsg, in Pve.cs and Pvp.cs.
namespace GameServer
{
    public partial class Server
    {
        partial void RegisterFight()
        {
            RegisterPve();
            RegisterPvp();
        }

        partial void RegisterPve();
        partial void RegisterPvp();
    }
}
