/*
 * Stores one skill's saved state: its key, level and string parameters. All behaviour is delegated
 * to the SkillBase registered under skillKey in SkillBase.skillDict, which gets this data passed
 * in. GetSkill returns null for an unregistered key, so every forwarding method then throws
 * NullReferenceException. paramStreams mirrors paramDict as a list: BeforeSave fills it before
 * saving and AfterLoad rebuilds the dictionary after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    [Serializable]
    public class SkillData
    {

        public SkillEnum skillKey;
        public int level = 0;

        public Dictionary<string, string> paramDict = new Dictionary<string, string>();
        public List<StringDictStream> paramStreams = new List<StringDictStream>();

        public void Paste(SkillData inputData)
        {
            skillKey = inputData.skillKey;
            level = inputData.level;
            // The key is replaced before AddParam, so the merge of parameters runs in the handler
            // of the pasted skill.
            AddParam(inputData);
        }
        public SkillData Clone()
        {
            var _newData = new SkillData();
            _newData.skillKey = skillKey;
            _newData.level = level;

            // New dictionary and list objects, so adding or removing entries on the clone leaves
            // the original's containers unchanged.
            _newData.paramDict = new Dictionary<string, string>(paramDict);

            _newData.paramStreams = new List<StringDictStream>(paramStreams);

            return _newData;
        }

        public SkillBase GetSkill()
        {
            if (SkillBase.skillDict.ContainsKey(skillKey))
                return SkillBase.skillDict[skillKey];
            else
                return null;
        }

        public string GetName()
        {
            return GetSkill().GetSkillDataName(this);
        }

        public string GetShortName()
        {
            return GetSkill().GetShortName();

        }
        public Color GetIconColor()
        {
            return GetSkill().GetIconColor();
        }
        public string GetEffectGradeWord()
        {
            return GetSkill().GetEffectGradeName(this);
        }
        public string GetDescription()
        {
            return GetSkill().GetDescription(this);
        }
        public string GetEffectGradeDescription()
        {
            return GetSkill().GetEffectGradeDescription(this);
        }
        public string GetActualNumberDescription(CharacterComponent.Attribute attribute)
        {
            return GetSkill().GetActualNumberDescription(this, attribute);
        }

        public void BattleStartCallback(CharacterComponent character)
        {
            GetSkill().BattleStartCallback(this, character);
        }
        public void BattleEndCallback(Adventurer adventurer)
        {
            GetSkill().BattleEndCallback(this, adventurer);
        }

        public void BeforeSave()
        {
            // With a null dictionary the old paramStreams is kept as is.
            if (paramDict == null) return;
            paramStreams = new List<StringDictStream>();

            foreach (string key in paramDict.Keys)
            {
                StringDictStream _stream = default(StringDictStream);
                _stream.key = key;
                _stream.value = paramDict[key];
                paramStreams.Add(_stream);
            }
        }

        public void AfterLoad()
        {
            if (paramStreams == null) return;
            if (paramDict == null)
                paramDict = new Dictionary<string, string>();
            // Rebuilt from scratch, so keys not in the streams are dropped; if a key repeats, the
            // later stream wins.
            paramDict.Clear();

            for (int i = 0; i < paramStreams.Count; i++)
            {
                paramDict[paramStreams[i].key] = paramStreams[i].value;
            }
        }

        public void AddParam(SkillData inputSkillData)
        {
            GetSkill().AddParam(this, inputSkillData);
        }

        public bool IsSkillTarget(CharacterComponent character, Vector2Int pos)
        {
            return GetSkill().IsSkillTarget(this, character, pos);
        }
        public List<Vector2Int> GetAOEPosList(CharacterComponent character, Vector2Int selectPos)
        {
            return GetSkill().GetAOEPosList(this, character, selectPos);
        }

        public float GetSupplyExpend()
        {
            return GetSkill().GetSupplyExpend(this);
        }
        public bool IsSkillReleasable()
        {
            // Passive skills are never releasable.
            return !GetSkill().passiveSkill;
        }

        public string GetIconNumberWord()
        {
            return GetSkill().GetIconNumberWord(this);
        }

        public void ResetExplorationState(Adventurer adventurer)
        {
            GetSkill().ResetExplorationState(this, adventurer);
        }

        public bool IsReleasableThisRound(CharacterComponent releaser)
        {
            return GetSkill().IsReleasableThisRound(this, releaser);
        }
        public bool HasSuitableTarget(CharacterComponent character)
        {
            // The round check runs first, so the skill's target search is skipped when the skill
            // cannot be used this round.
            if (!IsReleasableThisRound(character)) return false;
            return GetSkill().HasSuitableTarget(this, character);
        }
        public bool IsSuitableTarget(CharacterComponent character, CharacterComponent target)
        {
            if (!IsReleasableThisRound(character)) return false;

            // Checks range by the target's logic position before the skill-specific test, which
            // only sees targets already in range.
            bool _IsSkillTarget = IsSkillTarget(character, target.GetSelfLogicPos());
            if (!_IsSkillTarget) return false;
            return GetSkill().IsSuitableTarget(this, character, target);
        }

        public void OnRoundStart(CharacterComponent releaser,ref bool waitInRoundStart)
        {
            // waitInRoundStart passes by reference, so the skill can set it for the caller.
            GetSkill().OnRoundStart(this, releaser, ref waitInRoundStart);
        }
        public void OnRoundEnd(CharacterComponent releaser)
        {
            GetSkill().OnRoundEnd(this, releaser);
        }


        /// <summary>
        /// Compares skillKey only; level and parameters are ignored. An empty list gives false.
        /// </summary>
        public static bool ListContainSameTypeSkill(List<SkillData> skillDataList, SkillData skillData)
        {
            foreach (var item in skillDataList)
            {
                if (item.skillKey == skillData.skillKey) return true;
            }
            return false;
        }
    }
}
