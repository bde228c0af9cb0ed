/*
 * Ties one networked model at a time to this spot and lets the user switch, scale and pause it.
 * Start spawns a hidden model-selector panel, attaches any ModelHandler already in the scene and
 * listens for core events, so models created or destroyed later are attached or released through
 * AttachModel and DeteachCurModel. CreateModel destroys the current model and sends a MODEL
 * request with no response callback, so a new model is attached only through a MODEL_CREATED
 * event. On platform value 1, Update reads controller buttons while a laser points at this object
 * or its model.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Message;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using Hotfix.Core;
using Hotfix.Custom.UI;
using UnityEngine;

namespace Hotfix.Custom
{
    class ModelPlayer : XRBehaviour
    {
        /// <summary>
        /// The model that is currently attached, or null when there is none. The trigger collider
        /// is enabled only while this is null.
        /// </summary>
        NetworkObject curModelObject;
        /// <summary>
        /// The laser grab component added to the current model on platform value 1. Its onCatch and
        /// onScale events feed OnModelCatch and OnModelScale.
        /// </summary>
        LaserStretchableWithCallback curLaserStretchableWithCallback;
        ModelSelector modelSelector;
        /// <summary>
        /// Set at the end of Start, so OnDestroy removes the listener only after Start has added
        /// it.
        /// </summary>
        private bool inited;

        public override void Start()
        {
            // Needs a prefab named ModelSelector under a Resources folder. If it is missing, Load
            // returns null and Instantiate throws.
            GameObject modelSelectorInst = GameObject.Instantiate(Resources.Load<GameObject>("ModelSelector"));
            modelSelector = modelSelectorInst.GetComponent<XRBehaviourUnity>().transform.GetXRComponent<ModelSelector>();
            modelSelector.SetModelPlayer(this);
            // The selector stays hidden until a button release in Update toggles it.
            modelSelector.BaseMono.gameObject.SetActive(false);
            // Picks up a model that existed before the event listener was registered. Only the
            // first ModelHandler found is considered.
            ModelHandler modelHandler = GameObject.FindObjectOfType<ModelHandler>();
            if(modelHandler != null)
            {
                var networkObject = modelHandler.GetComponent<NetworkObject>();
                if(networkObject != null)
                {
                    AttachModel(networkObject);
                }
            }
            MessageDispatcher.AddListener(global::Baidu.VR.Zion.Global.Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
            inited = true;
        }

        public override void OnDestroy()
        {
            if (inited == false)
                return;
            MessageDispatcher.RemoveListener(global::Baidu.VR.Zion.Global.Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
        }

        public void OnCoreEvent(IMessage rMessage)
        {
            // The message data must be a CoreEvent, or the cast throws InvalidCastException. The
            // event type is matched against the enum names as strings.
            var evntType = (CoreEvent)rMessage.Data;
            if (evntType.type == CoreEventType.MODEL_CREATED.ToString())
            {
                OnModelCreated((ModelHandler)evntType.data);
            }
            else if (evntType.type == CoreEventType.MODEL_DESTROY.ToString())
            {
                OnModelDestroy((ModelHandler)evntType.data);
            }
        }

        void OnModelCreated(ModelHandler modelHandler)
        {
            if(modelHandler != null)
            {
                var networkObject = modelHandler.GetComponent<NetworkObject>();
                if (networkObject != null)
                {
                    AttachModel(networkObject);
                }
            }
        }

        void OnModelDestroy(ModelHandler modelHandler)
        {
            if (modelHandler != null)
            {
                var networkObject = modelHandler.GetComponent<NetworkObject>();
                if (networkObject != null)
                {
                    // Releases the model only if it is the one attached here. The destruction of
                    // any other model is ignored.
                    if(networkObject == curModelObject)
                        DeteachCurModel();
                }
            }
        }

        /// <summary>
        /// index becomes the static id of the model to create. curModelObject is not cleared here;
        /// it is cleared only through DeteachCurModel.
        /// </summary>
        public void CreateModel(int index)
        {
            if(curModelObject != null)
            {
                curModelObject.DestorySelf();
            }
            CreateObject createObject = new CreateObject();
            createObject.staticid = (uint)index;
            // The new model is parented to this object and placed at its world position and
            // rotation.
            createObject.parent = BaseMono.transform;
            createObject.position = BaseMono.transform.position;
            createObject.rotation = BaseMono.transform.eulerAngles;
            createObject.response = null;
            MessageDispatcher.SendMessageData(global::Baidu.VR.Zion.Global.Message.Type.MODEL.ToString(), createObject, 0);
        }

        void DeteachCurModel()
        {
            if(curModelObject != null)
            {
                // The callbacks are hooked up only on platform value 1, so only then are they
                // removed.
                if (DllMain.curPlatform == 1)
                {
                    if (curLaserStretchableWithCallback != null)
                    {
                        curLaserStretchableWithCallback.onCatch -= OnModelCatch;
                        curLaserStretchableWithCallback.onScale -= OnModelScale;
                    }
                }
                curModelObject = null;
                BaseMono.GetComponent<Collider>().enabled = true;
            }
        }

        void AttachModel(NetworkObject networkObject)
        {
            // Releasing first keeps a single model attached and unhooks the previous model's
            // callbacks before the new one is stored.
            DeteachCurModel();
            curModelObject = networkObject;
            BaseMono.GetComponent<Collider>().enabled = false;
            if (DllMain.curPlatform == 1)
            {
                // The component is added only when the model lacks one, so two are never stacked
                // on the same model.
                if (curModelObject.gameObject.GetComponent<LaserStretchableWithCallback>() == null)
                {
                    curLaserStretchableWithCallback = curModelObject.gameObject.AddComponent<LaserStretchableWithCallback>();
                    curLaserStretchableWithCallback.onCatch += OnModelCatch;
                    curLaserStretchableWithCallback.onScale += OnModelScale;
                }
            }
        }

        private void OnModelScale(float scale)
        {
            if (curModelObject != null)
            {
                curModelObject.LocalScale = scale;
            }
        }

        private void OnModelCatch()
        {
            if (curModelObject != null)
            {
                // Grabbing a model that this client does not own calls SetOwner(null). A model it
                // already owns is left unchanged.
                if (!curModelObject.IsOwner)
                {
                    curModelObject.SetOwner(null);
                }
            }
        }

        public override void Update()
        {
            if (DllMain.curPlatform == 1)
            {
                // Releasing the left trigger or PIN_A while the left laser hits this player or its
                // model toggles the selector, and so do the right-hand buttons with the right
                // laser. Because && binds tighter than ||, each hand's buttons pair only with that
                // hand's laser.
                if ((MotionController.Instance.GetButtonUp(KeyEnums.TRIGGER) || MotionController.Instance.GetButtonUp(KeyEnums.PIN_A)) &&
                (Baidu.VR.Player.Instance.leftHand !=null && 
                Baidu.VR.Player.Instance.leftHand.LaserPointer.CurHitObject != null && CheckHoverModelPlayer(Baidu.VR.Player.Instance.leftHand.LaserPointer.CurHitObject.transform)) ||
                (MotionController.Instance.GetButtonUp(KeyEnums.TRIGGER_R) || MotionController.Instance.GetButtonUp(KeyEnums.PIN_C)) &&
                (Baidu.VR.Player.Instance.rightHand !=null && 
                Baidu.VR.Player.Instance.rightHand.LaserPointer.CurHitObject != null && CheckHoverModelPlayer(Baidu.VR.Player.Instance.rightHand.LaserPointer.CurHitObject.transform))
                )
                {
                    // When opening, the selector goes to the head position plus twice the
                    // horizontal part of the head's forward, which is not renormalised. For
                    // example, a head at (0,1.6,0) looking along (0,-0.5,0.87) places it at
                    // (0,1.6,1.74), so looking down brings it closer.
                    if (!modelSelector.BaseMono.gameObject.activeSelf)
                    {
                        var forward = new Vector3(Baidu.VR.Player.Instance.hmdTransform.forward.x, 0, Baidu.VR.Player.Instance.hmdTransform.forward.z);
                        var pos = Baidu.VR.Player.Instance.hmdTransform.position + forward * 2;
                        modelSelector.BaseMono.gameObject.transform.position = pos;
                        modelSelector.BaseMono.gameObject.transform.forward = forward;
                    }
                    modelSelector.BaseMono.gameObject.SetActive(!modelSelector.BaseMono.gameObject.activeSelf);
                }

                if (curModelObject != null)
                {
                    // BUTTON_F with the left laser, or BUTTON_G with the right, on this player or
                    // its model, toggles play and pause. This applies only when the model is a
                    // NetworkAnimator; other models ignore it.
                    if ((MotionController.Instance.GetButtonUp(KeyEnums.BUTTON_F) && 
                     Baidu.VR.Player.Instance.leftHand != null &&
                    Baidu.VR.Player.Instance.leftHand.LaserPointer.CurHitObject != null && CheckHoverModelPlayer(Baidu.VR.Player.Instance.leftHand.LaserPointer.CurHitObject.transform)) ||
                    (MotionController.Instance.GetButtonUp(KeyEnums.BUTTON_G) && 
                    Baidu.VR.Player.Instance.rightHand != null &&
                    Baidu.VR.Player.Instance.rightHand.LaserPointer.CurHitObject != null && CheckHoverModelPlayer(Baidu.VR.Player.Instance.rightHand.LaserPointer.CurHitObject.transform)))
                    {
                        var networkAnimator = curModelObject as NetworkAnimator;
                        if(networkAnimator != null)
                        {
                            if (networkAnimator.Playing)
                                networkAnimator.Pause();
                            else
                                networkAnimator.Resume();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when trans carries this ModelPlayer or is the current model's own object. A
        /// child object of the model does not match the second test.
        /// </summary>
        public bool CheckHoverModelPlayer(Transform trans)
        {
            if (trans == null) return false;
            var modelPlayer = trans.GetXRComponent<ModelPlayer>();
            if(modelPlayer == this)
            {
                return true;
            }
            if(curModelObject != null && trans.gameObject == curModelObject.gameObject)
            {
                return true;
            }
            return false;
        }
    }
}
