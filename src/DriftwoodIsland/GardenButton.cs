using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
	/// <summary> Opens the island's garden; the garden's essence flies from here. </summary>
	public class GardenButton : MonoBehaviour
	{
		public static GardenButton instance;

		[SerializeField] private Button button;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		private void Awake()
		{
			instance = this;
			button.onClick.AddListener(OnClick);
		}

		public void OnClick()
		{
			AudioController.Play("button_click");
			DialogGarden.instance.Show();
		}
	}
}
