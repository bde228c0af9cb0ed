/*
 * Parses the NPC config table. NPCData reads a top-level JSON array and turns each element into a
 * NonPlayerData, stored under that element's NpcId. Each element is written back to text and
 * parsed again by NonPlayerData.ParseJson. That method splits the pipe-separated dialog ids and
 * script names, and copies the AITree array into plain AITree records. QuestionBank keeps a parsed
 * JSON array and draws one entry at random. NPCData is one of ConfigManager's tables, so any
 * exception raised here leaves the whole NPC table out of its lookup.
 */
using Baidu.VR;
using LitJson;
using Hotfix.Standard.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix.Standard
{
    public class NPCData : ZData
    {
        public Dictionary<int, NonPlayerData> NonPlayerDatas = new Dictionary<int, NonPlayerData>();

        public override void ParseJson(string jsonData)
        {
            Debug.Log("================= 从配置文件读取 jsonData = " + jsonData);
            base.ParseJson(jsonData);

            JsonData json = JsonMapper.ToObject(jsonData);

            for (int i = 0; i < json.Count; i++)
            {
                int NpcId = json[i].GetValue("NpcId", 0);
                NonPlayerData n = new NonPlayerData();
                // NonPlayerData.ParseJson takes a string, so the element is serialized back to
                // JSON text first.
                n.ParseJson(json[i].ToJson());
                // Dictionary.Add throws on a repeated key, so two elements with the same NpcId
                // fail the whole table.
                NonPlayerDatas.Add(NpcId, n);
            }
        }
    }

    public class NonPlayerData : ZData
    {
        public int NpcId;
        public string NpcName;
        public int[] BubbleDialogID;
        public int WalkSpeed;
        public int RunSpeed;
        public float BillBoardOffset;
        public int NpcType;
        public string TypeParameter;
        public string[] NpcScript;
        public AITree[] AITree;

        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);
            JsonData json = JsonMapper.ToObject(jsonData);
            NpcId = json.GetValue("NpcId", 0);
            NpcName = json.GetValue("NpcName", string.Empty);

            string[] dialogArray = json.GetValue("BubbleDialogID", string.Empty).Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < dialogArray.Length; i++)
            {
                Debug.Log(dialogArray[i]);
            }
            // Empty pieces are dropped, so a missing or empty key gives no ids; int.Parse throws on
            // any other piece that is not a number.
            BubbleDialogID = System.Array.ConvertAll(dialogArray, int.Parse);

            WalkSpeed = json.GetValue("WalkSpeed", 0);
            RunSpeed = json.GetValue("RunSpeed", 0);
            BillBoardOffset = json.GetValue("BillBoardOffset", 0.0f);
            NpcType = json.GetValue("NpcType", 0);
            TypeParameter = json.GetValue("TypeParameter", string.Empty);

            string strtemp = json.GetValue("NpcScript", string.Empty);
            // Unlike the dialog ids, no empty pieces are removed here. A missing key gives a
            // one-element array holding an empty string, and "a||b" keeps an empty middle entry.
            NpcScript = strtemp.Split('|');

            JsonData jsonAITree = json.GetValue("AITree");
            // One AITree record is made per element of the AITree array, in the same order, and
            // each field falls back to the default passed to GetValue.
            AITree = new AITree[jsonAITree.Count];
            for (int i = 0; i < AITree.Length; i++)
            {
                JsonData ele = jsonAITree[i];
                AITree[i] = new AITree();
                AITree[i].ID = ele.GetValue("ID", 0);
                AITree[i].PositionX = ele.GetValue("PositionX", 0);
                AITree[i].PositionY = ele.GetValue("PositionY", 0);
                AITree[i].PositionZ = ele.GetValue("PositionZ", 0);
                AITree[i].Name = ele.GetValue("Name", string.Empty);
                AITree[i].Parm = ele.GetValue("Parm", string.Empty);
                AITree[i].Speed = ele.GetValue("Speed", 0);
                AITree[i].AnimName = ele.GetValue("AnimName", string.Empty);
            }
        }
    }

    public class AITree
    {
        public int ID;
        public int PositionX;
        public int PositionY;
        public int PositionZ;
        public string Name;
        public string Parm;
        public int Speed;
        public string AnimName;
    }

    /// <summary>
    /// 题库
    /// </summary>
    public class QuestionBank : ZData
    {
        private JsonData _listQuestion;

        public override void ParseJson(string jsonData)
        {
            _listQuestion = JsonMapper.ToObject(jsonData);
        }

        private string GetRandomQuestion()
        {
            // Random.Range with int bounds excludes the upper bound, so num is below Count
            // whenever the array has entries. With zero entries, Range(0, 0) returns 0 and the
            // empty string is returned.
            int num = Random.Range(0, _listQuestion.Count);
            if (num < _listQuestion.Count)
            {
                return (string)_listQuestion[num];
            }
            return string.Empty;
        }
    }
}
