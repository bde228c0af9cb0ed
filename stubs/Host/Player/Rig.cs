// Stand-in for the main app's player rig: the tracked rig (origin, head, hands), the motion
// controllers and the player settings that place the rig. The device input is not read: a
// button is up only in the frame HostApp's `button` line releases it.
using System.Collections.Generic;
using UnityEngine;

namespace Baidu.VR
{
    /// <summary>One tracked hand of the rig.</summary>
    public class Hand : MonoBehaviour
    {
        public LaserPointer LaserPointer;
    }

    /// <summary>
    /// The player rig: tracking origin (this object), its body collider (PlayerCollider, right under the rig, where the
    /// scene's triggers look for the Player as the collider's parent), head camera (the main camera) and two hands with lasers.
    /// </summary>
    public class Player : MonoBehaviour
    {
        public enum Origin { ROOM, LOBBY }

        public static Player Instance => Singleton2<Player>.Instance;

        public Transform trackingOriginTransform;
        public Transform hmdTransform;
        public Hand leftHand;
        public Hand rightHand;
        public Origin origin;

        void Awake()
        {
            if (trackingOriginTransform == null) trackingOriginTransform = transform;
            if (transform.Find("PlayerCollider") == null)
            {
                var body = new GameObject("PlayerCollider");
                body.transform.SetParent(transform, false);
                body.transform.localPosition = new Vector3(0, 1, 0);
                body.AddComponent<CapsuleCollider>();
                // On the Ignore Raycast layer: the player's own rays and pointer (MainUI's tap on an avatar) pass it.
                body.layer = 2;
            }
            if (hmdTransform == null)
            {
                var head = new GameObject("HMD");
                head.transform.SetParent(transform, false);
                head.transform.localPosition = new Vector3(0, 1.6f, 0);
                head.AddComponent<Camera>();
                head.tag = "MainCamera";
                hmdTransform = head.transform;
            }
            if (leftHand == null) leftHand = NewHand("LeftHand", -0.2f, Teleport.GazeType.LeftHand);
            if (rightHand == null) rightHand = NewHand("RightHand", 0.2f, Teleport.GazeType.RightHand);
            if (GetComponent<PlayerThirdCamera>() == null) gameObject.AddComponent<PlayerThirdCamera>();
            if (GetComponent<PlayerJoystickController>() == null) gameObject.AddComponent<PlayerJoystickController>();
        }

        // A hand with its laser pointer (aimed along the hand; the scene's LaserPointerInputModule drives it).
        Hand NewHand(string name, float x, Teleport.GazeType gaze)
        {
            var go = new GameObject(name);
            go.transform.SetParent(transform, false);
            go.transform.localPosition = new Vector3(x, 1.1f, 0.3f);
            var hand = go.AddComponent<Hand>();
            var laser = new GameObject("Laser");
            laser.SetActive(false);
            laser.transform.SetParent(go.transform, false);
            hand.LaserPointer = laser.AddComponent<LaserPointer>();
            hand.LaserPointer.gazeType = gaze;
            laser.SetActive(true);
            return hand;
        }

        /// <summary>The head's position dropped onto the floor of the rig.</summary>
        public Vector3 feetPositionGuess
        {
            get
            {
                var head = hmdTransform.position;
                return new Vector3(head.x, trackingOriginTransform.position.y, head.z);
            }
        }

        /// <summary>Moves the rig so that the feet stand at the given position.</summary>
        public void SetFeetPosition(Vector3 position) => trackingOriginTransform.position += position - feetPositionGuess;

        /// <summary>Moves the feet to position and turns the rig to look along direction (flattened).</summary>
        public void SetFeetPositionAndLookDirection(Vector3 position, Vector3 direction)
        {
            SetFeetPosition(position);
            direction.y = 0;
            if (direction != Vector3.zero) trackingOriginTransform.rotation = Quaternion.LookRotation(direction);
        }

        public void ResetHeadRotation() => hmdTransform.localRotation = Quaternion.identity;
    }

    /// <summary>The VR controllers: their buttons and hands.</summary>
    public class MotionController : Singleton2<MotionController>
    {
        /// <summary>The buttons released this frame (HostApp's `button` line).</summary>
        public static readonly HashSet<KeyEnums> Released = new HashSet<KeyEnums>();

        public bool GetButtonUp(KeyEnums key) => Released.Contains(key);

        public Hand GetHand(Teleport.GazeType type) => type == Teleport.GazeType.LeftHand ? Player.Instance.leftHand : Player.Instance.rightHand;
    }

    /// <summary>Places the player rig.</summary>
    public class PlayerSetting : Singleton2<PlayerSetting>
    {
        /// <summary>True: hand tracking, no controllers shown.</summary>
        public static bool HandTracking { get; private set; }
        static PlayerSetting() { PlayerLoop.OnReset += () => HandTracking = false; }

        public static void inputMode(bool needHand) => HandTracking = needHand;

        public Vector3 position
        {
            get => Player.Instance.feetPositionGuess;
            set => Player.Instance.SetFeetPosition(value);
        }

        public Vector3 rotation
        {
            get => Player.Instance.trackingOriginTransform.eulerAngles;
            set => Player.Instance.trackingOriginTransform.eulerAngles = value;
        }

        public void SetPlayerFeetAndLookDir(Vector3 feet, Vector3 look) => Player.Instance.SetFeetPositionAndLookDirection(feet, look);
    }
}
