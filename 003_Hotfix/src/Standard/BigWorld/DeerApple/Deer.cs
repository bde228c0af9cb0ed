/*
 * A deer that wanders near its spawn point and, once given an apple's position, runs to the apple,
 * eats it and later goes back to wandering. Update drives three modes through flags. Random
 * wandering runs while is_start_random_move is set. A direct run to apple_position runs while
 * isMove is set and switches wandering off. After eating, a 3.2-second pause passes before
 * wandering resumes. DeerMoveStart is the public entry that supplies the apple and starts the run.
 * The Rigidbody and BoxCollider settings are swapped between walking, standing and running to the
 * apple.
 */
using System.Collections;
using System.Collections.Generic;
using Hotfix.Core;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.Assertions;

namespace Hotfix.Standard.BigWorld.DeerApple
{
    public class Deer : XRBehaviour
    {
       public Transform _deer;
       public Vector3 apple_position;
        private bool isMove;
        private GameObject apple;
        private GameObject apple_fall;
        private Animator deer_animator;
        private Animation deer_animation;
        private bool is_start_random_move;


       public float move_speed = 1f;
       private float waitTime=0.5f;                //小鹿检查状态的时间间隔(自由走动的时候)
       public Vector3 dir;
       public int index;
       private float time;
       public bool isWalk;
       private bool lastisWalk;
       /// <summary>
       /// Seconds since the deer reached the last apple. Wandering resumes once this reaches 3.2.
       /// </summary>
       private float eat_apple_time = 0f;
       /// <summary>
       /// Spawn position, fixed in Start. Every wander target is drawn around it, so the deer heads
       /// back toward roughly five units of where it began, however far an apple run took it.
       /// </summary>
       private Vector3 moving_range_v3;
       private WaitForSeconds wfs;
       /// <summary>
       /// Set and cleared within the same DeerRandomMove call, so it never carries over between
       /// frames.
       /// </summary>
       private bool move_end = false;
       private Rigidbody deer_rigidbody;
       private BoxCollider deer_boxColler;



        public override void Start()
        {
            base.Start();
            _deer = BaseMono.transform;
            // OtherData must parse as a float. Otherwise Start throws before the components and
            // the first target are set.
            move_speed = float.Parse(BaseMono.OtherData);
            deer_animator = _deer.GetComponent<Animator>();
            deer_animation = _deer.GetComponent<Animation>();
            deer_rigidbody = _deer.GetComponent<Rigidbody>();
            deer_boxColler = _deer.GetComponent<BoxCollider>();
            moving_range_v3 = _deer.position;
            // Targets take x and z offsets of -5 to 4 from the spawn point and keep the deer's
            // current height.
            dir = new Vector3(moving_range_v3.x + UnityEngine.Random.Range(-5, 5), _deer.position.y, moving_range_v3.z + UnityEngine.Random.Range(-5, 5));
            wfs = new WaitForSeconds(waitTime);
            deer_animator.Play("run");
            time = 0;
            isWalk = true;
            lastisWalk = true;
            is_start_random_move = true;
        }

        private IEnumerator OnCheckDeerState()
        {
            while (true)
            {
                yield return wfs;
                if (is_start_random_move)
                {
                    time += waitTime;
                    if (time > 3)
                    {
                        ChangeState();
                    }
                    if (isWalk && !lastisWalk)
                    {
                        DeerRandomMove();
                        lastisWalk = isWalk;
                    }
                    else if (!isWalk && lastisWalk)
                    {
                        lastisWalk = isWalk;
                    }
                }
                if (isMove)
                {
                    is_start_random_move = false;
                    DeerMove();
                }
                if (!isMove)       //小鹿吃完苹果回到随机游走
                {
                    if (!is_start_random_move)
                    {
                        eat_apple_time += waitTime;
                        if (eat_apple_time >= 3.2)
                        {
                            is_start_random_move = true;
                        }
                    }
                }
            }
            
        }

