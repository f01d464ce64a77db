/*
 * Wraps a WebSocket text channel for one learning activity. Outgoing typed messages get the
 * current UTC time, are serialized to JSON with null fields left out, and are sent as text.
 * Incoming text is queued by HandleIncomingMessage and reaches subscribers only when
 * PublishMessages is called. Nothing leaves the queue unless something calls PublishMessages
 * regularly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.WebServices.Models.WebSocket;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.WebServices
{
    public class LearningActivityWebSocketService : WebSocketService<string>
    {
        private static bool createOthers;

        /// <summary>
        /// Holds raw incoming JSON text in arrival order until PublishMessages drains it.
        /// </summary>
        private List<string> messageQueue;
        public LearningActivityWebSocketService()
        {
            messageQueue = new List<string>();
        }

        public void SendMessage(LearningActivityWebSocketMessage message)
        {
            // The timestamp is written onto the caller's object, so the passed message changes
            // too. NullValueHandling.Ignore leaves unset fields, such as a null role, out of the
            // JSON.
            message.timestamp = DateTime.UtcNow;
            var jsonSerializerSettings = new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore};
            var stringifyJson =
                JsonConvert.SerializeObject(message, jsonSerializerSettings);
            SendMessage(stringifyJson);
        }

        public async Task<bool> ConnectToLearningActivity(int learningActivityId)
        {
            // For example, id 42 gives "{webSocketUrl}/chat/la/42", and every text received on
            // that connection goes to HandleIncomingMessage.
            string fullUrl = $"{webSocketUrl}/chat/la/{learningActivityId}";
            return await Connect(fullUrl, HandleIncomingMessage);
        }

        public void SendRobotMissionJoinLobbyMessage(int missionId, int lobbyId, string role)
        {
            var message = new RobotMissionJoinLobbyMessage();
            message.missionId = missionId;
            message.lobbyId = lobbyId;
            message.role = role;
            SendMessage(message);

        }

        public void SendRobotMissionLeaveLobbyMessage(int missionId, int lobbyId, string role)
        {
            var message = new RobotMissionLeaveLobbyMessage();
            message.missionId = missionId;
            message.lobbyId = lobbyId;
            message.role = role;
            SendMessage(message);
        }

        public void HandleIncomingMessage(string message)
        {
            // Only queues; subscribers run on the next PublishMessages call. It runs on the receive
            // thread, so the queue is only touched under its lock.
            lock (messageQueue) messageQueue.Add(message);
        }
        public void PublishMessages()
        {
            // Both the queue and the subscriber list are copied first. Messages arriving during
            // the loop wait for the next call, and subscribers added by a callback are first
            // called on the next call too.
            List<string> queueCopy;
            lock (messageQueue) queueCopy = messageQueue.ToList();
            var subscribersCopy = Subscribers.ToList();
            foreach (var message in queueCopy)
            {
                // Each message leaves the queue before it is parsed; Remove drops the first equal
                // string, so identical messages still remove one entry each. If DeserializeObject
                // throws on malformed JSON, that message is already gone and the later ones stay
                // queued.
                lock (messageQueue) messageQueue.Remove(message);
                var wsMessageObject = JsonConvert.DeserializeObject<LearningActivityWebSocketMessage>(message);
                if (wsMessageObject != null)
                {
                    foreach (var (shouldHandleCallback, handleMessageCallback) in subscribersCopy)
                    {
                        // Subscribers get the raw JSON text, not the parsed object: the first
                        // callback filters it and the second handles it.
                        if (shouldHandleCallback(message))
                        {
                            handleMessageCallback(message);
                        }
                    }
                }
            }
        }

        public void SendRobotMissionLobbyChatMessage(int missionId, int lobbyId, string text)
        {
            var message = new RobotMissionLobbyChatMessage();
            message.missionId = missionId;
            message.lobbyId = lobbyId;
            message.text = text;
            SendMessage(message);
        }

        public void SendLearningActivityChatMessage(string text)
        {
            var message = new LearningActivityChatMessage();
            message.text = text;
            SendMessage(message);
        }

        public void SendRobotMissionCodeUpdateMessage(int missionId, int lobbyId, int robotIndex, string codeLines)
        {
            var message = new RobotMissionCodeUpdateMessage();
            message.missionId = missionId;
            message.lobbyId = lobbyId;
            message.robotIndex = robotIndex;
            message.codeLines = codeLines;
            SendMessage(message);
        }
    }
}
