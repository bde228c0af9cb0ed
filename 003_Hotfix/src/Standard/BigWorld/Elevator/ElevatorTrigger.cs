/*
 * Asks the player whether to ride an elevator and, on yes, carries them to a fixed height. Start
 * reads the target height from OtherData, the trigger's transform from the first extra entry and a
 * helper parent from the second. OnTriggerEnter opens a yes/no dialog, and confirming calls
 * OnJump, which parents the player's root under the helper and stores the target in the helper's
 * local space. Update then moves the helper up or down each frame until it passes that height,
 * unparents the player and snaps their world y to moveHeight.
 */
using UnityEngine;
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System.Security.Cryptography;
using Baidu.Zion.Internal.UI;
namespace Hotfix.Standard.BigWorld.Elevator
{
    public class ElevatorTrigger : XRBehaviour
    {
        public bool IsMove = true;
        public float moveHeight;//传送目标高度
        public float listTimeHeight;
       /// <summary>
       /// Static, so one ride blocks new dialogs on every ElevatorTrigger until it finishes.
       /// </summary>
       public static bool IsCanJump = true;

        public static float WaitTime = 2f;

        WaitForSeconds _wfs;

        Transform player_transform;

        /// <summary>
        /// Set by OnJump and cleared by Update when the ride ends; Update does nothing while it is
        /// false.
        /// </summary>
        bool is_transfer;

        Transform temp_player_parent;

        Transform trigger_transform;

        /// <summary>
        /// Target point in the helper parent's local space; the sign of its y picks the direction
        /// in Update.
        /// </summary>
        Vector3 local_v3;

        float move_speed;

        GameObject dialog_obj;

        public override void Start()
        {


            //拿到moveHeight
            moveHeight = float.Parse(BaseMono.OtherData);
            _wfs = new WaitForSeconds(WaitTime);
            trigger_transform = BaseMono.ExtralDatas[0].parama;
            temp_player_parent = BaseMono.ExtralDatas[1].parama;
            // Units per second; Translate moves along the helper's own up axis because it defaults
            // to local space.
            move_speed = 16;
        }

        public override void Update()
        {
            base.Update();
            if (is_transfer)
            {
                // The target's height above the ride's start picks the direction: above moves up,
                // level only releases the player, below moves down.
                if(local_v3.y > 0)
                {
                    temp_player_parent.Translate(Vector3.up.normalized * Time.deltaTime * move_speed);
                    // Example: with local_v3.y = 8 at 16 units per second, the check passes after
                    // about half a second. Any overshoot is removed by setting the player's world
                    // y to moveHeight.
                    if (temp_player_parent.localPosition.y >= local_v3.y)
                    {
                        is_transfer = false;
                        player_transform.parent = null;
                        player_transform.position = new Vector3(player_transform.position.x, moveHeight, player_transform.position.z);
                        IsCanJump = true;
                    }
                }
                else if (local_v3.y == 0)
                {
                    // At the same height IsCanJump is not reset here, so elevators stay locked after
                    // this branch.
                    is_transfer = false;
                    player_transform.parent = null;
                }
                else
                {
                    temp_player_parent.Translate(Vector3.down.normalized * Time.deltaTime * move_speed);
                    if (temp_player_parent.localPosition.y <= local_v3.y)
                    {
                        is_transfer = false;
                        player_transform.parent = null;
                        player_transform.position = new Vector3(player_transform.position.x, moveHeight, player_transform.position.z);
                        IsCanJump = true;
                    }
                }
                // Unparenting returns the player to the scene root, where DontDestroyOnLoad can
                // keep it across scene loads.
                if (!is_transfer) DontDestroyOnLoad(player_transform.gameObject);
            }
        }



        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);

            if (!IsCanJump) return;

            // The dialog is instantiated asynchronously, and its button handlers capture this
            // collider, so confirming later still rides with the collider that entered.
            InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += (c) =>
            {
                dialog_obj = c.Result;
                var dialog = dialog_obj.GetComponent<CommonRemindWindow>();
                string content = "";
                // The target height is compared with the trigger's world y: above gives the
                // upper-floor prompt, anything else the lower-floor one.
                if (moveHeight > trigger_transform.position.y)
                {
                    content = "是否前往上一层";
                }
                else
                {
                    content = "是否前往下一层";
                }
                dialog.Init("欢迎乘坐电梯", content, RemindWindowType.CANCEL, "否", "是");
                Zion.Instance.uiCanvas.Open(dialog_obj);
                dialog.onConfirmClick.AddListener(() => {
                    OnJump(other);
                    Zion.Instance.uiCanvas.Close(dialog_obj);
                });

                dialog.onCancelClick.AddListener(() =>
                {
                    Zion.Instance.uiCanvas.Close(dialog_obj);
                });
            };

        }

        void OnJump(Collider other)
        {
            // Only the player's ride locks the elevators; any other collider leaves them free.
            if (other.transform.parent != null && other.transform.parent.GetComponent<Player>() != null)
            {
                IsCanJump = false;
                //设置临时父级物体
                temp_player_parent.localPosition = new Vector3(0f, 0f, 0f);
                player_transform = other.transform.parent;//获取玩家 transform
                player_transform.parent = temp_player_parent;
                // Placing the player at the helper's origin lets the helper's motion carry the
                // player.
                player_transform.localPosition = new Vector3(0, 0, 0);
                Vector3 to_v3 = new Vector3(trigger_transform.position.x, moveHeight, trigger_transform.position.z);
                // Example: with the helper at world y 0 and no rotation or scale, moveHeight 8
                // gives local y 8, so Update rides upward.
                local_v3 = temp_player_parent.InverseTransformPoint(to_v3);
                is_transfer = true;
            }
        }
        public override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);

            // Leaving the trigger closes the last dialog this trigger opened, if it has finished
            // loading.
            if (dialog_obj != null)
            {
                Zion.Instance.uiCanvas.Close(dialog_obj);
            }
        }
    }
}
