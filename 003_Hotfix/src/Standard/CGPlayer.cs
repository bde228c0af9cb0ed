/*
 * Runs an elevator ride between four scenes (Balcony, GarroRel, XinPian and PritaLor) and the
 * destination menu shown inside the elevator. Start reads its scene references from
 * BaseMono.ExtralDatas, picks the desktop or mobile canvas by platform and wires the destination
 * buttons. If ClientManager reports a player CG, Start also plays the arrival ride. A destination
 * click asks to enter the target world space, closes the doors and tweens the elevator from a
 * start height to an end height with the player parented to it. The init and finish methods
 * bracket each ride, and the isArrive and isCGPlayer flags decide what the trigger callbacks do.
 */
using System;
using Baidu.VR;
using Baidu.VR.Zion;
using DG.Tweening;
using UnityEngine;
using com.ootii.Messages;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Hotfix.Standard
{
    internal class CGPlayer : XRBehaviour
    { 
        /// <summary>
        /// Shared by every button handler and by the arrival branch in Start. A handler overwrites
        /// them only when the current scene matches one of its cases; otherwise the previous
        /// values, which start at Vector3.zero, are used.
        /// </summary>
        private Vector3 startCGPosition = Vector3.zero;
        private Vector3 endCGPosition = Vector3.zero;

        public enum ElevatorEvent
        {
            /// <summary>
            /// The names are sent as message strings, so renaming a member changes what listeners
            /// must subscribe to. ElevatorArriveAndActive is sent when the player, having arrived,
            /// steps out and is activated.
            /// </summary>
            ElevatorLeave = 0,
            ElevatorArrive,
            ElevatorArriveAndActive
        }
        
        /// <summary>
        /// Holds four slots filled from ExtralDatas 6 to 9. An active door object means a closed
        /// door: CloseDoor activates it and OpenDoor deactivates it.
        /// </summary>
        private GameObject[] doors = new GameObject[4];
        private CapsuleCollider collider;
        /// <summary>
        /// Length in seconds of every elevator tween started by playCG.
        /// </summary>
        private float cgDuration = 10f;
        /// <summary>
        /// playCG snaps the elevator to the whole start vector, but it tweens only toward the end
        /// vector's y.
        /// </summary>
        private Vector3 upPosition;
        private Vector3 downPosition;
        private Vector3 middlePosition;
        // UI
        private Canvas canvas;
        private Canvas canvasMobile;
        private Transform uiRoot;
        private GameObject elevator;
        private Transform elevatorPlayerPos;
        private Button gotoBalcony;
        private Button gotoGarroRel;
        private Button gotoWorldMeeting;
        private Button gotoPritaLor;
        private Button close;

        /// <summary>
        /// Static, so it outlives the scene switch. OnDestroy writes the scene being left here, and
        /// the next scene's Start reads it to pick where an arrival into XinPian or PritaLor
        /// begins.
        /// </summary>
        public static string lastSceneName;
        private string curSceneName;
        // ThirdCamera
        private PlayerThirdCamera thirdCamera;
        // ElevatorArrive
        private bool isArrive;
        // 其他CG引起电梯移动时，不做处理
        private bool isCGPlayer;
        // ArriveSound
        private AudioSource audioSource;

        /// <summary>
        /// The canvas has to be settled before the button lookups, because the buttons are found
        /// under whichever canvas is kept.
        /// </summary>
        public override void Start()
        {
            var scene = SceneManager.GetActiveScene();
            curSceneName = scene.name;
            
            // ExtralDatas slots used: 0 trigger collider, 1 to 3 stop heights, 4 desktop canvas, 5
            // elevator, 6 to 9 doors, 10 UI root.
            collider = BaseMono.ExtralDatas[0].parama.GetComponent<CapsuleCollider>();
            upPosition = BaseMono.ExtralDatas[1].parama.position;
            downPosition = BaseMono.ExtralDatas[2].parama.position;
            middlePosition = BaseMono.ExtralDatas[3].parama.position;
            canvas = BaseMono.ExtralDatas[4].parama.GetComponent<Canvas>();
            uiRoot = BaseMono.ExtralDatas[10].parama;
            elevator = BaseMono.ExtralDatas[5].parama.gameObject;
            // Child transform where the player is parented and placed for the length of each ride.
            elevatorPlayerPos = elevator.transform.Find("playerPosition");

            doors[0] = BaseMono.ExtralDatas[6].parama.gameObject;
            doors[1] = BaseMono.ExtralDatas[7].parama.gameObject;
            doors[2] = BaseMono.ExtralDatas[8].parama.gameObject;
            doors[3] = BaseMono.ExtralDatas[9].parama.gameObject;

            canvasMobile = uiRoot?.transform.Find("CanvasMobile")?.GetComponent<Canvas>();
            // This source sits on the trigger collider's object and plays when the player steps in
            // while not in the arrived state.
            audioSource = collider.GetComponent<AudioSource>();

            // Platforms 2 to 5 use the third-person camera. There a mobile canvas, if one exists,
            // replaces the desktop one and the desktop one is hidden; any other platform hides the
            // mobile canvas.
            if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3 || DllMain.curPlatform == 4 ||
                DllMain.curPlatform == 5)
            {
                thirdCamera = Player.Instance.GetComponent<PlayerThirdCamera>();

                if (canvasMobile != null)
                {
                    canvas.gameObject.SetActive(false);
                    canvas = canvasMobile;
                }
            }
            else
            {
                canvasMobile?.gameObject.SetActive(false);
            }

            // A button missing from the canvas stays null, and every later use goes through ?., so
            // it is simply skipped.
            gotoBalcony = canvas?.transform.Find("Layout/btnBalcony")?.GetComponent<Button>();
            gotoGarroRel = canvas?.transform.Find("Layout/btnGarroRel")?.GetComponent<Button>();
            gotoWorldMeeting = canvas?.transform.Find("Layout/btnWorldMeeting")?.GetComponent<Button>();
            gotoPritaLor = canvas?.transform.Find("Layout/btnPritaLor")?.GetComponent<Button>();
            close = canvas?.transform.Find("Close")?.GetComponent<Button>();


            // Each destination handler runs the same order: mark CGPlaying, set the player CG,
            // request the target space, close all doors, hide the menu, pick heights, then set
            // isCGPlayer. Setting isCGPlayer before ElevatorLeaveCGInit mutes the trigger
            // callbacks while the player is parented into the moving elevator. No Balcony case
            // exists because showUI hides this button in Balcony.
            gotoBalcony?.onClick.AddListener(() =>
            {
                Debug.Log("CGPlayer click gotoBalcony");
                ClientManager.Instance.CGPlaying = true;
                DllMain.SetPlayerCG();
                DllMain.ApplyEnterWorldSpace(DllMain.findSpace("城市露观景台"));

                CloseDoor(-1);
                
                showUI(false, true);
                // Example: from GarroRel the ride snaps to downPosition and rises to upPosition.y
                // over 10 seconds.
                if (curSceneName == "GarroRel")
                {
                    startCGPosition = downPosition;
                    endCGPosition = upPosition;
                }
                else if (curSceneName == "XinPian")
                {
                    startCGPosition = middlePosition;
                    endCGPosition = upPosition;
                }
                else if (curSceneName == "PritaLor")
                {
                    startCGPosition = middlePosition;
                    endCGPosition = upPosition;
                }

                isCGPlayer = true;
                ElevatorLeaveCGInit();
                playCG(startCGPosition, endCGPosition, () =>
                {
                    ElevatorLeaveCGFinish();
                    isCGPlayer = false;
                });
            });
            // Going to GarroRel always ends at downPosition; only the start height depends on the
            // current scene.
            gotoGarroRel?.onClick.AddListener(() =>
            {
                Debug.Log("CGPlayer click gotoGarroRel");
                ClientManager.Instance.CGPlaying = true;
                DllMain.SetPlayerCG();
                DllMain.ApplyEnterWorldSpace(DllMain.findSpace("冯唐艺术展"));

                CloseDoor(-1);
                showUI(false, true);

                
                if (curSceneName == "Balcony")
                {
                    startCGPosition = upPosition;
                    endCGPosition = downPosition;
                }
                else if (curSceneName == "XinPian")
                {
                    startCGPosition = middlePosition;
                    endCGPosition = downPosition;
                }
                else if (curSceneName == "PritaLor")
                {
                    startCGPosition = middlePosition;
                    endCGPosition = downPosition;
                }

                isCGPlayer = true;
                ElevatorLeaveCGInit();
                playCG(startCGPosition, endCGPosition, () =>
                {
                    ElevatorLeaveCGFinish();
                    isCGPlayer = false;
                });
            });
           
            gotoWorldMeeting?.onClick.AddListener(() =>
            {
                Debug.Log("CGPlayer click gotoWorldMeeting");
                ClientManager.Instance.CGPlaying = true;
                DllMain.SetPlayerCG();

                DllMain.ApplyEnterWorldSpace(DllMain.findSpace("芯片"));

                CloseDoor(-1);

                showUI(false, true);
                // From Balcony the ride goes down and from GarroRel it goes up, but neither ends
                // at the middle stop; the arriving scene sets the real end height.
                if (curSceneName == "Balcony")
                {
                    startCGPosition = upPosition;
                    endCGPosition = downPosition;
                }
                else if (curSceneName == "GarroRel")
                {
                    startCGPosition = downPosition;
                    endCGPosition = upPosition;
                }
                else if (curSceneName == "PritaLor")
                {
                    startCGPosition = middlePosition;
                    endCGPosition = upPosition;
                }
                isCGPlayer = true;
                ElevatorLeaveCGInit();
                playCG(startCGPosition, endCGPosition, () =>
                {
                    ElevatorLeaveCGFinish();
                    isCGPlayer = false;
                });
            });
            // From GarroRel this ride goes up, while from Balcony or XinPian it goes down; the
            // arrival ride in PritaLor then ends at the middle stop.
            gotoPritaLor?.onClick.AddListener(() =>
            {
                Debug.Log("CGPlayer click gotoPritaLor");
                ClientManager.Instance.CGPlaying = true;
                DllMain.SetPlayerCG();

                DllMain.ApplyEnterWorldSpace(DllMain.findSpace("悦鲜活鲜奶体验馆"));

                CloseDoor(-1);

                showUI(false, true);

                if (curSceneName == "Balcony")
                {
                    startCGPosition = upPosition;
                    endCGPosition = downPosition;
                }
                else if (curSceneName == "XinPian")
                {
                    startCGPosition = middlePosition;
                    endCGPosition = downPosition;
                }
                else if (curSceneName == "GarroRel")
                {
                    startCGPosition = downPosition;
                    endCGPosition = upPosition;
                }

                isCGPlayer = true;
                ElevatorLeaveCGInit();
                playCG(startCGPosition, endCGPosition, () =>
                {
                    ElevatorLeaveCGFinish();
                    isCGPlayer = false;
                });
            });
            
            
            // Hides the menu only. Doors, flags and the player are left as they are.
            close?.onClick.AddListener(() =>
            {
                showUI(false);
            });

            // True when CurPlayerCG is neither null nor empty. In that case this scene was reached
            // by a ride and must play the arrival half.
            var cgPlaying = !string.IsNullOrEmpty(ClientManager.Instance.CurPlayerCG);

            Debug.Log("CGPlayer::Start cgPlaying:" + cgPlaying + "curSceneName:" + curSceneName + " lastSceneName:" +
                      lastSceneName);
            if (cgPlaying)
            {
                // Balcony always arrives rising from down to up, and GarroRel always arrives
                // falling from up to down. XinPian and PritaLor arrive at the middle stop,
                // starting from the height that matches the scene just left. Example: Balcony to
                // XinPian runs up to down in Balcony, then upPosition to middlePosition.y in
                // XinPian.
                if (curSceneName == "Balcony")
                {
                    startCGPosition = downPosition;
                    endCGPosition = upPosition;
                }
                else if (curSceneName == "GarroRel")
                {
                    startCGPosition = upPosition;
                    endCGPosition = downPosition;
                }
                else if (curSceneName == "XinPian")
                {
                    if (string.Equals(lastSceneName, "GarroRel"))
                    {
                        startCGPosition = downPosition;
                        endCGPosition = middlePosition;
                    }
                    else if (string.Equals(lastSceneName, "Balcony"))
                    {
                        startCGPosition = upPosition;
                        endCGPosition = middlePosition;
                    }
                    else if (string.Equals(lastSceneName, "PritaLor"))
                    {
                        startCGPosition = downPosition;
                        endCGPosition = middlePosition;
                    }
                }
                else if (curSceneName == "PritaLor")
                {
                    if (string.Equals(lastSceneName, "GarroRel"))
                    {
                        startCGPosition = downPosition;
                        endCGPosition = middlePosition;
                    }
                    else if (string.Equals(lastSceneName, "Balcony"))
                    {
                        startCGPosition = upPosition;
                        endCGPosition = middlePosition;
                    }
                    else if (string.Equals(lastSceneName, "XinPian"))
                    {
                        startCGPosition = upPosition;
                        endCGPosition = middlePosition;
                    }
                }

                // The arrival ride uses the same flag and parenting order as a departure, but
                // ArriveCGFinish re-enables movement and opens the doors.
                isCGPlayer = true;
                ElevatorArriveCGInit();
                playCG(startCGPosition, endCGPosition, () =>
                {
                    ElevatorArriveCGFinish();
                    isCGPlayer = false;
                });
            }
            
            


            // Runs whether or not an arrival ride started. It hides the canvas and turns uiRoot to
            // the head's yaw.
            showUI(false);
        }

        /// <summary>
        /// Only Balcony has an arrival sound; any other scene plays nothing.
        /// </summary>
        public void ArriveWorldPlayAudio()
        {
            switch (curSceneName)
            {
                case "Balcony":
                    AudioEffectPlayer.Instance.PlayEffect("audio/arrive_balcony.mp3");
                    break;
            }
        }

        #region Unity
        /// <summary>
        /// Recording the scene name here is what lets the next scene's Start choose the arrival
        /// start height. The camera distance goes back to 10 in case the object is destroyed
        /// mid-ride with the short distance still set.
        /// </summary>
        public override void OnDestroy()
        {
            lastSceneName = curSceneName;
            curSceneName = "";
            if (thirdCamera != null) thirdCamera.MAX_PLAYERTHIRDCAMERA_DISTANCE = 10;

            // The gotoPritaLor and close listeners are not removed here.
            gotoBalcony?.onClick.RemoveAllListeners();
            gotoGarroRel?.onClick.RemoveAllListeners();
            gotoWorldMeeting?.onClick.RemoveAllListeners();
        }
        
        /// <summary>
        /// Only colliders under a Player count. Events while isCGPlayer is set are ignored, so
        /// parenting the player into the tweening elevator does not open the menu.
        /// </summary>
        public override void OnTriggerEnter(Collider other)
        {
            Debug.Log("CGPlayer::OnTriggerEnter isCGPlayer:" + isCGPlayer);
            if (other.GetComponentInParent<Player>() != null && !isCGPlayer)
            {
                ElevatorEnter(isArrive);
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            Debug.Log("CGPlayer::OnTriggerExit isCGPlayer:" + isCGPlayer);
            if (other.GetComponentInParent<Player>() != null && !isCGPlayer)
            {
                ElevatorLeave(isArrive);
            }
        }
        #endregion
        
        #region Elevator
        
        /// <summary>
        /// X and Z stay those of the start vector because only Y is tweened. finish runs from the
        /// tween's onComplete, so it runs only if the tween reaches its end.
        /// </summary>
        public void playCG(Vector3 startCGPosition, Vector3 endCGPosition, Action finish)
        {
            elevator.transform.position = startCGPosition;
            elevator.transform.DOMoveY(endCGPosition.y, cgDuration).onComplete
                += () =>
                {
                    finish?.Invoke();
                };
        }
        
        /// <summary>
        /// With guest logic active, only the stop message is sent, and camera, sound and menu are
        /// untouched. Otherwise the camera's maximum distance drops to 1.2 so it stays inside the
        /// cabin, and the sound plays only outside the arrived state, which is read from the
        /// isArrive field.
        /// </summary>
        public void ElevatorEnter(bool arrive)
        {
           Debug.Log("CGPlayer::ElevatorEnter arrive:" + arrive);
           if(GuestLogic.NeedGuestLogic) {
             MessageDispatcher.SendMessage("StopGusetLogic", 0);
             return;
           }
           if (thirdCamera != null)
           {
               thirdCamera.MAX_PLAYERTHIRDCAMERA_DISTANCE = 1.2f;
           }

           if (!isArrive)
           {
               audioSource.Play();
           }

            showUI(true);
        }
         
        /// <summary>
        /// Restores the normal camera distance of 10 and hides the menu on every exit.
        /// </summary>
        public void ElevatorLeave(bool arrive)
        {
            Debug.Log("CGPlayer::ElevatorLeave arrive:" + arrive);
            if (thirdCamera != null)
            {
                thirdCamera.MAX_PLAYERTHIRDCAMERA_DISTANCE = 10;
            }
            
            showUI(false);

            // The first exit after an arrival clears the arrived state, asks for activation where
            // the player stands and tells the scene, so later exits skip this.
            if (arrive)
            {
                isArrive = false;
                DllMain.ApplyActive(false);
                MessageDispatcher.SendMessage(ElevatorEvent.ElevatorArriveAndActive.ToString(), 0f);
            }
        }
        
        /// <summary>
        /// Movement is switched off for the ride: the teleport on platform 1 and the joystick on
        /// platforms 2 to 5. Parenting to elevatorPlayerPos makes the player move with the tween.
        /// Exceptions thrown while sending the ElevatorLeave message are caught so the ride still
        /// starts.
        /// </summary>
        public void ElevatorLeaveCGInit()
        {
            Debug.Log("CGPlayer::ElevatorLeaveCGInit");
            if (thirdCamera != null)
            {
                thirdCamera.MAX_PLAYERTHIRDCAMERA_DISTANCE = 1.2f;
            }

            if (DllMain.curPlatform == 1)
            {
                var teleport = FindObjectOfType<MoveTeleport>();
                if (teleport != null)
                {
                    teleport.Active = false;
                }
            }
            else if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3 || DllMain.curPlatform == 4 ||
                     DllMain.curPlatform == 5)
            {
                Player.Instance.GetComponent<PlayerJoystickController>().enabled = false;
            }

            Player.Instance.transform.parent = elevatorPlayerPos.transform;
            Player.Instance.SetFeetPosition(elevatorPlayerPos.transform.position);

            try
            {
                MessageDispatcher.SendMessage(ElevatorEvent.ElevatorLeave.ToString(), 0f);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The player must be unparented first, because Unity keeps only root objects alive through
        /// DontDestroyOnLoad. Keeping it alive lets it survive the scene switch requested by the
        /// button handler.
        /// </summary>
        public void ElevatorLeaveCGFinish()
        {
            Debug.Log("CGPlayer::ElevatorLeaveCGFinish");
            if (thirdCamera != null)
            {
                thirdCamera.MAX_PLAYERTHIRDCAMERA_DISTANCE = 10;
            }

            Player.Instance.transform.parent = null;
            DontDestroyOnLoad(Player.Instance.gameObject);

            ClientManager.Instance.CGPlaying = false;
        }
         
        /// <summary>
        /// Doors close before the ride. On platform 1 in XinPian, the player and head are turned to
        /// the StartPoint object's rotation when that object exists.
        /// </summary>
        public void ElevatorArriveCGInit()
        {
            Debug.Log("CGPlayer::ElevatorArriveCGInit");
            if (thirdCamera != null)
            {
                thirdCamera.MAX_PLAYERTHIRDCAMERA_DISTANCE = 1.2f;
            }

            CloseDoor(-1);

            if (DllMain.curPlatform == 1)
            {
                var teleport = FindObjectOfType<MoveTeleport>();
                if (teleport != null)
                {
                    teleport.Active = false;
                }

                if (string.Equals(curSceneName, "XinPian"))
                {
                    var start = GameObject.Find("StartPoint");
                    if (start != null)
                    {
                        Player.Instance.transform.rotation = start.transform.rotation;
                        Player.Instance.ResetHeadRotation();
                    }
                }
            }

            Player.Instance.transform.parent = elevatorPlayerPos.transform;
            Player.Instance.SetFeetPosition(elevatorPlayerPos.transform.position);
        }
        
        /// <summary>
        /// Setting isArrive makes the next trigger exit send ElevatorArriveAndActive and makes the
        /// next entry skip the sound. Balcony opens only doors 0 and 3, and every other scene opens
        /// all four. Only platform 1 opens the menu by itself, turned 180 degrees by forward =
        /// false.
        /// </summary>
        public void ElevatorArriveCGFinish()
        {
            Debug.Log("CGPlayer::ElevatorArriveCGFinish");
            if (thirdCamera != null)
            {
                thirdCamera.MAX_PLAYERTHIRDCAMERA_DISTANCE = 10;
            }

            isArrive = true;
            Player.Instance.transform.parent = null;
            DontDestroyOnLoad(Player.Instance.gameObject);
            
            if (DllMain.curPlatform == 1)
            {
                var teleport = FindObjectOfType<MoveTeleport>();
                if (teleport != null)
                {
                    teleport.Active = true;
                }
            }
            else if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3 || DllMain.curPlatform == 4 ||
                     DllMain.curPlatform == 5)
            {
                Player.Instance.GetComponent<PlayerJoystickController>().enabled = true;
            }

            if (string.Equals(curSceneName, "Balcony"))
            {
                OpenDoor(0);
                OpenDoor(3);
            }
            else
            {
                OpenDoor(-1);
            }

            if (DllMain.curPlatform == 1)
            {
                showUI(true, false);
            }
            
            ArriveWorldPlayAudio();

            try
            {
                MessageDispatcher.SendMessage(ElevatorEvent.ElevatorArrive.ToString(), 0f);
            }
            catch (Exception e)
            {
            }
        }
        #endregion
        
       
        
        #region UI
        
        /// <summary>
        /// When showing, the button for the current scene is hidden. The others appear only if
        /// DllMain.hasSpace reports their space, except gotoBalcony, which appears in any other
        /// scene. With show false, button states are left unchanged and only the canvas is hidden.
        /// </summary>
        private void showUI(bool show, bool forward = true)
        {
            Debug.Log("CGPlayer::showUI arrive:" + show);
            if (show)
            {
                if (string.Equals("Balcony", curSceneName))
                {
                    gotoBalcony?.gameObject.SetActive(false);
                }
                else
                {
                    gotoBalcony?.gameObject.SetActive(true);
                }

                if (string.Equals("GarroRel", curSceneName))
                {
                    gotoGarroRel?.gameObject.SetActive(false);
                }
                else
                {
                    gotoGarroRel?.gameObject.SetActive(DllMain.hasSpace("冯唐艺术展"));
                }

                if (string.Equals("PritaLor", curSceneName))
                {
                    gotoPritaLor?.gameObject.SetActive(false);
                }
                else
                {
                    gotoPritaLor?.gameObject.SetActive(DllMain.hasSpace("悦鲜活鲜奶体验馆"));
                }

                if (string.Equals("XinPian", curSceneName))
                {
                    gotoWorldMeeting?.gameObject.SetActive(false);
                }
                else
                {
                    gotoWorldMeeting?.gameObject.SetActive(DllMain.hasSpace("芯片"));
                }
            }
            
            // In Balcony with none of the three other spaces available, every button would be
            // hidden, so the canvas stays closed.
            if (show && string.Equals("Balcony", curSceneName))
            {
                if (!DllMain.hasSpace("冯唐艺术展") && !DllMain.hasSpace("悦鲜活鲜奶体验馆") && !DllMain.hasSpace("芯片"))
                {
                    show = false;
                }
            }

            // Only the head's yaw is used, so the menu stays upright whatever the head's pitch or
            // roll.
            var angle = Player.Instance.hmdTransform.eulerAngles;

            if (canvas)
            {
                if (uiRoot)
                {
                    uiRoot.rotation = Quaternion.Euler(0, angle.y, 0);
                    if (!forward)
                    {
                        uiRoot.transform.Rotate(0, 180, 0);
                    }
                }

                canvas.gameObject.SetActive(show);
            }
        }
        #endregion

        /// <summary>
        /// index -1 acts on all four slots, and any other value acts only on the matching slot. A
        /// value outside 0 to 3 matches nothing, and null slots are skipped.
        /// </summary>
        public void OpenDoor(int index)
        {
            Debug.Log("CGPlayer::OpenDoor index:" + index);
            for (var i = 0; i < doors.Length; i++)
            {
                if (index == -1 || index == i)
                {
                    doors[i]?.SetActive(false);
                }
            }
        }

        public void CloseDoor(int index)
        {
            Debug.Log("CGPlayer::CloseDoor index:" + index);
            for (var i = 0; i < doors.Length; i++)
            {
                if (index == -1 || index == i)
                {
                    doors[i]?.SetActive(true);
                }
            }
        }
        
        /// <summary>
        /// Returns a fixed number per known scene name, and 0 for any other name, including null.
        /// </summary>
        public static int GetLayer(string sceneName)
        {
            var layer = 0;
            if (string.Equals(sceneName, "Balcony"))
            {
                layer = 300;
            }
            else if (string.Equals(sceneName, "GarroRel"))
            {
                layer = 99;
            }
            else if (string.Equals(sceneName, "XinPian"))
            {
                layer = 188;
            }
            else if (string.Equals(sceneName, "PritaLor"))
            {
                layer = 100;
            }

            return layer;
        }
        
        /// <summary>
        /// Returns a fixed display string per known scene name; any other name gets the initial
        /// value.
        /// </summary>
        public static string GetName(string sceneName)
        {
            var name = "";
            if (string.Equals(sceneName, "Balcony"))
            {
                name = "城市观景台";
            }
            else if (string.Equals(sceneName, "GarroRel"))
            {
                name = "selnetra";
            }
            else if (string.Equals(sceneName, "XinPian"))
            {
                name = "世界大会";
            }
            else if (string.Equals(sceneName, "PritaLor"))
            {
                name = "garnevo0.09鲜奶体验馆";
            }

            return name;
        }
    }
}
