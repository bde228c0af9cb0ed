/*
 * Drives a taxi that carries the player between stations, using static StationData state shared
 * with the two taxi windows. Entering the trigger opens the door; if it is still open two seconds
 * later, the player is parented into the taxi, movement is locked, this station is recorded and
 * the destination window opens. While the player stays inside and a target path exists, each
 * OnTriggerStay call drives along this station's own path, fades the camera near its end, jumps to
 * the target path's start and drives that. The ride ends with the taxi back at its start and the
 * player released. The windows set the target, the departure flag and the exit flag that this
 * class reads.
 */
using com.ootii.Messages;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Hotfix.Standard.Taxi;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global;
using DG.Tweening;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Internal.DataAnalysis;

namespace Hotfix.Standard.Taxi
{
    public class TaxiController : XRBehaviour
    {

        /// <summary> 按键 </summary>
        public Button _button;
        /// <summary> 面板 </summary>
        public Canvas _Canvas;
        /// <summary> VR相机 </summary>
        public Transform _camera;
        /// <summary> 相机子物体 </summary>
        public Transform _vrCamera;
        /// <summary> 摄像机遮挡 </summary>
        public GameObject _cameraShade;

        public Image _cameraImage;
        /// <summary> 小车对象 </summary>
        public GameObject car;
        /// <summary> 罗伯网数据 </summary>
        public LuoBoPathItemData LuoBoData { get; private set; }
        /// <summary> 加速度 </summary>
        public float accelerated;
        /// <summary> 记录车所在的站点和线路 </summary>
        private Station _station;
        private float dis;
        /// <summary> 车的初始角度 </summary>
        private float carAngle;
        /// <summary> 车的初始角度 </summary>
        private float taxiAngle;

        private Vector3 nowCarPosition;
        /// <summary> 能量车初始位置 </summary>
        private Vector3[] nowCarArray;
        /// <summary> 索引值 </summary>
        private int indexPos;
        /// <summary> 判断往前走还是后退 </summary>
        private bool isGo;
        /// <summary> 判断是否开始启动 </summary>
        private bool isChange;
        /// <summary> 玩家对象 </summary>
        private Transform player;
        /// <summary> 车的位置 </summary>
        private Transform taxi;
        /// <summary> 玩家拿着相机的位置 </summary>
        public Transform playerCamera;
        /// <summary> 禁止玩家操作 </summary>
        private PlayerJoystickController playerJoystickController;

        /// <summary> 记录上一次的动画状态 </summary>
        private string LastName = "null";
        private Animator _animator;

        private AudioTTS _audioTTS;

        /// <summary> 最大行驶速度 </summary>
        public float maxSpeed = 50.0f;
        /// <summary> 计算面向旋转 </summary>
        private Quaternion taxi_rotation;
        /// <summary> 计算面向旋转 </summary>
        private Quaternion lookAt_rotation;


        /// <summary>
        /// ExtralDatas must be ordered car, button, canvas, camera, VR camera. base.Awake runs
        /// after these fields are assigned.
        /// </summary>
        public override void Awake()
        {
            car = BaseMono.ExtralDatas[0].parama.gameObject;
            _button = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            _Canvas = BaseMono.ExtralDatas[2].parama.GetComponent<Canvas>();
            _camera = BaseMono.ExtralDatas[3].parama.transform;
            _vrCamera = BaseMono.ExtralDatas[4].parama.transform;
            _audioTTS = BaseMono.GetComponent<AudioTTS>();
            base.Awake();
        }

        /// <summary>
        /// Loads the path of this taxi's own station. Its nodes are the outbound route driven
        /// before the jump to the target path.
        /// </summary>
        private void GetData(string pathId)
        {
            LuoBoData = null;
            LuoBoData = LuoBoPathData.GetPathData(pathId);
            nowCarArray = LuoBoData.nodes;
        }

        public override void Start()
        {
            player = Player.Instance.transform;
            taxi = BaseMono.gameObject.transform;
            isChange = false;
            isGo = false;
            indexPos = 0;

            // The car's local yaw and the taxi's world yaw are stored so the end of a ride can
            // restore both.
            carAngle = car.transform.localEulerAngles.y;
            taxiAngle = taxi.eulerAngles.y;
            accelerated = 10;

            _Canvas.gameObject.SetActive(false);
            LastName = "null";

            _animator = car.GetComponent<Animator>();

            // The transform that receives the camera shade depends on platform: the headset on VR,
            // the third-person camera on the other listed platforms.
            if (DllMain.curPlatform == (int)PlatformType.VR)
            {
                playerCamera = Player.Instance.hmdTransform;
            }
            else if (DllMain.curPlatform == (int)PlatformType.Mobile ||
                DllMain.curPlatform == (int)PlatformType.PC || 
                DllMain.curPlatform == (int)PlatformType.Console || 
                DllMain.curPlatform == (int)PlatformType.HandsetVR)
            {
                playerCamera = Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform;
            }

            // OtherData holds the integer value of this taxi's Station, and int.Parse throws if it
            // is not numeric.
            int a = int.Parse(BaseMono.OtherData);
            _station = (Station)a;
            // Start position saved here is where the taxi is put back when a ride finishes.
            nowCarPosition = this.taxi.position;
            GetData(StationData.getLuoBoPath(_station));

            base.Start();
        }