        public override void Update()
        {
            base.Update();
            // The apple run below clears this flag, so from the frame after DeerMoveStart only
            // DeerMove steers the deer.
            if (is_start_random_move)
            {
                time += Time.deltaTime;
                if (time > 3)
                {
                    ChangeState();
                }
                if (isWalk)
                {
                    DeerRandomMove();
                }
            }
            if (isMove)
            {
                is_start_random_move = false;
                DeerMove();
            }
            if (!isMove&&!is_start_random_move)       //小鹿吃完苹果回到随机游走
            {
                // The pause counts from arrival at the apple, where DeerMove zeroes
                // eat_apple_time. At 60 frames per second, about 192 frames pass before wandering
                // resumes.
                eat_apple_time += Time.deltaTime;
                if (eat_apple_time>=3.2)
                {
                    is_start_random_move = true;
                }
                
            }
        }

        /// <summary>
        /// This steps the deer toward apple_position at move_speed units per second. It turns
        /// by half of 10 times the angle per second toward the apple, signed by the cross
        /// product's y.
        /// </summary>
        private void DeerMove()
        {
            // Kinematic with a solid collider during the run, so physics forces do not push the
            // deer off the path that Translate sets.
            deer_rigidbody.isKinematic = true;
            deer_boxColler.isTrigger = false;
            deer_animator.Play("run");
            Vector3 direction = (apple_position - _deer.position);
            _deer.Translate(direction.normalized * Time.deltaTime * move_speed, Space.World);
            float angle = Vector3.Angle(_deer.forward, direction);
            float side = Vector3.Cross(_deer.forward, direction).y >= 0 ? 1 : -1;
            _deer.Rotate(_deer.transform.up, angle * Time.deltaTime * 10*0.5f * side, Space.World);
            // Within 2 units the deer stops, plays the eating animation, destroys apple_fall and
            // zeroes the pause timer.
            if (Vector3.Distance(_deer.position, apple_position) <= 2f)
            {
                isMove = false;
                deer_animator.StopPlayback();
                deer_animator.Play("chi");
                apple_fall.GetXRComponent<AppleFall>();
                GameObject.Destroy(apple_fall);
                eat_apple_time = 0;
            }
        }
        /// <summary>
        /// Calling this again during a run redirects the deer, because apple_position is simply
        /// overwritten.
        /// </summary>
        public void DeerMoveStart(Vector3 _apple_position, GameObject _apple, GameObject _apple_fall)
        {
            apple_position = _apple_position;
            apple = _apple;
            apple_fall = _apple_fall;
            isMove = true;
        }
        private void DeerRandomMove()
        {
            // Coming within 1 unit of the target counts as arrival.
            if (Vector3.Distance(_deer.position, dir) >= 1f)
            {
                // Non-kinematic while walking, so the deer collides under physics. On arrival it
                // becomes kinematic with a trigger collider, so it stays put and other bodies pass
                // through it.
                deer_rigidbody.isKinematic = false; 
                deer_boxColler.isTrigger = false;
                move_end = false;
                Vector3 direction = (dir - _deer.position);
                _deer.Translate(direction.normalized * Time.deltaTime * move_speed, Space.World);
                float angle = Vector3.Angle(_deer.forward, direction);
                float side = Vector3.Cross(_deer.forward, direction).y >= 0 ? 1 : -1;
                _deer.Rotate(_deer.transform.up, angle * Time.deltaTime * 10*0.5f * side, Space.World);
            }
            else
            {
                move_end = true;
            }
            if (move_end)
            {
                // This runs on every frame the deer stays at its target, because Update keeps
                // calling DeerRandomMove while isWalk is true.
                deer_animator.Play("idle");
                move_end = false;
                deer_rigidbody.isKinematic = true;
                deer_boxColler.isTrigger = true;
            }
        }

        /// <summary>
        /// An even coin flip. Heads idles. Tails walks and plays run, and only when coming from
        /// idle does it draw a fresh target.
        /// </summary>
        private void ChangeState()
        {
            bool isRandomMove = UnityEngine.Random.Range(0, 2) == 0;

            if (isRandomMove)
            {
                isWalk = false;
                deer_animator.Play("idle");
            }
            else
            {
                if (!isWalk)
                {
                    dir = new Vector3(moving_range_v3.x + UnityEngine.Random.Range(-5, 5), _deer.position.y, moving_range_v3.z + UnityEngine.Random.Range(-5, 5));

                    deer_animator.Play("run");
                }
                else
                {

                    deer_animator.Play("run");

                }
                isWalk = true;
            }

            time = 0;
        }
       
       
    }
}
