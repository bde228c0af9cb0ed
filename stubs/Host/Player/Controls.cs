// Stand-in for the main app's player controls: the third-person camera, the joystick/mouse
// controller, the teleporter, the laser-grabbable models, UI drag/click handlers and the
// pointer targets that raise trigger and hover events (TeleportEventListener).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Baidu.VR
{
    /// <summary>The third-person camera that follows the player on phones and desktops.</summary>
    public class PlayerThirdCamera : MonoBehaviour
    {
        public float Distance = 3;
        public bool ForceOverrideDistance;
        public float MAX_PLAYERTHIRDCAMERA_DISTANCE = 10;
        public float rotationX;
        public float rotationY;
        Camera thirdCamera;

        public Camera GetThirdCamera()
        {
            if (thirdCamera == null)
            {
                var go = new GameObject("ThirdCamera");
                go.transform.SetParent(transform, false);
                // The rig's last child stays the own avatar, which a taxi ride hides.
                go.transform.SetAsFirstSibling();
                go.transform.localPosition = new Vector3(0, 1.6f, -Distance);
                thirdCamera = go.AddComponent<Camera>();
            }
            return thirdCamera;
        }
    }

    /// <summary>Which joystick, mouse and touch operations move the player.</summary>
    public class PlayerJoystickController : MonoBehaviour
    {
        public enum UserInteractionOperationSet
        {
            Move, Turn, LocationTranslate, RotationAround, ZoomInAndZoomOut, ScreenDragDetection, DirectButton,
        }

        public const UserInteractionOperationSet USER_OPS_MOVE = UserInteractionOperationSet.Move;
        public const UserInteractionOperationSet USER_OPS_TURN = UserInteractionOperationSet.Turn;

        public HashSet<UserInteractionOperationSet> opSet = new HashSet<UserInteractionOperationSet>
        {
            UserInteractionOperationSet.Move, UserInteractionOperationSet.Turn, UserInteractionOperationSet.LocationTranslate,
            UserInteractionOperationSet.RotationAround, UserInteractionOperationSet.ZoomInAndZoomOut,
            UserInteractionOperationSet.ScreenDragDetection, UserInteractionOperationSet.DirectButton,
        };

        public Joystick moveJoystick;
    }

    /// <summary>The pointer teleporter; inactive while the player must stay put.</summary>
    public class MoveTeleport : MonoBehaviour
    {
        public bool Active = true;
    }

    /// <summary>A model that the laser can grab and scale.</summary>
    public class LaserStretchableWithCallback : MonoBehaviour
    {
        public event Action onCatch;
        public event Action<float> onScale;

        public void Catch() => onCatch?.Invoke();
        public void Scale(float scale) => onScale?.Invoke(scale);
    }

    /// <summary>Hands UI drags on this object to onDrag.</summary>
    public class UIDragHandler : MonoBehaviour, IDragHandler
    {
        public Action<PointerEventData> onDrag;
        public void OnDrag(PointerEventData eventData) => onDrag?.Invoke(eventData);
    }

    /// <summary>Hands UI clicks on this object to onClick.</summary>
    public class UIClickHandler : MonoBehaviour, IPointerClickHandler
    {
        public Action<PointerEventData> onClick;
        public void OnPointerClick(PointerEventData eventData) => onClick?.Invoke(eventData);
    }
}

namespace Baidu.VR.Zion.Global.Event
{
    /// <summary>A pointer target that reports trigger clicks and hovers as events.</summary>
    public class TeleportEventListener : Teleport
    {
        public event Action<GazeType> onTriggerClick;
        public event Action<GazeType> onHoverEnter;
        public event Action<GazeType> onHoverExit;

        public override void OnTriggerClick(GazeType type)
        {
            base.OnTriggerClick(type);
            onTriggerClick?.Invoke(type);
        }

        public override void OnHoverEnter(GazeType type)
        {
            base.OnHoverEnter(type);
            onHoverEnter?.Invoke(type);
        }

        public override void OnHoverExit(GazeType type)
        {
            base.OnHoverExit(type);
            onHoverExit?.Invoke(type);
        }
    }
}
