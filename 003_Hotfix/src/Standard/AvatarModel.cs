/*
 * Drives one avatar model's appearance. On first use it loads the character editor config into
 * static tables shared by all instances: skin colours, part items and default face-bone data, each
 * grouped by config key. Equipment is held as a map from part-type name to item id.
 * SetAvatarPartId writes that map and calls ShowEquipmentPart, which does one of three things:
 * moves face bones through FigureObject, tints the collected skin materials, or toggles child
 * objects under the part's root transform. Face data resets every face bone to its default and
 * applies pinch data, and equipment is re-applied after it so face-part items land on top. Awake
 * must run first, because it fills the roots, staticId and the static tables that every other
 * method reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using ALLATRO.Nuwa;
using LitJson;
using Hotfix;
using Hotfix.Standard;
using Hotfix.Standard.Core;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard
{
    /// <summary>
    /// Hotfix behaviour bound to a BaseMono whose OtherData and ExtralDatas describe the model
    /// hierarchy. An optional camera and light let the model render into its own RenderTexture.
    /// </summary>
    public class AvatarModel : XRBehaviour
    {
        /// <summary>
        /// These static tables are filled once per process by InitDatas and shared by every
        /// AvatarModel. The outer key is the config key that each instance indexes with its
        /// staticId.
        /// </summary>
        private static Dictionary<int, Dictionary<int, Color>> allColorData = null;
        private static Dictionary<int, List<int>> allColorId = null;
        private static Dictionary<int, Dictionary<AvatarPartType, Dictionary<int, CharacterItem>>> allPartData = null;
        private static Dictionary<int, Dictionary<AvatarPartType, List<int>>> allPartId = null;
        private static Dictionary<int, Dictionary<AvatarPartType, BonePointData>> allDefaultBonePointData = null;

        /// <summary>
        /// Parts that InitDefaultEquipments always sets. RefreshAllCurAvatarEquipments and
        /// ShowEquipmentPart never hide these parts through the -1 path, so a default part keeps
        /// whatever child is currently shown until a known id replaces it.
        /// </summary>
        public static readonly HashSet<AvatarPartType> INIT_DEFAULT_PARTS = new HashSet<AvatarPartType>() { AvatarPartType.HAIR, AvatarPartType.CLOTH, AvatarPartType.SHOES, AvatarPartType.BRACELET, AvatarPartType.BADGE, };

        // 面部部位类型的数量
        private const int FACE_PART_COUNT = 6;

        /// <summary>
        /// Comes from OtherData. It is the key used for every lookup in the static tables and in
        /// the random-preset config, so a value missing from the config throws KeyNotFoundException
        /// on first use.
        /// </summary>
        private int staticId;
        private AvatarGender avatarGender;

        // 模型根结点
        private Transform modelRotateRoot;
        // 面部骨骼根
        private Transform headBoneRoot;
        // 头部渲染根
        private Transform headRoot;
        private Transform hairRoot;
        private Transform clothRoot;
        private Transform shoesRoot;
        private Transform glassRoot;
        private Transform braceletRoot;
        private Transform badgeRoot;
        // 灯光
        private Light modelLight;
        // 专属相机
        private Camera modelCamera;
        private Transform cameraPosHalf;
        private Transform cameraPosFull;

        /// <summary>
        /// Stays null when construction fails in Awake, and every face-bone path checks for that
        /// before using it.
        /// </summary>
        private FigureObject figureObject;
        /// <summary>
        /// Owned by this instance: CreateRenderTexture replaces it and OnDestroy destroys it.
        /// </summary>
        private RenderTexture modelRenderTexture;
        // 换肤需要修改颜色的材质
        private List<Material> changeColorMats;

        /// <summary>
        /// Both fields stay null until set. The equipment data is created lazily by any setter that
        /// needs it, while the face data is only created by ShowAvatarFace or SetPinchFaceData.
        /// </summary>
        private AvatarFaceData curAvatarFaceData;
        private AvatarEquipmentData curAvatarEquipmentData;
        private NetworkAvatar networkAvatar;
        /// <summary>
        /// Running yaw in degrees, added to by RotateModel and zeroed by ResetRotateModel.
        /// </summary>
        private float curRotateAngleY;

        /// <summary>
        /// The order here matters: the static tables, then staticId, then the roots must all exist
        /// before InitDefaultEquipments shows parts. The network events are subscribed last, so
        /// incoming data never reaches a half-built model.
        /// </summary>
        public override void Awake()
        {
            InitDatas();

            // OtherData must parse as an integer or Awake throws. The same staticId keys the
            // static part, colour and bone tables, and its parity picks the gender: even is
            // Male, odd is Female (style * 2 + gender).
            this.staticId = int.Parse(this.BaseMono.OtherData);
            this.avatarGender = this.staticId % 2 == 1 ? AvatarGender.Female : AvatarGender.Male;

            // ExtralDatas entries 0 to 8 are required and positional; fewer than nine entries
            // makes Awake throw here.
            this.modelRotateRoot = BaseMono.ExtralDatas[0].parama;
            this.headBoneRoot = BaseMono.ExtralDatas[1].parama;
            this.headRoot = BaseMono.ExtralDatas[2].parama;
            this.hairRoot = BaseMono.ExtralDatas[3].parama;
            this.clothRoot = BaseMono.ExtralDatas[4].parama;
            this.shoesRoot = BaseMono.ExtralDatas[5].parama;
            this.glassRoot = BaseMono.ExtralDatas[6].parama;
            this.braceletRoot = BaseMono.ExtralDatas[7].parama;
            this.badgeRoot = BaseMono.ExtralDatas[8].parama;

            // Entries 9 to 12 (light, camera, and the half and full framing markers) are read only
            // when all four are present. Otherwise they stay null and the camera and framing
            // methods do nothing.
            if (this.BaseMono.ExtralDatas.Count >= 13)
            {
                this.modelLight = BaseMono.ExtralDatas[9].parama.GetComponent<Light>();
                this.modelCamera = BaseMono.ExtralDatas[10].parama.GetComponent<Camera>();
                this.cameraPosHalf = BaseMono.ExtralDatas[11].parama;
                this.cameraPosFull = BaseMono.ExtralDatas[12].parama;
            }

            try
            {
                // The gender argument is 1 minus AvatarGender's integer value. The skeleton root
                // is the child named Root_0, the same name that the bone path constants below
                // start from.
                this.figureObject = new FigureObject(1 - (int)this.avatarGender, this.modelRotateRoot, this.modelRotateRoot.Find("Root_0"), InnerClassSingleton<NodeInfoDataManager>.GetInstance().DataObj);
                this.modelRotateRoot.gameObject.SetActive(true);
            }
            catch (Exception e)
            {
                // After a failure the model still builds with figureObject null: mesh and skin
                // changes work, but face bones are never moved.
                Debug.LogError("Init FigureObject Error" + e.StackTrace);
                this.figureObject = null;
            }

            if (this.modelCamera != null)
            {
                // The camera stays off until SetRenderTextureActive(true), so it renders nothing
                // by default.
                this.modelCamera.gameObject.SetActive(false);
            }

            // Collects the materials that ShowColor tints. On the head these are the ones whose
            // name contains _head, _face, _body or _base; on the cloth only _body ones. The search
            // includes inactive children, so outfits hidden now are tinted too.
            this.changeColorMats = new List<Material>();
            if (this.headRoot != null)
            {
                Renderer[] renders = this.headRoot.GetComponentsInChildren<Renderer>(true);
                foreach (var item in renders)
                {
                    for (int i = 0; i < item.materials.Length; i++)
                    {
                        if (item.materials[i].name.Contains("_head") || item.materials[i].name.Contains("_face") || item.materials[i].name.Contains("_body") || item.materials[i].name.Contains("_base"))
                        {
                            this.changeColorMats.Add(item.materials[i]);
                        }
                    }
                }
            }
            if (this.clothRoot != null)
            {
                Renderer[] renders = this.clothRoot.GetComponentsInChildren<Renderer>(true);
                foreach (var item in renders)
                {
                    for (int i = 0; i < item.materials.Length; i++)
                    {
                        if (item.materials[i].name.Contains("_body"))
                        {
                            this.changeColorMats.Add(item.materials[i]);
                        }
                    }
                }
            }

            // On platform 1, a model with its own camera moves onto the UI layer and starts
            // hidden, so it is only ever seen through that camera.
            if (DllMain.curPlatform == 1 && modelCamera != null)
            {
                SetToLayerUI();
                this.BaseMono.gameObject.SetActive(false);
            }

            // Runs after the roots and materials are gathered, because showing the default parts
            // needs them.
            InitDefaultEquipments();

            // The same two handlers are removed in OnDestroy, so the event source holds no
            // reference to a destroyed model.
            this.networkAvatar = BaseMono.GetComponent<NetworkAvatar>();
            if (this.networkAvatar != null)
            {
                networkAvatar.OnReceivePlayerInfo += ShowAvatarEquipment;
                networkAvatar.OnReceivePlayerFaceData += ShowAvatarFace;
            }
        }

        public Transform GetChestTransform()
        {
            // Assumes the first child of the BaseMono holds Root_0. Transform.Find returns null
            // when the path is absent, so callers must check the result.
            return BaseMono.transform.GetChild(0).Find(CHEST_PATH);
        }

        public Transform GetLeftHandTransform()
        {
            return BaseMono.transform.GetChild(0).Find(LEFT_HAND_PATH);
        }

        public Transform GetRightHandTransform()
        {
            return BaseMono.transform.GetChild(0).Find(RIGHT_HAND_PATH);
        }

        public void SetToLayerUI()
        {
            SetToLayer("UI");
        }

        public void SetToLayerModelRT()
        {
            SetToLayer("ModelRT");
        }

        /// <summary>
        /// Sets the layer on every descendant, inactive ones included. It also limits the model
        /// light to that single layer; for example, layer 5 gives a culling mask of 1 &lt;&lt; 5 =
        /// 32, so the light touches nothing else.
        /// </summary>
        private void SetToLayer(string layerName)
        {
            int layerId = LayerMask.NameToLayer(layerName);
            Transform[] childs = BaseMono.GetComponentsInChildren<Transform>(true);
            foreach (var item in childs)
            {
                item.gameObject.layer = layerId;
            }
            if (this.modelLight != null)
            {
                modelLight.cullingMask = 1 << layerId;
            }
        }

        private void InitDatas()
        {
            // allPartData doubles as the flag that the tables are already built, so every later
            // instance skips the whole load.
            if (allPartData != null)
            {
                return;
            }

            // Created once outside the config loop, so the default bone set built for each config
            // entry holds every face bone name gathered from that entry and from all entries
            // processed before it.
            Dictionary<AvatarPartType, HashSet<string>> faceBoneName = new Dictionary<AvatarPartType, HashSet<string>>();
            for (int i = 0; i < FACE_PART_COUNT; i++)
            {
                faceBoneName.Add((AvatarPartType)i, new HashSet<string>());
            }
            CharacterEditorData parts = Zion.Instance.configs.GetConfig<CharacterEditorData>();
            allColorData = new Dictionary<int, Dictionary<int, Color>>();
            allColorId = new Dictionary<int, List<int>>();
            allPartData = new Dictionary<int, Dictionary<AvatarPartType, Dictionary<int, CharacterItem>>>();
            allPartId = new Dictionary<int, Dictionary<AvatarPartType, List<int>>>();
            allDefaultBonePointData = new Dictionary<int, Dictionary<AvatarPartType, BonePointData>>();
            // kv.Key is named gender here, but it is the same key that staticId is matched against
            // later.
            foreach (var kv in parts.parts)
            {
                int gender = kv.Key;
                var zdata = kv.Value;

                ZData skinData = zdata["skinColor"];
                Dictionary<int, Color> tempColor = new Dictionary<int, Color>();
                // Colour ids must be unique within an entry, because Dictionary.Add throws on a
                // duplicate. The id list keeps the dictionary's key order, and RandomEquipment
                // picks from that list.
                for (int i = 0; i < skinData.Count; i++)
                {
                    SkinColor skin = (SkinColor)skinData[i]; ;
                    tempColor.Add(skin.id, new Color(skin.r, skin.g, skin.b, skin.a));
                }
                allColorData.Add(gender, tempColor);
                allColorId.Add(gender, new List<int>(tempColor.Keys));

                Dictionary<AvatarPartType, Dictionary<int, CharacterItem>> tempCharacter = new Dictionary<AvatarPartType, Dictionary<int, CharacterItem>>();
                Dictionary<AvatarPartType, List<int>> tempCharacterId = new Dictionary<AvatarPartType, List<int>>();
                // Face groups register their items and also gather the bone names that any face
                // item touches, so the defaults below cover every bone a face item can move.
                for (int j = 0; j < zdata["face"].Count; j++)
                {
                    var charList = (CharacterPartData)zdata["face"][j];
                    Dictionary<int, CharacterItem> tempCharItem = new Dictionary<int, CharacterItem>();
                    for (int k = 0; k < charList.Count; k++)
                    {
                        var charItem = (CharacterItem)charList[k];
                        tempCharItem.Add(charItem.id, charItem);

                        if ((int)charItem.partType < FACE_PART_COUNT)
                        {
                            for (int x = 0; x < charItem.faceNodeData.m_name.Count; x++)
                            {
                                faceBoneName[charItem.partType].Add(charItem.faceNodeData.m_name[x]);
                            }
                        }
                    }
                    // A part type may appear only once across the face and acc groups of one
                    // entry; a second group with the same type makes Add throw.
                    tempCharacter.Add(charList.partType, tempCharItem);
                    tempCharacterId.Add(charList.partType, new List<int>(tempCharItem.Keys));
                }
                for (int j = 0; j < zdata["acc"].Count; j++)
                {
                    var charList = (CharacterPartData)zdata["acc"][j];
                    Dictionary<int, CharacterItem> tempCharItem = new Dictionary<int, CharacterItem>();
                    for (int k = 0; k < charList.Count; k++)
                    {
                        var charItem = (CharacterItem)charList[k];
                        tempCharItem.Add(charItem.id, charItem);
                    }
                    tempCharacter.Add(charList.partType, tempCharItem);
                    tempCharacterId.Add(charList.partType, new List<int>(tempCharItem.Keys));
                }
                allPartData.Add(gender, tempCharacter);
                allPartId.Add(gender, tempCharacterId);

                // One default BonePointData per face part type, holding each gathered bone name
                // with three freshly constructed AxisValueData. ResetPartFace applies these to
                // undo any face item or pinch change.
                Dictionary<AvatarPartType, BonePointData> bonePointDatas = new Dictionary<AvatarPartType, BonePointData>();
                foreach (var item in faceBoneName)
                {
                    BonePointData bonePoint = new BonePointData();
                    bonePoint.m_name = new List<string>(item.Value);
                    bonePoint.m_faceNodeDatas = new AxisValueData[bonePoint.m_name.Count][];
                    for (int j = 0; j < bonePoint.m_faceNodeDatas.Length; j++)
                    {
                        bonePoint.m_faceNodeDatas[j] = new AxisValueData[3];
                        bonePoint.m_faceNodeDatas[j][0] = new AxisValueData();
                        bonePoint.m_faceNodeDatas[j][1] = new AxisValueData();
                        bonePoint.m_faceNodeDatas[j][2] = new AxisValueData();
                    }
                    bonePointDatas.Add(item.Key, bonePoint);
                }
                allDefaultBonePointData.Add(gender, bonePointDatas);
            }
        }

        private void InitDefaultEquipments()
        {
            // Replaces any existing equipment data, dropping every earlier selection, and sets
            // each default part to item id 1 before showing everything.
            this.curAvatarEquipmentData = new AvatarEquipmentData();
            foreach (var type in INIT_DEFAULT_PARTS)
            {
                this.curAvatarEquipmentData.parts[type.ToString()] = 1;
            }
            RefreshAllCurAvatarEquipments();
        }

        public void ShowAvatarEquipment(PlayerInfo data)
        {
            ShowAvatarEquipment(data.equipment);
        }
        public void ShowAvatarEquipment(string equipmentData)
        {
            // The JSON replaces the current equipment outright. Default parts that it omits get id
            // 0, and ShowEquipmentPart changes children for such a part only if 0 is a configured
            // item id for it.
            this.curAvatarEquipmentData = JsonMapper.ToObject<AvatarEquipmentData>(equipmentData);
            foreach (var type in INIT_DEFAULT_PARTS)
            {
                if (!curAvatarEquipmentData.parts.ContainsKey(type.ToString()))
                {
                    curAvatarEquipmentData.parts.Add(type.ToString(), 0);
                }
            }

            RefreshAllCurAvatarEquipments();
        }

        public void ShowAvatarFace(string data)
        {
            // The face is refreshed before the equipment. Face reset and pinch data are applied
            // first, and stored face-part items then set their own bones on top.
            this.curAvatarFaceData = JsonMapper.ToObject<AvatarFaceData>(data);

            RefreshCurAvatarFace();
            RefreshAllCurAvatarEquipments();
        }

        private void RefreshAllCurAvatarEquipments()
        {
            // First hides every part type from HAIR through BADGE that is outside the default set
            // by passing -1, so parts absent from the map vanish. Then it shows each stored entry.
            // Enum.Parse throws on a key that is not an AvatarPartType name.
            if (this.curAvatarEquipmentData != null)
            {
                for (AvatarPartType type = AvatarPartType.HAIR; type <= AvatarPartType.BADGE; type++)
                {
                    if (!INIT_DEFAULT_PARTS.Contains(type))
                    {
                        ShowEquipmentPart(type, -1);
                    }
                }
                foreach (var item in curAvatarEquipmentData.parts)
                {
                    ShowEquipmentPart((AvatarPartType)Enum.Parse(typeof(AvatarPartType), item.Key), item.Value);
                }
            }
        }

        private void RefreshCurAvatarFace()
        {
            // Bones go back to their defaults even when there is no face data or figure, so a
            // stale pinch never survives.
            ResetAllFace();
            if (this.curAvatarFaceData != null && figureObject != null)
            {
                figureObject.SetAllBone(curAvatarFaceData.pinchFaceData);
            }
        }

        public override void OnDestroy()
        {
            // Only destroys the texture; the camera's target is left as it is.
            ReleaseCurRenderTexture();

            if (this.networkAvatar != null)
            {
                networkAvatar.OnReceivePlayerInfo -= ShowAvatarEquipment;
                networkAvatar.OnReceivePlayerFaceData -= ShowAvatarFace;
            }
        }

        public void RotateModel(float angle)
        {
            // Not wrapped: calls with 30 and then 45 leave the yaw at 75 degrees, and further
            // calls can grow past 360.
            curRotateAngleY += angle;
            modelRotateRoot.localRotation = Quaternion.Euler(0, curRotateAngleY, 0);
        }

        public void ResetRotateModel()
        {
            curRotateAngleY = 0;
            modelRotateRoot.localRotation = Quaternion.identity;
        }

        public void ShowHalf(bool immediately = false)
        {
            // The framing marker's localScale carries the orthographic size: its y component
            // normally, its x component on platform 1. Unless immediately is set, the camera move
            // and the resize tween together over 0.2 seconds.
            if (this.modelCamera != null && this.cameraPosHalf != null)
            {
                float halfSize = cameraPosHalf.localScale.y;
                if (DllMain.curPlatform == 1)
                {
                    halfSize = cameraPosHalf.localScale.x;
                }
                if (immediately)
                {
                    this.modelCamera.transform.localPosition = this.cameraPosHalf.localPosition;
                    this.modelCamera.orthographicSize = halfSize;
                }
                else
                {
                    this.modelCamera.transform.DOLocalMove(this.cameraPosHalf.localPosition, 0.2f);
                    this.modelCamera.DOOrthoSize(halfSize, 0.2f);
                }
            }
        }

        public void ShowFull(bool immediately = false)
        {
            // Same logic as ShowHalf, but uses the full-body marker.
            if (this.modelCamera != null && this.cameraPosFull != null)
            {
                float fullSize = cameraPosFull.localScale.y;
                if (DllMain.curPlatform == 1)
                {
                    fullSize = cameraPosFull.localScale.x;
                }
                if (immediately)
                {
                    this.modelCamera.transform.localPosition = this.cameraPosFull.localPosition;
                    this.modelCamera.orthographicSize = fullSize;
                }
                else
                {
                    this.modelCamera.transform.DOLocalMove(this.cameraPosFull.localPosition, 0.2f);
                    this.modelCamera.DOOrthoSize(fullSize, 0.2f);
                }
            }
        }

        public void SetOneWordPart(AvatarGender gender, string part, int id)
        {
            // Face parts and skin pass their id straight through and ignore gender. Only hair and
            // clothes ids are translated, per gender, into local item ids; for example, male hair
            // 21 becomes HAIR 1. Ids without a case are ignored.
            if (part == "brow")
            {
                SetAvatarPartId(AvatarPartType.BROW, id);
            }
            else if (part == "eye")
            {
                SetAvatarPartId(AvatarPartType.EYE, id);
            }
            else if (part == "nose")
            {
                SetAvatarPartId(AvatarPartType.NOSE, id);
            }
            else if (part == "mouth")
            {
                SetAvatarPartId(AvatarPartType.MOUTH, id);
            }
            else if (part == "skin")
            {
                SetAvatarPartId(AvatarPartType.SKIN, id);
            }
            // Uses the gender argument rather than this model's own gender, so the caller decides
            // which translation table applies.
            switch (gender)
            {
                case AvatarGender.Male:
                    if (part == "hair")
                    {
                        AvatarPartType hair = AvatarPartType.HAIR;
                        switch (id)
                        {
                            case 8:
                                SetAvatarPartId(hair, 4);
                                break;
                            case 11:
                                SetAvatarPartId(hair, 2);
                                break;
                            case 13:
                                SetAvatarPartId(hair, 3);
                                break;
                            case 21:
                                SetAvatarPartId(hair, 1);
                                break;
                        }
                    }
                    else if (part == "clothes")
                    {
                        AvatarPartType cloth = AvatarPartType.CLOTH;
                        switch (id)
                        {
                            case 13:
                                SetAvatarPartId(cloth, 1);
                                break;
                            case 29:
                                SetAvatarPartId(cloth, 3);
                                break;
                            case 37:
                                SetAvatarPartId(cloth, 2);
                                break;
                            case 6:
                                SetAvatarPartId(cloth, 4);
                                break;
                            case 7:
                                SetAvatarPartId(cloth, 5);
                                break;
                        }
                    }
                    break;
                case AvatarGender.Female:
                    if (part == "hair")
                    {
                        AvatarPartType hair = AvatarPartType.HAIR;
                        switch (id)
                        {
                            case 1:
                                SetAvatarPartId(hair, 3);
                                break;
                            case 11:
                                SetAvatarPartId(hair, 4);
                                break;
                            case 15:
                                SetAvatarPartId(hair, 1);
                                break;
                            case 17:
                                SetAvatarPartId(hair, 2);
                                break;
                        }
                    }
                    else if (part == "clothes")
                    {
                        AvatarPartType cloth = AvatarPartType.CLOTH;
                        switch (id)
                        {
                            case 35:
                                SetAvatarPartId(cloth, 2);
                                break;
                            case 18:
                                SetAvatarPartId(cloth, 5);
                                break;
                            case 19:
                                SetAvatarPartId(cloth, 1);
                                break;
                            case 31:
                                SetAvatarPartId(cloth, 4);
                                break;
                            case 33:
                                SetAvatarPartId(cloth, 3);
                                break;
                        }
                    }
                    break;
            }
        }

        public void SetPTAHair(AvatarGender gender, AvatarStyle style, int ptaHairID)
        {
            // Maps a hair id from this source into one of local hair items 1 to 4, by gender and
            // style. For example, female Style_5 id 9 selects HAIR 1, and male Style_7 id 8
            // selects HAIR 2. Unlisted ids fall through to that style's default item, and any
            // style other than Style_5 and Style_7 changes nothing.
            switch (gender)
            {
                case AvatarGender.Male:
                    switch (style)
                    {
                        case AvatarStyle.Style_5:
                            switch (ptaHairID)
                            {
                                case 1:
                                case 3:
                                case 5:
                                    SetAvatarPartId(AvatarPartType.HAIR, 1);
                                    break;
                                case 2:
                                case 4:
                                case 6:
                                    SetAvatarPartId(AvatarPartType.HAIR, 2);
                                    break;
                                case 7:
                                case 9:
                                case 11:
                                    SetAvatarPartId(AvatarPartType.HAIR, 3);
                                    break;
                                case 8:
                                case 10:
                                case 12:
                                    SetAvatarPartId(AvatarPartType.HAIR, 4);
                                    break;
                                default:
                                    SetAvatarPartId(AvatarPartType.HAIR, 1);
                                    break;
                            }
                            break;
                        case AvatarStyle.Style_7:
                            switch (ptaHairID)
                            {
                                case 1:
                                case 3:
                                case 5:
                                    SetAvatarPartId(AvatarPartType.HAIR, 4);
                                    break;
                                case 2:
                                case 4:
                                case 6:
                                    SetAvatarPartId(AvatarPartType.HAIR, 1);
                                    break;
                                case 7:
                                case 9:
                                case 11:
                                    SetAvatarPartId(AvatarPartType.HAIR, 3);
                                    break;
                                case 8:
                                case 10:
                                case 12:
                                    SetAvatarPartId(AvatarPartType.HAIR, 2);
                                    break;
                                default:
                                    SetAvatarPartId(AvatarPartType.HAIR, 4);
                                    break;
                            }
                            break;
                    }
                    break;
                case AvatarGender.Female:
                    switch (style)
                    {
                        case AvatarStyle.Style_5:
                            switch (ptaHairID)
                            {
                                case 1:
                                case 2:
                                    SetAvatarPartId(AvatarPartType.HAIR, 3);
                                    break;
                                case 3:
                                case 4:
                                    SetAvatarPartId(AvatarPartType.HAIR, 4);
                                    break;
                                case 5:
                                case 6:
                                case 9:
                                case 10:
                                    SetAvatarPartId(AvatarPartType.HAIR, 1);
                                    break;
                                case 7:
                                case 8:
                                case 11:
                                case 12:
                                    SetAvatarPartId(AvatarPartType.HAIR, 2);
                                    break;
                                default:
                                    SetAvatarPartId(AvatarPartType.HAIR, 3);
                                    break;
                            }
                            break;
                        case AvatarStyle.Style_7:
                            switch (ptaHairID)
                            {
                                case 1:
                                case 2:
                                    SetAvatarPartId(AvatarPartType.HAIR, 1);
                                    break;
                                case 3:
                                case 4:
                                    SetAvatarPartId(AvatarPartType.HAIR, 2);
                                    break;
                                case 5:
                                case 6:
                                case 9:
                                case 10:
                                    SetAvatarPartId(AvatarPartType.HAIR, 3);
                                    break;
                                case 7:
                                case 8:
                                case 11:
                                case 12:
                                    SetAvatarPartId(AvatarPartType.HAIR, 4);
                                    break;
                                default:
                                    SetAvatarPartId(AvatarPartType.HAIR, 1);
                                    break;
                            }
                            break;
                    }
                    break;
            }
        }

        public void SetPTAHasGlass(bool hasGlass)
        {
            // Only ever adds glasses. Passing false leaves any glasses already shown.
            if (hasGlass)
            {
                // 眼镜id写死默认2
                SetAvatarPartId(AvatarPartType.GLASS, 2);
            }
        }

        // 捏脸数据设置
        public void SetPinchFaceData(WebFaceData ptaResult)
        {
            // Face-part entries are dropped first, so refreshing does not let stored face items
            // override the new pinch data. Only the face is refreshed here; mesh parts and skin
            // keep their current state.
            ClearAvatarFacePartData();
            if (this.curAvatarFaceData == null)
            {
                this.curAvatarFaceData = new AvatarFaceData();
            }
            this.curAvatarFaceData.pinchFaceData = ptaResult;
            if (this.curAvatarEquipmentData == null)
            {
                InitDefaultEquipments();
            }
            RefreshCurAvatarFace();
        }

        public void RemoveAvatarPart(AvatarPartType partType)
        {
            // Removing a default part only deletes its map entry. The refresh neither hides it,
            // since the -1 pass skips default parts, nor reshows it, so its current child stays
            // visible. Removing a face part takes effect because the face is rebuilt from its
            // defaults.
            if (this.curAvatarEquipmentData == null)
            {
                InitDefaultEquipments();
            }
            this.curAvatarEquipmentData.parts.Remove(partType.ToString());
            RefreshCurAvatarFace();
            RefreshAllCurAvatarEquipments();
        }

        // 设置部位装备
        public void SetAvatarPartId(AvatarPartType partType, int id)
        {
            // Lazily seeds the defaults, so the first call on a model with no data shows the
            // default parts as well.
            if (this.curAvatarEquipmentData == null)
            {
                InitDefaultEquipments();
            }
            // Overwrites only this entry and shows only this part, without a face reset. A face
            // item's bone data is therefore applied over the current bones.
            this.curAvatarEquipmentData.parts[partType.ToString()] = id;
            ShowEquipmentPart(partType, id);
        }

        public void ClearAvatarFacePartData()
        {
            // Only edits the equipment map. The model keeps its current bones until the face is
            // refreshed.
            if (this.curAvatarEquipmentData != null)
            {
                for (AvatarPartType type = 0; (int)type < FACE_PART_COUNT; type++)
                {
                    if (this.curAvatarEquipmentData.parts.ContainsKey(type.ToString()))
                    {
                        this.curAvatarEquipmentData.parts.Remove(type.ToString());
                    }
                }
            }
        }

        // 重置面部所有
        public void ResetAllFace()
        {
            // Walks the default bone data built for this staticId, which covers every face part
            // type below FACE_PART_COUNT.
            foreach (var item in allDefaultBonePointData[this.staticId])
            {
                ResetPartFace(item.Key);
            }
        }

        // 重置面部某部位
        public void ResetPartFace(AvatarPartType part)
        {
            // Silently skips the reset when the figure failed to build or the part has no default
            // data.
            if (this.figureObject != null && allDefaultBonePointData[this.staticId].TryGetValue(part, out var data))
            {
                figureObject.SetPartBone(data);
            }
        }

        private void ShowColor(Color color)
        {
            // Assigns the whole Color, alpha included, to every collected material, hidden outfits
            // too.
            for (int i = 0; i < changeColorMats.Count; i++)
            {
                changeColorMats[i].color = color;
            }
        }

        // 胸口
        const string CHEST_PATH = "Root_0/Root_M/RootPart1_M/Spine1_M/Spine1Part1_M/Chest_M";
        // 左手
        const string LEFT_HAND_PATH = "Root_0/Root_M/RootPart1_M/Spine1_M/Spine1Part1_M/Chest_M/Scapula_L/Shoulder_L/ShoulderPart1_L/Elbow_L/ElbowPart1_L/Wrist_L/Cup_L";
        // 右手
        const string RIGHT_HAND_PATH = "Root_0/Root_M/RootPart1_M/Spine1_M/Spine1Part1_M/Chest_M/Scapula_R/Shoulder_R/ShoulderPart1_R/Elbow_R/ElbowPart1_R/Wrist_R/Cup_R";

        private void ShowEquipmentPart(AvatarPartType partType, int partId)
        {
            // The optional Adam_Player_NPC component is told about every cloth change, including
            // the -1 used to hide parts.
            if (partType == AvatarPartType.CLOTH)
            {
                this.BaseMono.GetComponent<Adam_Player_NPC>()?.Refresh(partId);
            }

            // Face part types are ids below FACE_PART_COUNT and move bones rather than meshes. An
            // id unknown for this staticId is ignored.
            if ((int)partType < FACE_PART_COUNT)
            {
                var data = allPartData[this.staticId][partType];
                if (data.ContainsKey(partId) && this.figureObject != null)
                {
                    this.figureObject.SetPartBone((BonePointData)data[partId].faceNodeData);
                }
            }
            else
            {
                // Skin ids index the colour table, and an unknown id leaves the colour unchanged.
                if (partType == AvatarPartType.SKIN)
                {
                    if (allColorData[this.staticId].ContainsKey(partId))
                    {
                        ShowColor(allColorData[this.staticId][partId]);
                    }
                }
                else
                {
                    Transform root = null;
                    switch (partType)
                    {
                        case AvatarPartType.HAIR:
                            root = this.hairRoot;
                            break;
                        case AvatarPartType.CLOTH:
                            root = this.clothRoot;
                            break;
                        case AvatarPartType.SHOES:
                            root = this.shoesRoot;
                            break;
                        case AvatarPartType.GLASS:
                            root = this.glassRoot;
                            break;
                        case AvatarPartType.BRACELET:
                            root = this.braceletRoot;
                            break;
                        case AvatarPartType.BADGE:
                            root = this.badgeRoot;
                            break;
                    }
                    // Each child becomes active only if its name equals the item's modelPath or
                    // modelPath plus "_h". For example, with modelPath A, children A and A_h are
                    // shown and every other child is hidden. A -1 on a non-default part hides
                    // every child. Any other unknown id leaves all children untouched.
                    if (root != null && allPartData[this.staticId].ContainsKey(partType))
                    {
                        foreach (Transform child in root)
                        {
                            var data = allPartData[this.staticId][partType];
                            if (partId == -1 && !INIT_DEFAULT_PARTS.Contains(partType))
                            {
                                child.gameObject.SetActive(false);
                            }
                            else if (data.ContainsKey(partId))
                            {
                                child.gameObject.SetActive(child.name == data[partId].modelPath || child.name == data[partId].modelPath + "_h");
                            }
                        }
                    }
                }
            }
        }

        public AvatarFaceData GetCurAvatarFaceData()
        {
            // Returns the live object rather than a copy, so edits made by the caller change this
            // model's state.
            return this.curAvatarFaceData;
        }

        public AvatarEquipmentData GetCurEquipmentData()
        {
            return this.curAvatarEquipmentData;
        }

        /// <summary>
        /// Indices of this staticId's random presets not yet used by this instance. It is null
        /// until the first RandomEquipment call and shrinks by one per call.
        /// </summary>
        private List<int> unusedRandomIdx;
        // 人物随机装备
        public void RandomEquipment()
        {
            // Resets to the default parts and to a pinch-only face before any random choice is
            // applied.
            ClearAvatarFacePartData();
            InitDefaultEquipments();
            RefreshCurAvatarFace();
            // Presets are drawn without replacement; once none remain, calls fall through to fully
            // random parts. With three presets, calls 1 to 3 each use a different preset in random
            // order, and calls from 4 on are random. If there are no presets, the first call only
            // resets and later calls go random.
            if (unusedRandomIdx == null || unusedRandomIdx.Count > 0)
            {
                CharacterRandomAvatarData parts = Zion.Instance.configs.GetConfig<CharacterRandomAvatarData>();
                if (unusedRandomIdx == null)
                {
                    unusedRandomIdx = new List<int>();
                    for (int i = 0; i < parts.parts[staticId].Count; i++)
                    {
                        unusedRandomIdx.Add(i);
                    }
                }
                if (unusedRandomIdx.Count > 0)
                {
                    var random = UnityEngine.Random.Range(0, unusedRandomIdx.Count);
                    var idx = unusedRandomIdx[random];
                    unusedRandomIdx.RemoveAt(random);
                    var data = parts.parts[staticId][idx];
                    foreach (var item in data)
                    {
                        SetAvatarPartId(item.Key, item.Value);
                    }
                }
            }
            else
            {
                // Random.Range with ints excludes its upper bound, so any colour id in the list
                // can be chosen.
                int colorIdx = UnityEngine.Random.Range(0, allColorId[staticId].Count);
                SetAvatarPartId(AvatarPartType.SKIN, allColorId[staticId][colorIdx]);
                foreach (var item in allPartId[staticId])
                {
                    // Range(-1, Count) gives -1 to Count-1. A -1 skips the part and leaves its
                    // default; with 4 items the skip chance is 1 in 5. This loop covers face part
                    // types as well as accessories.
                    int partIdx = UnityEngine.Random.Range(-1, item.Value.Count);
                    if (partIdx != -1)
                    {
                        SetAvatarPartId(item.Key, item.Value[partIdx]);
                    }
                }
            }
        }

        public RenderTexture GetRenderTexture()
        {
            return this.modelRenderTexture;
        }

        /// <summary>
        /// This camera is what draws into the texture, so turning it off stops updates without
        /// releasing the texture.
        /// </summary>
        public void SetRenderTextureActive(bool active)
        {
            if (this.modelCamera != null)
            {
                this.modelCamera.gameObject.SetActive(active);
            }
        }

        public RenderTexture CreateRenderTexture(int width, int height)
        {
            // Any previous texture is destroyed before the new one is made, which uses a 24-bit
            // depth buffer. Returns null and allocates nothing when the model has no camera.
            if (this.modelCamera != null)
            {
                ReleaseCurRenderTexture();
                this.modelRenderTexture = new RenderTexture(width, height, 24);
                this.modelCamera.targetTexture = this.modelRenderTexture;
                return this.modelRenderTexture;
            }
            return null;
        }

        private void ReleaseCurRenderTexture()
        {
            // Destroys the texture but leaves the field pointing at the destroyed object.
            if (this.modelRenderTexture != null)
            {
                GameObject.Destroy(this.modelRenderTexture);
            }
        }
    }
}
