/// <summary>
/// Named phases of play, from initializing and building to game over.
/// </summary>
public enum GameState {
	Initializing,
	Building,
	Processing,
	CheckMoreSteps,
	GameOver,
	Menu,
	Busy,
	FigureReturningBack,
	GamersTurn
}
