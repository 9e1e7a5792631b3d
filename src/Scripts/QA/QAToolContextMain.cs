/*
 * Wires the QA popup's buttons at start. World buttons ask the popup to display a world, two
 * buttons forward to popup handlers, and three buttons resume the pause menu and load a fixed
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Scripts.QA
{
    public class QAToolContextMain : MonoBehaviour
    {
        [Header("COMPONENTS")]
        public Button[] worldButtons;
        public Button upgradesButton;
        public Button ingameButton;
        public Button labSceneButton;
        public Button endingSceneButton;
        public Button sEndingSceneButton;

        QAToolPopup popup;

        private void Start()
        {
            // The popup is found once here; the listeners call whichever instance this returned.
            popup = FindObjectOfType<QAToolPopup>();

            for (int i = 0; i < worldButtons.Length; i++)
            {
                // Copied into a per-iteration local so each listener keeps its own number; button
                // 0 displays world 1 and button 1 displays world 2.
                int index = i + 1;
                worldButtons[i].onClick.AddListener(() => popup.DisplayWorld(index));
            }

            upgradesButton.onClick.AddListener(popup.Handle_UpgradesClick);
            ingameButton.onClick.AddListener(popup.Handle_IngameClick);
            labSceneButton.onClick.AddListener(Handle_LabSceneClick);
            endingSceneButton.onClick.AddListener(Handle_EndingSceneClick);
            sEndingSceneButton.onClick.AddListener(Handle_SEndingSceneClick);
        }

        public void Handle_LabSceneClick()
        {
            // Each scene handler needs a PauseMenu in the scene and finds it at click time.
            PauseMenu _pauseMenu = FindObjectOfType<PauseMenu>();

            _pauseMenu.Resume();

            SceneManager.LoadScene(SceneConstants.EDITOR_LAB);

        }

        public void Handle_EndingSceneClick()
        {

            PauseMenu _pauseMenu = FindObjectOfType<PauseMenu>();

            _pauseMenu.Resume();

            SceneManager.LoadScene(SceneConstants.SLIDES_ENDING);
        }
        public void Handle_SEndingSceneClick()
        {

            PauseMenu _pauseMenu = FindObjectOfType<PauseMenu>();

            _pauseMenu.Resume();

            SceneManager.LoadScene(SceneConstants.SLIDES_ENDINGSECRET);
        }
    }
}