        /// <summary>
        /// Sets the shared GoToNext flag one second after the departure cue, so driving in
        /// OnTriggerStay begins a second after the audio starts.
        /// </summary>
        IEnumerator IsGoToNext()
        {
            yield return new WaitForSeconds(1);
            StationData.GoToNext = true;
            BaseMono.StopCoroutine(IsGoToNext());
        }
        public override void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<Player>() != null)
            {
                // Clearing a pending close trigger first keeps it from firing right after the
                // open.
                this._animator.ResetTrigger("close");
                this._animator.SetTrigger("open");
                this.LastName = "open";
                // After two seconds, if the door was not closed meanwhile, the "open" branch seats
                // the player and opens the destination window.
                BaseMono.StartCoroutine(playAnimatonState(LastName, this._Canvas));
            }
            
            base.OnTriggerEnter(other);
        }

        public override void OnTriggerStay(Collider other)
        {

            if (other.GetComponentInParent<Player>() != null)
            {
                // Only the taxi whose station was recorded at boarding reacts; other taxis ignore
                // the player.
                if (this._station == StationData.stationName)
                {
                    if (StationData.targetCarArray != null)
                    {
                        // The confirm button sets playAudioBool and it is consumed here once, so
                        // the departure cue and the GoToNext timer start once per ride.
                        if (StationData.playAudioBool)
                        {
                            StationData.playAudioBool = false;

                            _animator.SetBool("isrunning", true);

                            this._audioTTS.TTSKey = "1469933754343489536";
                            this._audioTTS.Play();

                            
                            BaseMono.StartCoroutine(IsGoToNext());
                        }

                        if (StationData.GoToNext)
                        {
                            // isGo true means the taxi is on the target path; false means it is
                            // still on its own outbound path.
                            if (isGo)
                            {

                                // Within 70 units of the target path's last node, speed eases down
                                // by 20 per second to a floor of 7. For example, at speed 10 with
                                // a 0.05 s step, it drops to 9.
                                if (Vector3.Distance(taxi.position, StationData.targetCarArray[(StationData.targetCarArray.Length - 1)]) < 70)
                                {
                                    if (accelerated > 7)
                                    {
                                        accelerated -= Time.deltaTime * 20;
                                    }
                                    else
                                    {
                                        accelerated = 7;
                                    }

                                }

                                CarMoveTo(StationData.targetCarArray, accelerated);
                            }
                            else
                            {
                                // On the outbound path, speed rises by 10 per second up to
                                // maxSpeed. Starting from 10 with the default of 50, that takes
                                // four seconds.
                                if (accelerated < maxSpeed)
                                {
                                    accelerated += Time.deltaTime * 10;
                                }
                                else
                                {
                                    accelerated = maxSpeed;
                                }

                                // Near the end of the outbound path the camera shade is started;
                                // isChange keeps it to once per ride.
                                if (Vector3.Distance(taxi.position, nowCarArray[(nowCarArray.Length - 1)]) < 70)
                                {
                                    if (!isChange)
                                    {
                                        SetCameraShade();
                                    }

                                }

                                CarMoveTo(nowCarArray, accelerated);
                            }

                        }

                    }

                    // The cancel button sets stationBool. Handling it clears the recorded station
                    // and puts the player down beside the taxi.
                    if (StationData.stationBool)
                    {
                        StationData.stationBool = false;
                        StationData.stationName = Station.Null;
                        PlayerBackPosition();
                    }
                }
            }

            base.OnTriggerStay(other);
        }

        public override void OnTriggerExit(Collider other)
        {
            if (other.GetComponentInParent<Player>() != null)
            {
                // A close within two seconds of an open makes the open branch of playAnimatonState
                // skip boarding, because that branch checks LastName.
                CloseTheDoor();
            }

            base.OnTriggerExit(other);
        }

        private void CloseTheDoor()
        {
            this._animator.ResetTrigger("open");
            this._animator.SetTrigger("close");
            this.LastName = "close";
            BaseMono.StartCoroutine(playAnimatonState(LastName, this._Canvas));
        }

        /// <summary>
        /// 打开遮罩窗口
        /// </summary>
        private void GetOnTaxi()
        {
            // Recording this station in StationData is what later lets OnTriggerStay in this taxi,
            // and no other, drive the ride.
            CloseTheDoor();
            PlayerDontMove();
            playerSetPositon();
            StationData.stationName = _station;

            // The destination window is loaded asynchronously and handed to the UI canvas only
            // when loading completes.
            Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/TaxiGetOnWindow.prefab")).Completed +=
                (AsyncOperationHandle<GameObject> obj) =>
                {
                    Zion.Instance.uiCanvas.Open(obj.Result);
                };
        }

        #region player 变化位置
        private void playerSetPositon()
        {
            // On VR the VR camera object is moved under the taxi and the player under it, turned
            // to yaw -90. On other platforms the camera object is used instead, with the player 2
            // units back along local z.
            if (DllMain.curPlatform == (int)PlatformType.VR)
            {
                _vrCamera.SetParent(taxi.transform);
                player.SetParent(_vrCamera);
                player.localPosition = new Vector3(0, 0, 0);
                player.rotation = Quaternion.Euler(new Vector3(0, -90, 0));


            }
            else
            {
                _camera.SetParent(taxi.transform);
                player.SetParent(_camera);
                // The player's last child is hidden while riding; PlayerBackPosition shows it
                // again.
                this.player.GetChild(this.player.childCount - 1).gameObject.SetActive(false);
                player.localPosition = new Vector3(0, 0, -2);
                player.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                Player.Instance.GetComponent<PlayerThirdCamera>().rotationX = 0;
                // The third-person yaw is -200 when boarding at the technology centre and -90 at
                // every other station.
                if (_station == Station.TechnologyCenter)
                {
                    Player.Instance.GetComponent<PlayerThirdCamera>().rotationY = -200;
                }
                else
                {

                    Player.Instance.GetComponent<PlayerThirdCamera>().rotationY = -90;
                }
            }
        }

        /// <summary>
        /// 禁止玩家行动
        /// </summary>
        private void PlayerDontMove()
        {
            if (DllMain.curPlatform == (int)PlatformType.VR)
            {
                MoveTeleport moveTeleport = GameObject.FindObjectOfType<MoveTeleport>();
                if (moveTeleport != null)
                {
                    moveTeleport.Active = false;
                }
            }
            else if (DllMain.curPlatform == (int)PlatformType.Mobile ||
                DllMain.curPlatform == (int)PlatformType.PC ||
                DllMain.curPlatform == (int)PlatformType.Console ||
                DllMain.curPlatform == (int)PlatformType.HandsetVR)
            {
                Player.Instance.gameObject.TryGetComponent(out playerJoystickController);
                // Removing Move from the operation set turns off joystick movement; PlayerCanMove
                // adds it back.
                playerJoystickController.opSet.Remove(PlayerJoystickController.UserInteractionOperationSet.Move);
            }
        }

        private void PlayerCanMove()
        {
            if (DllMain.curPlatform == (int)PlatformType.VR)
            {
                MoveTeleport moveTeleport = GameObject.FindObjectOfType<MoveTeleport>();
                if (moveTeleport != null)
                {
                    moveTeleport.Active = true;
                }
            }
            else if (DllMain.curPlatform == (int)PlatformType.Mobile ||
                DllMain.curPlatform == (int)PlatformType.PC ||
                DllMain.curPlatform == (int)PlatformType.Console ||
                DllMain.curPlatform == (int)PlatformType.HandsetVR)
            {
                Player.Instance.gameObject.TryGetComponent(out playerJoystickController);
                playerJoystickController.opSet.Add(PlayerJoystickController.UserInteractionOperationSet.Move);
            }
        }


        private void PlayerBackPosition()
        {
            // Unparenting returns the player to the scene root. DontDestroyOnLoad is called after
            // that, since Unity applies it only to root objects.
            player.SetParent(null);
            UnityEngine.Object.DontDestroyOnLoad(player);
            this.player.GetChild(this.player.childCount - 1).gameObject.SetActive(true);
            PlayerCanMove();
            if (DllMain.curPlatform == (int)PlatformType.VR)
            {
                // Drops the player 10 units behind (along world z) and 0.5 below the taxi; both
                // platform branches use the same offset.
                player.position = new Vector3(taxi.position.x, taxi.position.y - 0.5f, taxi.position.z - 10);
            }
            else
            {
                player.position = new Vector3(taxi.position.x, taxi.position.y - 0.5f, taxi.position.z - 10);
            }
        }

        #endregion


        /// <summary>
        /// Both branches wait two seconds. The open branch seats the player only if no close came
        /// in between, which it checks through LastName; the close branch only waits.
        /// </summary>
        IEnumerator playAnimatonState(string _ani, Canvas _canvas)
        {
            if (_ani == "open")
            {
                yield return new WaitForSeconds(2);
                if (LastName == "open")
                {
                    GetOnTaxi();
                }

                BaseMono.StopCoroutine(playAnimatonState(_ani, _Canvas));
            }

            if (_ani == "close")
            {
                yield return new WaitForSeconds(2);
                _ani = "null";
                BaseMono.StopCoroutine(playAnimatonState(_ani, _Canvas));
            }
        }



        /// <summary>
        /// 自动行驶轮回
        /// </summary>
        void CarMoveTo(Vector3[] list, float speed)
        {

            // The full LookAt rotation is computed and the taxi's old rotation restored, then the
            // taxi turns 10 percent of the way toward the node on each call.
            taxi_rotation = taxi.rotation;
            taxi.LookAt(list[indexPos]);
            lookAt_rotation = taxi.rotation;
            taxi.rotation = taxi_rotation;
            taxi.rotation = Quaternion.Lerp(taxi_rotation, lookAt_rotation, 0.1f);

            // The distance is taken before moving, so a node is counted as reached on the call
            // after the taxi lands on it.
            dis = Vector3.Distance(taxi.position, list[indexPos]);
            taxi.position = Vector3.MoveTowards(taxi.position, list[indexPos], speed * Time.deltaTime);
            // A node counts as reached within 0.1 units. For example, at speed 50 with a 0.02 s
            // step the taxi moves 1 unit per call. MoveTowards stops exactly on the node once it
            // is closer than that.
            if (dis < 0.1f && indexPos < list.Length)
            {
                indexPos++;
            }
            // Past the last node, an outbound ride jumps to the target path's first node and
            // heading. A ride already on the target path ends instead.
            if (indexPos >= list.Length)
            {

                indexPos = 0;
                if (!isGo)
                {
                    isGo = true;
                    taxi.position = StationData.targetCarArray[0];
                    taxi.transform.eulerAngles = StationData.targetVector3;

                    // The third-person yaw on arrival is -40 for the technology centre and 90 for
                    // other destinations.
                    Player.Instance.GetComponent<PlayerThirdCamera>().rotationX = 0;
                    if (StationData.targetName == Station.TechnologyCenter)
                    {
                        Player.Instance.GetComponent<PlayerThirdCamera>().rotationY = -40;
                    }
                    else
                    {

                        Player.Instance.GetComponent<PlayerThirdCamera>().rotationY = 90;
                    }

                }
                else
                {
                    isGo = false;
                    // isChange is cleared so the next ride fades again; GoToNext false stops
                    // driving.
                    isChange = false;
                    StationData.GoToNext = false;//站点到站
                    StationData.targetName = Station.Null;
                    // This runs before the taxi is moved back, so the player is dropped 10 units
                    // behind the taxi's arrival point, not its start.
                    PlayerBackPosition();//玩家回到车里
                    Debug.Log(LastName);
                    // The taxi and car return to the poses saved in Start, so the next boarding
                    // begins from the same place.
                    taxi.position = nowCarPosition;//能量车回到起点
                    taxi.transform.eulerAngles = new Vector3(0, taxiAngle, 0);
                    this.car.transform.localEulerAngles = new Vector3(0, carAngle, 0);
                    
                    _audioTTS.TTSKey = "1469933910728114176";
                    this._audioTTS.Play();
                    _animator.SetBool("isrunning", false);
                };

            }

        }

        /// <summary>
        /// 相机遮罩开启
        /// </summary>
        private void SetCameraShade()
        {
            // The shade is created once under the player camera; later rides reuse child 0. Each
            // fade goes to opaque over 1 s, holds for 1 s, then clears over 1 s.
            if (playerCamera.transform.childCount == 0)
            {
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/CameraShade.prefab")).Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    _cameraShade = obj.Result;
                    _cameraShade.transform.SetParent(playerCamera);

                    _cameraImage = _cameraShade.transform.GetChild(0).transform.GetComponent<Image>();
                    Sequence mySequence2 = DOTween.Sequence();
                    mySequence2.Append(_cameraImage.DOFade(1, 1));
                    mySequence2.AppendInterval(1);
                    mySequence2.Append(_cameraImage.DOFade(0, 1));
                };
            }
            else
            {
                _cameraShade = playerCamera.transform.GetChild(0).gameObject;

                _cameraImage = _cameraShade.transform.GetChild(0).transform.GetComponent<Image>();
                Sequence mySequence2 = DOTween.Sequence();
                mySequence2.Append(_cameraImage.DOFade(1, 1));
                mySequence2.AppendInterval(1);
                mySequence2.Append(_cameraImage.DOFade(0, 1));
            }


            // Set at once, before the asynchronous load finishes, so later OnTriggerStay calls do
            // not start a second load.
            isChange = true;

        }
    }
}
