/*
 * Three wandering behaviours for animals, each reading its speed from BaseMono.OtherData in Start
 * and steering toward a random target point. AnimalAI keeps its height and wanders on the
 * horizontal plane. MarineAnimalAI picks an absolute world height for each target. Both flip a
 * coin every three seconds between idling and walking. FlyingAnimalAI never idles: when it reaches
 * a target it picks the next one, including a new height.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

namespace Hotfix.Standard.BigWorld.AnimalAI
{
	public class AnimalAI : XRBehaviour
    {
        public float move_speed = 1f;
        public Vector3 dir;
        public int index;
        /// <summary>
        /// Seconds since the last state change. Once it passes 3, Update calls ChangeState, which
        /// resets it to 0.
        /// </summary>
        private float time;
        public bool isWalk;
        private Transform animal;
        private Animator animal_animator;

        public override void Start()
        {
            base.Start();
            animal = BaseMono.transform;
            // OtherData must hold a float string such as "1.5". float.Parse throws on anything
            // else, and Start then stops before the animator and target are set.
            move_speed = float.Parse(BaseMono.OtherData);
            animal_animator = animal.GetComponent<Animator>();
            // With int arguments, Range excludes the upper bound, so the target lies -5 to 4 units
            // from the start on x and z at the same height. For example, from (10, 0, 20) the
            // target falls between (5, 0, 15) and (14, 0, 24).
            dir = new Vector3(animal.position.x + UnityEngine.Random.Range(-5, 5), animal.position.y, animal.position.z + UnityEngine.Random.Range(-5, 5));
            animal_animator.Play("run");
            time = 0;
            isWalk = true;
        }

        public override void Update()
        {
            base.Update();
            time += Time.deltaTime;
            if (time > 3)
            {
                // ChangeState runs before the walk check, so a flip to idle takes effect in the
                // same frame.
                ChangeState();
            }
            if (isWalk)
            {
                DeerRandomMove();
            }
            else
            {
                animal_animator.StopPlayback();
                animal_animator.Play("idle");
            }
        }

        private void DeerRandomMove()
        {
            // Coming within 1 unit counts as arrival, and the animal then idles on the spot.
            // ChangeState keeps the current target while isWalk stays true, so a new point is
            // drawn only after an idle flip.
            if (Vector3.Distance(animal.position, dir) >= 1f)
            {
                //run
                animal_animator.Play("run");
                Vector3 direction = (dir - animal.position);
                // Movement uses deltaTime from Update, so speed per frame follows the actual
                // frame time.
                animal.Translate(direction.normalized * Time.deltaTime * move_speed, Space.World);
                // Vector3.Angle returns 0 to 180 with no sign. The y of the cross product supplies
                // the sign: it is positive when the target lies to the right, which makes Rotate
                // turn clockwise as seen from above.
                float angle = Vector3.Angle(animal.forward, direction);
                float side = Vector3.Cross(animal.forward, direction).y >= 0 ? 1 : -1;
                // The turn rate is 5 times the remaining angle per second, signed toward the
                // target.
                animal.Rotate(animal.up, angle * Time.deltaTime * 5 * side, Space.World);
            }
            else
            {
                animal_animator.StopPlayback();
                animal_animator.Play("idle");
            }
        }

        private void ChangeState()
        {
            // Range(0, 2) yields 0 or 1, so idle and walk are equally likely at every three-second
            // check.
            bool isRandomMove = UnityEngine.Random.Range(0, 2) == 0;

            if (isRandomMove)
            {
                isWalk = false;
            }
            else
            {
                // Keeping dir while already walking lets the animal finish its current leg instead
                // of turning toward a fresh point.
                if (!isWalk)
                {
                    dir = new Vector3(animal.position.x + UnityEngine.Random.Range(-5, 5), animal.position.y, animal.position.z + UnityEngine.Random.Range(-5, 5));
                }
                isWalk = true;
            }

            time = 0;
        }
    }

    /// <summary>
    /// Update calls only the movement step, so this animal moves continuously and never switches to
    /// idle.
    /// </summary>
    public class FlyingAnimalAI : XRBehaviour
    {
        public float move_speed = 1f;
        public Vector3 dir;
        public int index;
        private float time;
        public bool isWalk;
        private Transform animal;
        private Animator animal_animator;

        public override void Start()
        {
            base.Start();
            animal = BaseMono.transform;
            move_speed = float.Parse(BaseMono.OtherData);
            animal_animator = animal.GetComponent<Animator>();
            // The first target's height is 0 to 14 above the current position. Targets drawn later
            // on arrival use absolute heights instead.
            dir = new Vector3(animal.position.x + UnityEngine.Random.Range(-10, 10), animal.position.y + UnityEngine.Random.Range(0, 15), animal.position.z + UnityEngine.Random.Range(-10, 10));
            animal_animator.Play("run");
            time = 0;
            isWalk = true;
        }

        public override void Update()
        {
            base.Update();
            DeerRandomMove();
        }

        private void DeerRandomMove()
        {
            if (Vector3.Distance(animal.position, dir) >= 1f)
            {
                //run
                animal_animator.Play("run");
                Vector3 direction = (dir - animal.position);
                animal.Translate(direction.normalized * Time.deltaTime * move_speed, Space.World);
                float angle = Vector3.Angle(animal.forward, direction);
                float side = Vector3.Cross(animal.forward, direction).y >= 0 ? 1 : -1;
                // Rotation is only around the animal's up axis, so its pitch never changes.
                // Climbing and descending come from Translate alone.
                animal.Rotate(animal.up, angle * Time.deltaTime * 5 * side, Space.World);
            }
            else
            {
                // x and z are offsets of -10 to 9 from the current spot, but y is an absolute
                // world height from 0 to 14, not an offset.
                dir = new Vector3(animal.position.x + UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(0, 15), animal.position.z + UnityEngine.Random.Range(-10, 10));
            }
        }

        private void ChangeState()
        {
            bool isRandomMove = UnityEngine.Random.Range(0, 0) == 0;

            if (isRandomMove)
            {
                isWalk = false;
            }
            else
            {
                if (!isWalk)
                {
                    dir = new Vector3(animal.position.x + UnityEngine.Random.Range(-10, 10), animal.position.y + UnityEngine.Random.Range(-10, 10), animal.position.z + UnityEngine.Random.Range(-10, 10));
                }

                isWalk = true;
            }

            time = 0;
        }
    }

    /// <summary>
    /// Uses the same three-second idle/walk coin flip as AnimalAI. Each target takes an absolute
    /// world y from -5 to 4 instead of keeping the current height.
    /// </summary>
    public class MarineAnimalAI : XRBehaviour
    {
        public float move_speed = 1f;
        public Vector3 dir;
        public int index;
        private float time;
        public bool isWalk;
        private Transform animal;
        private Animator animal_animator;

        public override void Start()
        {
            base.Start();
            animal = BaseMono.transform;
            move_speed = float.Parse(BaseMono.OtherData);
            animal_animator = animal.GetComponent<Animator>();
            dir = new Vector3(animal.position.x + UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-5, 5), animal.position.z + UnityEngine.Random.Range(-5, 5));
            animal_animator.Play("run");
            time = 0;
            isWalk = true;
        }

        public override void Update()
        {
            base.Update();
            time += Time.deltaTime;
            if (time > 3)
            {
                ChangeState();
            }
            if (isWalk)
            {
                DeerRandomMove();
            }
            else
            {
                animal_animator.StopPlayback();
                animal_animator.Play("idle");
            }
        }

        private void DeerRandomMove()
        {
            if (Vector3.Distance(animal.position, dir) >= 1f)
            {
                //run
                animal_animator.Play("run");
                Vector3 direction = (dir - animal.position);
                animal.Translate(direction.normalized * Time.deltaTime * move_speed, Space.World);
                float angle = Vector3.Angle(animal.forward, direction);
                float side = Vector3.Cross(animal.forward, direction).y >= 0 ? 1 : -1;
                animal.Rotate(animal.up, angle * Time.deltaTime * 5 * side, Space.World);
            }
            else
            {
                animal_animator.StopPlayback();
                animal_animator.Play("idle");
            }
        }

        private void ChangeState()
        {
            bool isRandomMove = UnityEngine.Random.Range(0, 2) == 0;

            if (isRandomMove)
            {
                isWalk = false;
            }
            else
            {
                if (!isWalk)
                {
                    // A new target is drawn only when coming from idle, with the height again
                    // absolute rather than relative to the animal.
                    dir = new Vector3(animal.position.x + UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-5, 5), animal.position.z + UnityEngine.Random.Range(-5, 5));
                }

                isWalk = true;
            }

            time = 0;
        }
    }
}
