using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Baidu.VR
{
    /// <summary>
    /// Drives every registered LaserPointer each frame: aims it, raycasts the event canvases of
    /// EventSystemGUIProvider and the physics scene from its event camera, places the cursor, and
    /// hands gaze, hover and trigger to the Teleports and UI under the hit and to the cursor's
    /// PointerEvent. Mouse pointers press with the left button, touch pointers with the touch,
    /// hands with the select key of the scene's InputController, and a ReticleCountDown gaze
    /// clicks once it has rested reticleClickTime seconds on an interactive object.
    /// </summary>
    public class LaserPointerInputModule : MonoBehaviour
    {
        public float reticleClickTime = 2f;
        public InputController inputController;

        void Update()
        {
            LaserPointer[] laserPointers = LaserPointerProvider.GetLaserPointers();
            if (laserPointers == null)
            {
                return;
            }
            if (inputController == null)
            {
                inputController = FindObjectOfType<InputController>();
            }
            foreach (var laserPointer in laserPointers)
            {
                Process(laserPointer);
            }
        }

        void Process(LaserPointer lp)
        {
            Teleport.GazeType type = lp.gazeType;
            if (lp.pointerData == null)
            {
                lp.pointerData = new PointerEventData(EventSystem.current);
            }
            lp.UpdateLaserTransform();
            lp.preHit = lp.curHit;
            lp.preHitObject = lp.curHitObject;
            bool bHit = lp.EnableRay && lp.raycastEnable && Raycast(lp);
            if (!bHit)
            {
                lp.curHit = default(RaycastResult);
                lp.curHitObject = null;
            }
            lp.UpdatePointer(bHit);

            GameObject cur = lp.curHitObject, pre = lp.preHitObject;
            PointerEvent pointerEvent = lp.pointerEvent;
            Vector3 position = lp.curHit.worldPosition;
            bool interactive = false;
            if (cur != pre)
            {
                lp.hoverTime = 0;
                lp.reticleClicked = false;
                if (pre != null)
                {
                    foreach (var teleport in Teleports(pre))
                    {
                        teleport.HoverExit(type);
                        teleport.OnGazeExit(type);
                    }
                    if (pointerEvent) pointerEvent.OnPointerExit(pre);
                }
            }
            if (cur != null)
            {
                foreach (var teleport in Teleports(cur))
                {
                    if (cur != pre ? teleport.OnGazeEnter(type) : teleport.OnGazeStay(type, position))
                    {
                        teleport.HoverEnter(type);
                        teleport.HoverStay(type);
                        interactive = true;
                    }
                    else
                    {
                        teleport.HoverExit(type);
                    }
                }
                interactive |= cur.GetComponentInParent<IPointerClickHandler>() != null;
                if (cur != pre && pointerEvent)
                {
                    pointerEvent.OnPointerEnter(cur, position, interactive);
                }
                else if (pointerEvent)
                {
                    pointerEvent.OnPointerStay(cur, position, interactive);
                }
                lp.hoverTime += interactive ? Time.deltaTime : 0;
            }

            bool down, up;
            switch (type)
            {
                case Teleport.GazeType.Mouse:
                    down = Input.GetMouseButtonDown(0);
                    up = Input.GetMouseButtonUp(0);
                    break;
                case Teleport.GazeType.Touch:
                    // In the editor the module simulates the touch with the mouse.
                    RuntimePlatform platform = Application.platform;
                    bool editor = platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
                    down = Singleton<TouchEventModule>.Instance.TriggerPressDown(editor);
                    up = Singleton<TouchEventModule>.Instance.TriggerPressUp(editor);
                    break;
                case Teleport.GazeType.ReticleCountDown:
                    down = up = interactive && !lp.reticleClicked && lp.hoverTime >= reticleClickTime;
                    lp.reticleClicked |= down;
                    break;
                default:
                    KeyEnums key = (type & (Teleport.GazeType.LeftHand | Teleport.GazeType.LeftHandGesture)) != 0 ? KeyEnums.SelectLeft
                        : (type & (Teleport.GazeType.RightHand | Teleport.GazeType.RightHandGesture)) != 0 ? KeyEnums.SelectRight : KeyEnums.Select;
                    down = inputController != null && inputController.GetButtonDown(key);
                    up = inputController != null && inputController.GetButtonUp(key);
                    break;
            }

            if (down && cur != null)
            {
                lp.pointerData.pointerPress = cur;
                foreach (var teleport in Teleports(cur))
                {
                    if (!teleport.Disabled) teleport.OnTriggerDown(type);
                }
                if (pointerEvent) pointerEvent.OnPointerPressDown(cur);
            }
            GameObject press = lp.pointerData.pointerPress;
            if (up && press != null)
            {
                lp.pointerData.pointerPress = null;
                foreach (var teleport in Teleports(press))
                {
                    if (!teleport.Disabled) teleport.OnTriggerUp(type);
                }
                if (pointerEvent) pointerEvent.OnPointerPressUp(press);
                if (press == cur)
                {
                    foreach (var teleport in Teleports(cur))
                    {
                        if (!teleport.Disabled) teleport.OnTriggerClick(type);
                    }
                    var clickHandler = cur.GetComponentInParent<IPointerClickHandler>() as Component;
                    if (clickHandler) ExecuteEvents.Execute(clickHandler.gameObject, lp.pointerData, ExecuteEvents.pointerClickHandler);
                    if (pointerEvent) pointerEvent.OnPointerClick(cur);
                }
            }
        }

        /// <summary>
        /// Casts through the centre of the pointer's event camera: the canvases take that camera
        /// as theirs first. The nearest hit wins (of a canvas's graphics, the one on top), unless it
        /// lets the laser through to a farther one it lists.
        /// </summary>
        bool Raycast(LaserPointer lp)
        {
            var results = lp.raycast_results;
            results.Clear();
            lp.pointerData.position = lp.ScreenCenterPosition;
            GameObject[] guis = EventSystemGUIProvider.GetEventGUIs();
            if (guis != null)
            {
                foreach (var gui in guis)
                {
                    gui.GetComponent<Canvas>().worldCamera = lp.eventCamera;
                    var raycaster = gui.GetComponent<GraphicRaycaster>();
                    if (raycaster) raycaster.Raycast(lp.pointerData, results);
                }
            }
            if (lp.physicsRaycaster) lp.physicsRaycaster.Raycast(lp.pointerData, results);
            if (results.Count == 0)
            {
                return false;
            }
            // Graphics of one canvas lie at one distance: the one drawn on top (the greater depth) is hit.
            results.Sort((a, b) => Mathf.Abs(a.distance - b.distance) > 0.001f ? a.distance.CompareTo(b.distance) : b.depth.CompareTo(a.depth));
            RaycastResult hit = results[0];
            LaserThroughObject through = hit.gameObject.GetLaserThroughObject();
            for (int i = 1; through != null && i < results.Count; ++i)
            {
                if (through.isObjCanBeHittedThroughThis(results[i].gameObject))
                {
                    hit = results[i];
                    break;
                }
            }
            lp.curHit = hit;
            lp.curHitObject = hit.gameObject;
            return true;
        }

        /// <summary>
        /// The Teleports of the nearest object at or above the hit that has any.
        /// </summary>
        static Teleport[] Teleports(GameObject go)
        {
            Teleport teleport = go.GetComponentInParent<Teleport>();
            return teleport != null ? teleport.GetComponents<Teleport>() : new Teleport[0];
        }
    }
}
