/*
 * String constants that name WebSocket message types, each value spelled exactly like its constant
 * name. Being const, they can serve as switch case labels.
 */
namespace Assets.WebServices.Models.WebSocket
{
    public static class LearningActivityWebSocketMessageType
    {
        public const string LearningActivityChatMessage = "LearningActivityChatMessage";
        public const string LearningActivityNameUpdate = "LearningActivityNameUpdate";
        /// <summary>
        /// From here on, every type carries the RobotMission prefix rather than LearningActivity.
        /// </summary>
        public const string RobotMissionJoinLobby = "RobotMissionJoinLobby";
        public const string RobotMissionLeaveLobby = "RobotMissionLeaveLobby";
        public const string RobotMissionLobbyChatMessage = "RobotMissionLobbyChatMessage";
        public const string RobotMissionCodeUpdate = "RobotMissionCodeUpdate";
        public const string RobotMissionStartExecution = "RobotMissionStartExecution";
        public const string RobotMissionLobbiesInfo = "RobotMissionLobbiesInfo";
    }
}
