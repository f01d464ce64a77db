using System;
using System.Collections.Generic;

namespace Assets.WebServices.Models.WebSocket
{
    /************************ LearningActivity messages ************************/
    /**
     * Base Websocket Message
     */
    public class LearningActivityWebSocketMessage
    {
        public string type;
        /// <summary>
        /// DateTime and Dictionary fields are not handled by JsonUtility, so these messages need
        /// another serializer.
        /// </summary>
        public DateTime timestamp;
        public string userName;
        /// <summary>
        /// Errors are keyed in two levels and shown here only as strings.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> errors;
    }
    /**
      * Chat message for learningActivities
      */
    class LearningActivityChatMessage : LearningActivityWebSocketMessage
    {
        public string text;
        public LearningActivityChatMessage()
        {
            // The type string lets the receiver tell the message kinds apart.
            type = "LearningActivityChatMessage";
        }
    }

    /**
      * When learningActivity subscriber wants to change the name
      */
    class LearningActivityNameUpdateMessage : LearningActivityWebSocketMessage
    {
        public LearningActivityNameUpdateMessage()
        {
            type = "LearningActivityNameUpdate";
        }
    }

    /************************ RobotMission messages ************************/
    /**
     * Base RobotMission Websocket Message
     */
    abstract class RobotMissionBaseMessage : LearningActivityWebSocketMessage
    {
        /// <summary>
        /// Every robot mission message names both mission and lobby so the server can route it.
        /// </summary>
        public int missionId;
        public int lobbyId;

        protected RobotMissionBaseMessage() { }
    }

    /**
     * Send general info about a robot mission to a new registered subscriber
     */
    class RobotMissionLobbiesInfoMessage : LearningActivityWebSocketMessage
    {
        /*
         * Info about the lobbies that are part of that game
         */
        public class ServerLobby
        {
            public int id;
            public int numSpectators;
            public int numPlayers;
            public int maxPlayers;

            public ServerLobby() { }
        }

        public int missionId;
        /// <summary>
        /// Lobbies are keyed by string even though each lobby also carries an int id.
        /// </summary>
        public Dictionary<string, ServerLobby> lobbies;

        public RobotMissionLobbiesInfoMessage()
        {
            type = "RobotMissionLobbiesInfo";
        }
    }

    /**
     * Chat message for robot mission lobbies
     */
    class RobotMissionLobbyChatMessage : RobotMissionBaseMessage
    {

        public string text;
        public RobotMissionLobbyChatMessage()
        {
            type = "RobotMissionLobbyChatMessage";
        }
    }

    /**
     * Unregister a robot mission subscriber from a specific lobby
     */
    class RobotMissionLeaveLobbyMessage : RobotMissionBaseMessage
    {
        public string role;
        /// <summary>
        /// Valid values are 0 to 2, one per robot.
        /// </summary>
        public int robotIndex; // 0 - 2

        public RobotMissionLeaveLobbyMessage()
        {
            type = "RobotMissionLeaveLobby";
        }
    }

    /**
     * Register a robot mission subscriber to a specific lobby
     */
    class RobotMissionJoinLobbyMessage : RobotMissionBaseMessage
    {
        public string role;
        public int robotIndex; // 0 - 2

        public RobotMissionJoinLobbyMessage()
        {
            type = "RobotMissionJoinLobby";
        }
    }

    /**
     * Updated code of a robot.
     */
    class RobotMissionCodeUpdateMessage : RobotMissionBaseMessage
    {
        public int robotIndex; // 0 - 2
        public string codeLines;

        public RobotMissionCodeUpdateMessage()
        {
            type = "RobotMissionCodeUpdate";
        }
    }

    /**
     * Received when all robots are ready and the execution of the code should be triggered on the client
     */
    class RobotMissionStartExecutionMessage : RobotMissionBaseMessage
    {
        /// <summary>
        /// The delay lets all clients start execution together.
        /// </summary>
        public double secondsUntilExecution;

        public RobotMissionStartExecutionMessage()
        {
            type = "RobotMissionStartExecution";
        }
    }


}
