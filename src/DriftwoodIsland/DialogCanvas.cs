/*
 * The canvas that dialogs draw on. It draws through the dialog camera when a dialog asks for it
 * (over the explore map or the camp), else through the game's current camera.
 */
using UnityEngine;

namespace DriftwoodIsland
{
    public class DialogCanvas : MonoBehaviour
    {
        public Camera dialogCamera;

        [SerializeField]
        private Camera uiCamera;

        [SerializeField]
        private Canvas canvas;

        public void SetDialogCamera(bool useDialogCamera, bool disableUICamera)
        {
            dialogCamera.enabled = useDialogCamera;
            uiCamera.enabled = !(useDialogCamera && disableUICamera);
            UpdateVisibility();
        }

        public void UpdateVisibility()
        {
            canvas.worldCamera = dialogCamera.enabled ? dialogCamera : Game.Instance.CurrentCamera;
        }
    }
}
