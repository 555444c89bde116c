/*
 * Shows a detail panel for one battle character. SetCharacter activates the panel, spawns the
 * character's model under rootModel, fills the member info view and the name and tip text, and
 * tints the model. Clicking the background calls closeCB, hides the panel and destroys the spawned
 * model.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Alchemy
{
    public class CharacterInfomationView : MonoBehaviour
    {
        public TeamMemberInfoView teamMemberInfoView;
        public Transform rootModel;

        public Button btnBg;

        public Text textName;
        public Text textBattleTip;

        public UnityAction closeCB;

        private GameObject targetPrefab;

        public void InitViewLogic()
        {
            InitData();
            InitEvent();



            InitChildView();
        }

        private void InitData()
        {

        }

        private void InitEvent()
        {
            btnBg.onClick.AddListener(() => { CloseView(); });
        }

        private void InitChildView()
        {
            teamMemberInfoView.InitViewLogic();
        }

        public void SetCharacter(CharacterComponent character)
        {
            this.gameObject.SetActive(true);

            // Group 0 reads the model and colours from the character config, looked up by the team
            // member's characterID. Any other group uses the monster's own fields.
            if (character.group == 0)
            {
                ConfigCharacter config = ExplorationSystem.Instance.characterConfigDict[character.rootTeamMember.characterID];
                targetPrefab = Instantiate(config.modelPrefab, rootModel);
                teamMemberInfoView.SetTeamMember(character.rootTeamMember);
                SetModelInfo(config.modelWord, config.modelMainColor, config.modelWordColor);
                textName.text = character.charName;
                textBattleTip.text = character.battleTip01;
            }
            else
            {
                Monster monster = character.rootMonster;
                targetPrefab = Instantiate(monster.modelPrefab, rootModel);
                teamMemberInfoView.SetMonster(monster);
                SetModelInfo(monster.modelWord, monster.modelMainColor, monster.modelWordColor);
                textName.text = character.charName;
                textBattleTip.text = character.battleTip01;
            }

        }

        /// <summary>
        /// Sets the texture and colours on the first child's renderer. Reading Renderer.material
        /// gives that renderer its own material instance, so other objects that share the material
        /// are unchanged.
        /// </summary>
        private void SetModelInfo(Texture modelWord, Color mainColor, Color wordColor)
        {
            Renderer pictureRenderer = targetPrefab.transform.GetChild(0).gameObject.GetComponent<Renderer>();
            pictureRenderer.material.SetTexture("_MainTex", modelWord);
            pictureRenderer.material.SetColor("_MainColor", mainColor);
            pictureRenderer.material.SetColor("_WordColor", wordColor);
        }

        private void CloseView()
        {
            closeCB.Invoke();
            this.gameObject.SetActive(false);
            // The model is destroyed on close so the next SetCharacter spawns a fresh one.
            Destroy(targetPrefab);
        }
    }
}
