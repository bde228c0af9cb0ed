/*
 * Aims this transform as a laser from the mouse position, from one tracked touch, or straight
 * ahead along its parent. It then places and scales a pointer object at the current hit or at a
 * default distance. Awake resolves the pointer object and the head camera. Start adds or reuses a
 * Camera and a PhysicsRaycaster on this GameObject, and OnEnable/OnDisable register the component
 * with LaserPointerProvider. The hit fields are public and are not written in this file, so
 * whatever raycasts must fill curHit before calling UpdatePointer. Ray enabling is
 * reference-counted through AddRayRef/ReleaseRayRef.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Baidu.VR
{
    public class LaserPointer : MonoBehaviour
    {
        public Teleport.GazeType gazeType = Teleport.GazeType.Mouse;

        /// <summary>
        /// Finger ID handed to TouchEventModule in Touch mode, so only the touch with this fingerId
        /// steers this pointer.
        /// </summary>
        [SerializeField]
        int id = 0;

        /// <summary>
        /// Counter changed by AddRayRef/ReleaseRayRef; a serialized value above zero forces
        /// enableRay on in Start.
        /// </summary>
        [SerializeField]
        int rayRefCount = 0;
        /// <summary>
        /// Prefers the component on the assigned pointer object; without one it searches this
        /// object and its children, so it may return null.
        /// </summary>
        public PointerEvent pointerEvent
        {
            get 
            {
                if(pointer)
                {
					return pointer.GetComponent<PointerEvent>();
                }
                return GetComponentInChildren<PointerEvent>();

            }
        }

        public float hoverTime { get; set; }
        public bool reticleClicked { get; set; }
        public GameObject interactivePointer { get; set; }
        public bool enableRay = true;
        /// <summary>
        /// Extra distance past the hit point, measured along the line from this transform, at which
        /// the pointer is placed.
        /// </summary>
        public float pointerDistance = 0.03f;
        public float pointerMinScale = 1f;
        public float pointerScaleCoefficient = 0.5f;
        /// <summary>
        /// Local forward distance used for the pointer when there is no hit or the hit is at or
        /// beyond distMax.
        /// </summary>
        public float distDefault = 7;
        public float distMax = 20;
        /// <summary>
        /// -1 selects every layer; it is copied into the PhysicsRaycaster only once, in Start.
        /// </summary>
        public LayerMask layerMask = -1;

        [HideInInspector]
        public bool showRay = true;
        public GameObject pointer;
        public GameObject pointerPrefab;
        public Camera head;
        [HideInInspector]
        public Vector2 ScreenCenterPosition { get; set; }
        [HideInInspector]
        public Vector2 LaserScreenPosition { get; set; }
        public bool raycastEnable { get; protected set; }
        [HideInInspector]
        public bool rayPointerInLocked = false;

        [HideInInspector]
        public RaycastResult curHit;
        [HideInInspector]
        public GameObject curHitObject;
        [HideInInspector]
        public RaycastResult preHit;
        [HideInInspector]
        public GameObject preHitObject;
        [HideInInspector]
        public List<RaycastResult> raycast_results = new List<RaycastResult>();
        [HideInInspector]
        public float predist;

        [HideInInspector]
        public Vector3 pointerBaseScale;
        [HideInInspector]
        public Camera eventCamera;
        [HideInInspector]
        public PhysicsRaycaster physicsRaycaster;
        [HideInInspector]
        public PointerEventData pointerData;

        public void Awake()
        {
            // A prefab is instantiated as a child only when no pointer is assigned; otherwise an
            // existing PointerEvent's object is adopted.
            if (pointer == null && pointerPrefab)
            {
                pointer = Instantiate(pointerPrefab, transform);
            }
            else if (pointer == null && pointerEvent)
            {
                pointer = pointerEvent.gameObject;
            }

            if (pointer)
            {
                // Captured once so UpdatePointer can scale from it each frame instead of
                // compounding its own output.
                pointerBaseScale = pointer.transform.localScale;
            }
           
            if (head == null)
			{
				// GetComponentInParent also checks this object itself.
				head = GetComponentInParent<Camera>();
            }
        }

        public void Start()
        {
            CreateEventCamera();
            CreatePhysicsRaycaster();

            // Lets a positive serialized ref count override an inspector value of enableRay =
            // false.
            if(rayRefCount > 0)
            {
                enableRay = true;
            }
        }

		private void OnEnable()
		{
            LaserPointerProvider.AddLaserPointer(this);
		}

		private void OnDisable()
		{
            LaserPointerProvider.RemoveLaserPointer(this);
		}

		private void CreateEventCamera()
        {
            // An existing Camera is reused as it is; an added one is disabled so it renders
            // nothing. Its far clip plane, set to distMax, bounds how far the PhysicsRaycaster
            // casts.
            eventCamera = GetComponent<Camera>();
            if (eventCamera == null)
            {
                eventCamera = gameObject.AddComponent<Camera>();
                eventCamera.enabled = false;
            }
            eventCamera.farClipPlane = distMax;
        }

        private void CreatePhysicsRaycaster()
        {
            physicsRaycaster = gameObject.GetComponent<PhysicsRaycaster>();
            if (physicsRaycaster == null)
            {
                physicsRaycaster = gameObject.AddComponent<PhysicsRaycaster>();
            }
            physicsRaycaster.eventMask = layerMask;
        }

        public virtual void UpdateLaserTransform()
        {
            if (eventCamera == null)
            {
                ScreenCenterPosition = 0.5f * new Vector2(Screen.width, Screen.height);
            }
            else
            {
                ScreenCenterPosition = 0.5f * new Vector2(eventCamera.pixelWidth, eventCamera.pixelHeight);
            }

            if (gazeType == Teleport.GazeType.Mouse && head != null)
            {
                // Maps the pixel onto the z = 1 plane in front of the head. Example: 1920x1080 at
                // 60° FOV with the mouse at (1920, 540) gives delta (960, 0), ratio 0.889,
                // fovHeight 1.155 and direction (1.026, 0, 1), which is exactly the screen's right
                // edge. The rotation is local, so it matches the pixel only when the parent's
                // frame matches the head camera's.
                var mousePosition = (Vector2)Input.mousePosition;

                var displayCenter = new Vector2(head.pixelWidth, head.pixelHeight);
                var deltaPos = mousePosition - displayCenter / 2;
                var ratio = deltaPos / head.pixelHeight;
                var fovHeight = Mathf.Tan(0.5f * Mathf.Deg2Rad * head.fieldOfView) * 2;
                var viewportPo = new Vector3(ratio.x * fovHeight, ratio.y * fovHeight, 1f);
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.LookRotation(viewportPo);
                raycastEnable = true;

                LaserScreenPosition = mousePosition;
            }
            else if(gazeType == Teleport.GazeType.Touch && head != null)
            {
                // The module is a shared singleton, so the finger ID must be set right before
                // reading CurrentTouch.
                Singleton<TouchEventModule>.Instance.SetTouchID(id);
                var touchOpt = Singleton<TouchEventModule>.Instance.CurrentTouch;

                if(touchOpt.HasValue)
                {
                    var touch = touchOpt.Value;

                    // On an Ended or Canceled touch the previous aim is kept, and the release is
                    // still raycast along it this frame.
                    if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                    {
                        var touchPosition = (Vector2)touch.position;

                        var displayCenter = new Vector2(head.pixelWidth, head.pixelHeight);
                        var deltaPos = touchPosition - displayCenter / 2;
                        var ratio = deltaPos / head.pixelHeight;
                        var fovHeight = Mathf.Tan(0.5f * Mathf.Deg2Rad * head.fieldOfView) * 2;
                        var viewportPo = new Vector3(ratio.x * fovHeight, ratio.y * fovHeight, 1f);
                        transform.localPosition = Vector3.zero;
                        transform.localRotation = Quaternion.LookRotation(viewportPo);
                    }
                    
                    raycastEnable = true;

                    LaserScreenPosition = touch.position;

                }
                else
                {
                    // No touch for this finger turns raycasting off, and UpdatePointer then hides
                    // the pointer.
                    raycastEnable = false;
                }
            }
            else
            {
                // Any other gaze type, or no head camera, points the laser along the parent's
                // forward.
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
                raycastEnable = true;
            }
        }

        public virtual void UpdatePointer(bool bHit)
        {
            if (pointer)
            {
                pointer.SetActive(raycastEnable);
            }

            // bHit comes from the caller; predist keeps the last hit distance through frames with
            // no hit.
            if (bHit && curHit.distance < distMax)
            {
                predist = curHit.distance;
                if (pointer)
                {
					// Converts to this transform's local space, which matches the pointer's
					// localPosition only when the pointer is a child of this transform, as it is
					// when instantiated from pointerPrefab.
					pointer.transform.localPosition = transform.InverseTransformPoint(curHit.worldPosition + (curHit.worldPosition - transform.position).normalized * pointerDistance);

                }
            }
            else
            {
				if (pointer)
				{
					pointer.transform.localPosition = Vector3.forward * distDefault;
				}
            }

            if (pointer && head)
			{
				var headDist = Vector3.Distance(pointer.transform.position, head.transform.position);
                // Grows the pointer with distance so its apparent size holds. Example: at 60° FOV
                // tan30/tan60 is 0.333; at 7 m with coefficient 0.5 this gives 1.167, while at 3 m
                // it gives 0.5 and is clamped up to pointerMinScale.
                float sizeScale = Mathf.Tan(0.5f * Mathf.Deg2Rad * head.fieldOfView) / Mathf.Tan(60 * Mathf.Deg2Rad) * headDist * pointerScaleCoefficient;
                sizeScale = Mathf.Clamp(sizeScale, pointerMinScale, float.MaxValue);
                pointer.transform.localScale = pointerBaseScale * sizeScale;
            }
        }

        public virtual bool EnableRay
        {
            get
            {
                return enableRay;
            }
            set
            {
                enableRay = value;
            }
        }

        public virtual bool ShowRay
        {
            get
            {
                return showRay;
            }
            set
            {
                showRay = value;
            }
        }


        /// <summary>
        /// Sets the local flag and forwards to the provider's onLock callback; UnLock only clears
        /// the flag and notifies no one.
        /// </summary>
        public virtual void Lock(GameObject targetObject = null)
        {
            rayPointerInLocked = true;
           LaserPointerProvider.Lock(this, targetObject);
        }

        public virtual bool IsLocked()
        {
            return rayPointerInLocked;
        }

        public virtual void UnLock()
        {
            rayPointerInLocked = false;
        }

        /// <summary>
        /// Any increment that leaves the count positive re-enables the ray.
        /// </summary>
        public void AddRayRef()
        {
            rayRefCount++;
            if(rayRefCount > 0)
            {
                enableRay = true;
            }
        }

        public void ReleaseRayRef()
        {
            // Disables only when the count lands exactly on zero; releasing further makes it
            // negative, and adds must then climb back above zero before the ray is re-enabled.
            rayRefCount--;
            if(rayRefCount == 0)
            {
                enableRay = false;
            }
        }

        public bool IsHit
        {
            // Tests curHitObject, not curHit, so the two must be kept in step by whoever writes
            // them.
            get { return CurHitObject != null; }
        }
        public RaycastResult CurHit
        {
            get
            {
                return curHit;
            }
        }
        public GameObject CurHitObject
        {
            get
            {
                return curHitObject;
            }
        }

        public RaycastResult PreHit
        {
            get
            {
                return preHit;
            }
        }

        public GameObject PreHitObject
        {
            get
            {
                return preHitObject;
            }
        }
    }
}
