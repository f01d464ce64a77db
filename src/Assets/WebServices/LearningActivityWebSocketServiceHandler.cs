/*
 * Unity component that owns a LearningActivityWebSocketService and calls its PublishMessages every
 * frame, so subscriber callbacks run inside Update. It disconnects the service when destroyed.
 */
using System;
using UnityEngine;

namespace Assets.WebServices
{
    public class LearningActivityWebSocketServiceHandler : MonoBehaviour
    {
        private static LearningActivityWebSocketServiceHandler instance;

        private LearningActivityWebSocketService wsService;

        public static LearningActivityWebSocketServiceHandler Instance { get => instance; set => _ = value; }

        public LearningActivityWebSocketService WsService { get => wsService;  }

        private void Awake()
        {
            // Only the first handler becomes Instance, yet every handler still creates its own
            // service below.
            if (instance == null)
            {
                instance = this;
            }
            wsService = new LearningActivityWebSocketService();
        }

        void Update()
        {
            wsService = wsService ?? new LearningActivityWebSocketService();
            wsService.PublishMessages();
        }

        async void OnDestroy()
        {
            try
            {
                await wsService.Disconnect();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }
}
