/*
 * Role names a robot-mission client can take, kept as assignable static strings rather than an
 * enum.
 */
namespace Assets.WebServices.Models.WebSocket
{
    public class RobotMissionClientType
    {
        public static string Player = "Player";
        public static string Spectator = "Spectator";
    }
}
