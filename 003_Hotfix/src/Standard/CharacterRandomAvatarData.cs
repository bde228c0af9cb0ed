/*
 * Reads a JSON object keyed by avatar static id. Each id holds an array of outfits, and each
 * outfit object maps AvatarPartType names to item ids. Each outfit is stored as a dictionary in
 * that id's list.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Hotfix.Standard.Core;

namespace Hotfix.Standard
{
    /// <summary>
    /// Ready-made outfits for the random button, per avatar static id: each maps part types to item ids.
    /// </summary>
    public class CharacterRandomAvatarData : ZData
    {
        public Dictionary<int, List<Dictionary<AvatarPartType, int>>> parts = new Dictionary<int, List<Dictionary<AvatarPartType, int>>>();

        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);
            JsonData json = JsonMapper.ToObject(jsonData);
            foreach (string staticId in json.Keys)
            {
                List<Dictionary<AvatarPartType, int>> outfits = new List<Dictionary<AvatarPartType, int>>();
                for (int i = 0; i < json[staticId].Count; i++)
                {
                    Dictionary<AvatarPartType, int> outfit = new Dictionary<AvatarPartType, int>();
                    foreach (string part in json[staticId][i].Keys)
                    {
                        // Part keys must parse as AvatarPartType, case-sensitive. "SkinColor" and
                        // "SKIN" land on one key, so one overwrites the other. An id given as an
                        // object, an array or null reads as 0.
                        outfit[(AvatarPartType)Enum.Parse(typeof(AvatarPartType), part)] = json[staticId][i].GetValue(part, 0);
                    }
                    outfits.Add(outfit);
                }
                parts[int.Parse(staticId)] = outfits;
            }
        }
    }
}
