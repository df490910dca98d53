namespace DriftwoodIsland.Tutorial {

	// The gesture that a tutorial step's hand shows.
	public enum TutorialAction {
		Tap,
		Drag
	}
}
