/*
 * Shows the QA button only while cheats are enabled, hides the popup each time the object is
 * enabled, and opens the popup on click.
 */
using UnityEngine;

namespace Scripts.QA
{
    public class QAToolButton : MonoBehaviour
    {
        [Header("COMPONENTS")]
        public GameObject m_PopupGo;
        public GameObject m_Button;

        private void OnEnable()
        {
            m_Button.SetActive(TimeMachine.cheatsEnabled);
            m_PopupGo.SetActive(false);
        }

        public void Handle_OnClick()
        {
            m_PopupGo.SetActive(true);
        }
    }
}
