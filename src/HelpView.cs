/*
 * Help popup: Awake wires the buttons, lets dragBoard move rootTexture and starts with the panel
 * hidden. The help button opens the panel and the close button hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    public class HelpView : MonoBehaviour
    {
        public RectTransform rootTexture;
        public UIDragBoard dragBoard;
        public Button btnClose;

        public RectTransform rootMain;
        public Button btnHelp;

        private void Awake()
        {
            InitViewLogic();
        }

        public void InitViewLogic()
        {
            InitEvent();
            FormatView();
        }

        private void InitEvent()
        {
            dragBoard.StartDragMove(rootTexture);
            btnClose.onClick.AddListener(() => {
                rootMain.gameObject.SetActive(false);
             });
            btnHelp.onClick.AddListener(() => {
                OpenView();
             });
        }

        private void FormatView()
        {
            rootMain.gameObject.SetActive(false);
            gameObject.SetActive(true);
        }

        public void OpenView()
        {
            // Recentres the texture so a previous drag does not carry over.
            rootTexture.localPosition = Vector3.zero;
            rootMain.gameObject.SetActive(true);
        }
    }
}
