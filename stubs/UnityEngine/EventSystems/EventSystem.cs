// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current selection (no input modules, no raycasts).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        protected virtual void OnEnable() { if (current == null) current = this; }
        protected virtual void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            var data = new BaseEventData(this);
            ExecuteEvents.Execute(currentSelectedGameObject, data, ExecuteEvents.deselectHandler);
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute(currentSelectedGameObject, data, ExecuteEvents.selectHandler);
        }

        /// <summary>
        /// Always false in this stub because no raycasts run; Unity tests the pointer against
        /// raycast hits.
        /// </summary>
        public bool IsPointerOverGameObject() { return false; }
    }
}
