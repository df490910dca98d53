namespace DriftwoodIsland
{
	/// <summary> Tells about the bird cage once the garden unlocked it (its text is the dialog's own). </summary>
	public class BirdCageInfoView : DialogView
	{
		public static BirdCageInfoView instance;

		protected override void Awake()
		{
			base.Awake();
			instance = this;
		}
	}
}
