/*
 * Caches one instantiated avatar model per style and gender resource path, loading each path from
 * Resources asynchronously and only once while a load is pending. Callers that ask during a load
 * queue their callbacks under that path, and the callbacks all run when the load completes. A
 * separate self style and gender is recorded, and the self model is resolved lazily from the
 * cache. Clearing the cache can spare the self model.
 */
using System;
using System.Collections.Generic;
using Hotfix.Core;
using UnityEngine;

namespace Hotfix.Standard
{
    public class AvatarModelManager
    {
        /// <summary>
        /// Keyed by the path from GetModelName; an entry appears only after its load completes.
        /// </summary>
        private Dictionary<string, AvatarModel> cachedAvatarModels = new Dictionary<string, AvatarModel>();

        /// <summary>
        /// A key here means a load for that path is in flight; its list may contain null callbacks.
        /// </summary>
        private Dictionary<string, List<Action<AvatarModel>>> cachedCallbacks = new Dictionary<string, List<Action<AvatarModel>>>();

        /// <summary>
        /// Reset by MarkAsSelfModel and refilled lazily by GetSelfHighAvatarModel.
        /// </summary>
        private AvatarModel cachedSelfAvatarModel;

        private AvatarStyle selfAvatarStyle;

        private AvatarGender selfAvatarGender;

        public AvatarModelManager()
        {
        }

        #region Singleton

        private static AvatarModelManager _instance;

        public static AvatarModelManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AvatarModelManager();
                }

                return _instance;
            }
        }

        public AvatarModel GetSelfHighAvatarModel()
        {
            // Returns null until the self model's load has finished; once found it stays cached
            // until the self choice changes or the cache is destroyed.
            if (cachedSelfAvatarModel == null)
            {
                AvatarModel model = null;
                string modelName = GetModelName(selfAvatarStyle, selfAvatarGender);
                if (cachedAvatarModels.TryGetValue(modelName, out model))
                {
                    cachedSelfAvatarModel = model;
                }
            }

            return cachedSelfAvatarModel;
        }

        #endregion

        public AvatarStyle GetSelfAvatarStyle()
        {
            return selfAvatarStyle;
        }

        public AvatarGender GetSelfAvatarGender()
        {
            return selfAvatarGender;
        }

        public ulong GetSelfAvatarStaticId()
        {
            // Inverse of GetModelName(int): style 3 with gender 1 gives 3 * 2 + 1 = 7.
            return (ulong)((int)selfAvatarStyle * 2 + (int)selfAvatarGender);
        }

        public AvatarModel GetHighAvatarModel(AvatarStyle style, AvatarGender gender)
        {
            string modelName = GetModelName(style, gender);
            AvatarModel model = null;
            cachedAvatarModels.TryGetValue(modelName, out model);
            return model;
        }

        public void CreateHighAvatarModelAsync(AvatarStyle style, AvatarGender gender, bool isSelfAvatar = true,
            Action<AvatarModel> callback = null)
        {
            string modelName = GetModelName(style, gender);
            // The self choice is updated before the cache check, so it changes even when the model
            // is already loaded.
            if (isSelfAvatar)
            {
                MarkAsSelfModel(style, gender);
            }

            AvatarModel model = null;
            if (cachedAvatarModels.TryGetValue(modelName, out model))
            {
                callback?.Invoke(model);
                return;
            }

            List<Action<AvatarModel>> actionList = null;
            // A pending load already exists, so the callback only waits for it and no second load
            // starts.
            if (cachedCallbacks.TryGetValue(modelName, out actionList))
            {
                actionList.Add(callback);
            }
            else
            {
                actionList = new List<Action<AvatarModel>>();
                if (callback != null)
                {
                    actionList.Add(callback);
                }

                cachedCallbacks.Add(modelName, actionList);
                Resources.LoadAsync<GameObject>(modelName).completed += (ao) =>
                {
                    // The instance survives scene loads and stays hidden, and it is cached before
                    // callbacks run so they and later lookups can find it.
                    GameObject gameObject = UnityEngine.Object.Instantiate(((ResourceRequest)ao).asset) as GameObject;
                    GameObject.DontDestroyOnLoad(gameObject);
                    var model1 = gameObject.GetXRComponent<AvatarModel>();
                    cachedAvatarModels.Add(modelName, model1);
                    gameObject.SetActive(false);
                    if (cachedCallbacks.TryGetValue(modelName, out List<Action<AvatarModel>> callbackList))
                    {
                        for (int i = 0; i < callbackList.Count; i++)
                        {
                            callbackList[i]?.Invoke(model1);
                        }

                        // Later requests for this path now hit the cache instead of queuing.
                        cachedCallbacks.Remove(modelName);
                    }
                };
            }
        }


        public void MarkAsSelfModel(AvatarStyle style, AvatarGender gender)
        {
            selfAvatarStyle = style;
            selfAvatarGender = gender;
            cachedSelfAvatarModel = null;
            UnityEngine.Debug.Log($"cur style {style}, gender {gender}");
        }

        public void DestroyCachedAvatarModel(bool includeSelfModel = true)
        {
            // Refreshes the self reference so that a self model which has finished loading is
            // recognised and kept when includeSelfModel is false.
            GetSelfHighAvatarModel();
            List<string> needRemoveList = new List<string>();
            foreach (var pair in cachedAvatarModels)
            {
                if (includeSelfModel || pair.Value != cachedSelfAvatarModel)
                {
                    needRemoveList.Add(pair.Key);
                    UnityEngine.Object.Destroy(pair.Value.BaseMono.gameObject);
                }
            }

            // Keys are removed after the loop because the dictionary cannot change while it is
            // being enumerated.
            foreach (string removeKey in needRemoveList)
            {
                cachedAvatarModels.Remove(removeKey);
            }

            if (includeSelfModel)
                cachedSelfAvatarModel = null;
        }

        public static string GetModelName(int staticId)
        {
            // For example, 7 gives style index 3 and gender value 1.
            int styleIndex = staticId / 2;
            AvatarGender modelGender = (AvatarGender)(staticId % 2);
            return GetModelName((AvatarStyle)styleIndex, modelGender);
        }

        public static string GetModelName(AvatarStyle style, AvatarGender gender)
        {
            // The style name loses its "Style_" prefix before forming the Resources path.
            return $"Model/{gender.ToString()}_{style.ToString().Replace("Style_", "")}_20k";
        }
    }
}
