/*
 * Runs a block-placement puzzle on a 10×10 grid as one MonoBehaviour state machine. FixedUpdate
 * executes one-shot handlers (initialise, build, process a drop, check for moves, game over),
 * while Update drives dragging, the return of a rejected figure and the lift that carries each
 * batch of proposed figures. A dropped figure is snapped onto free cells. Full rows and columns
 * are then cleared by coroutines that award points and coins, and the board is tested for any
 * remaining legal placement. Coins, scores, mute, theme, rating and board progress persist through
 * PlayerPrefs and PlayerPrefs2, and a "completed" flag decides whether the next launch resumes the
 * saved board.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour{
	//SOUND
	private AudioSource _AudioClick;
	private AudioSource _AudioFigureSlidesIn, _AudioFigureReturnesBack;
	private AudioSource _AudioDestroyHorizontal, _AudioDestroyVertical;
	/// <summary>
	/// One AudioSource per entry of SoundsFigureSnappedToGrid, filled in InitAudio;
	/// PlayRandomSnapSound picks one of them at random for each successful drop.
	/// </summary>
	private AudioSource[] _AudiosFigureSnappedToGrid;
	private AudioSource _AudioNewHighScore;
	private AudioSource _AudioNoMovesLeft;
	/// <summary>
	/// Loaded from the "muted" and "muted_music" keys in InitAudio; every Play helper checks
	/// MutedSound before playing, and MutedMusic only drives the music buttons here.
	/// </summary>
	private bool MutedSound = false;
	private bool MutedMusic = false;

	//GAMEOBJECTS
	public GameObject[] Blocks = new GameObject[2];
	public GameObject PlaceholderBlock;
	public GameObject Frame;
	/// <summary>
	/// SlideIn animates Sliders[0] to Sliders[MaxFiguresVisible - 1], so this array needs at least
	/// MaxFiguresVisible entries.
	/// </summary>
	public GameObject[] Sliders = new GameObject[3];
	public GameObject UITitleScreen;
	public GameObject UIPauseScreen;
	public GameObject UILevelScreen;
	public GameObject UIGameOverScreen;
	public GameObject UITitleScreenOverlay;
	public GameObject UIPauseScreenOverlay;
	public GameObject UIGameOverScreenOverlay;
	public GameObject UIGameOverScreenNoAdsPanel;
	public GameObject UITitleScreenNoAdsPanel;
	public GameObject CurrentScoreTextObject;
	public GameObject BestScoreTextObject;
	public GameObject BestScoreTitleTextObject;
	public GameObject BestScoreGameOverTextObject;
	public GameObject BestScoreGameOverHeader;
	public GameObject SoundFigureSlidesIn;
	public GameObject SoundFigureReturnesBack;
	public GameObject SoundDestroyHorizontal;
	public GameObject SoundDestroyVertical;
	public GameObject SoundClick;
	public GameObject SoundNewHighScore;
	public GameObject SoundNoMovesLeft;
	public GameObject MuteBtnPauseScreen;
	public GameObject UnmuteBtnPauseScreen;
	public GameObject MuteBtnTitleScreen;
	public GameObject UnmuteBtnTitleScreen;
	public GameObject IAPObject;
	/// <summary>
	/// Parent of the proposed figures while they wait; moving it in Update moves the whole batch,
	/// and a figure leaves it only when it is picked up.
	/// </summary>
	public Transform Lift;
	public Text LastScoreText;
	public GameObject[] SoundsFigureSnappedToGrid = new GameObject[4];
	public Text CoinsTitleText, CoinsGameText;
	/// <summary>
	/// Indexed by the sprite id stored per cell in a save; LoadGame only reads it for ids above
	/// zero, because zero marks an empty cell.
	/// </summary>
	public GameObject[] Candies;
	/// <summary>
	/// Moved together with the lift and wrapped around in Update so the cars appear to loop
	/// continuously.
	/// </summary>
	public GameObject[] Vagonetki = new GameObject[3];
	public GameObject StoreUI, SettingsUI, HelpUI;
	public GameObject RemoveAdsBtn, Coins2XBtn;
	public GameObject SoundOnBtn, SoundOffBtn, MusicOnBtn, MusicOffBtn;
	public Text RemoveAdsCost;
	public GameObject RestorePurchasesBtn;
	public GameObject SettingsButtonX, SettingsButtonBack, PauseOverlay, PausePanel;
	public GameObject RatePopup;
	public GameObject QuitPopup;

	/// <summary>
	/// Sets both dimensions of GridMap, the count that makes a row or column full in CheckLines,
	/// and the per-line multiplier of the bonus score.
	/// </summary>
	private const int GridSize = 10;
	/// <summary>
	/// Scale of a figure while it sits on the lift; the figure named "Line5V" uses 0.48 instead,
	/// and a dragged figure is set to full scale.
	/// </summary>
	private const float MinimizedScale = 0.6f;
	/// <summary>
	/// ShuffleFiguresTime is the number of full shuffle passes over the pool; MaxFiguresVisible is
	/// how many figures one batch deals onto the lift.
	/// </summary>
	private int ShuffleFiguresTime = 7, MaxFiguresVisible = 3;
	/// <summary>
	/// Second thresholds compared with ActivelySumTime in CheckRate to decide when the rating popup
	/// may appear or reappear.
	/// </summary>
	private int Time1 = 480, Time2 = 720, Time3 = 3000; //480, 720, 3000 seconds
	/// <summary>
	/// Offsets used by CreateMap: cell (x, y) sits at (x - 4.5, y - 3.5, 1), so cell centres span
	/// -4.5..4.5 horizontally and -3.5..5.5 vertically.
	/// </summary>
	private float _DeltaX = -4.5f, _DeltaY = -3.5f, _PosZ = 1f; //map

	private int TotalFigures;
	/// <summary>
	/// _ReturnSpeed is world units per second for a figure moving back to the lift; _DeltaUp raises
	/// a dragged figure above the touch point.
	/// </summary>
	private float _ReturnSpeed = 50, _DeltaUp = 2.3f;
	private UnityEngine.Color _DayBackground = new UnityEngine.Color(246.0f/256.0f, 246.0f/256.0f, 246.0f/256.0f);
	private UnityEngine.Color _DayMuteBtnColor = new UnityEngine.Color(125.0f/256.0f, 125.0f/256.0f, 125.0f/256.0f);

	private UnityEngine.Color _NightBackground = new UnityEngine.Color(35.0f/256.0f, 35.0f/256.0f, 35.0f/256.0f);
	private UnityEngine.Color _NightMuteBtnColor = new UnityEngine.Color(246.0f/256.0f, 246.0f/256.0f, 246.0f/256.0f);
	/// <summary>
	/// Holds "night" or "day" once a theme setter has run; UIApplyTheme treats anything but "night"
	/// as day.
	/// </summary>
	private string _Theme = string.Empty;
	/// <summary>
	/// Read by both FixedUpdate and Update, so the value set by one handler decides which loop acts
	/// on the next frame.
	/// </summary>
	private GameState CurrentState;
	/// <summary>
	/// Incremented for each figure put on the lift and decremented by each successful snap;
	/// reaching zero makes the caller deal a new batch.
	/// </summary>
	private int FiguresLeft;
	private Figure SelectedFigure;
	private UnityEngine.Vector3 FigureStartPosition, SliderStartPosition;

	/// <summary>
	/// Indexed [row, column] with row 0 at the bottom, because CreateMap places row y at height y +
	/// _DeltaY.
	/// </summary>
	private GameObject[,] GridMap;
	/// <summary>
	/// Pool built once per scene; figures are dealt from its end, with _FiguresAvailable marking
	/// how many entries are still undealt.
	/// </summary>
	private Figure[] AllFigures;
	/// <summary>
	/// Figures currently on the lift or being dragged; SaveGame writes their ids and MoreStepsExist
	/// tests only these.
	/// </summary>
	private List<Figure> ProposedFigures;
	private bool ShowHint;
	/// <summary>
	/// Single slot used by UIPause and UIResume; a second pause before resuming overwrites it.
	/// </summary>
	private GameState SavedState;

	private UnityEngine.UI.Text CurrentScoreText;
	private UnityEngine.UI.Text BestScoreText, BestScoreTitleText, BestScoreGameOverText, BestScoreGameOverHeaderText;
	private int CurrentScore;
	private int BestScore;
	private int Coins, GamesPlayed;

	private string[] _OtherApps = new string[]{"com.evnevia.sixking"};
	/// <summary>
	/// Seconds of finished games summed across sessions and stored as "sumtime"; CheckRate compares
	/// it with Time1 to Time3.
	/// </summary>
	private float ActivelySumTime;
	/// <summary>
	/// 0 lets the rating popup appear, 1 means "later" and 2 means "never"; being static, it keeps
	/// its value across scene reloads.
	/// </summary>
	private static int RateHidden = 0;
	/// <summary>
	/// Set when the level UI is shown; CheckRate subtracts it from Time.time to get the length of
	/// the finished game.
	/// </summary>
	private float LevelStartTime;

	/// <summary>
	/// When set, each cleared line pays two coins instead of one.
	/// </summary>
	public static bool Coins2X;
	/// <summary>
	/// Set by UIRevive and cleared by UIBackToTitleScreen; a second game over while it is set skips
	/// the game-over screen and returns to the title.
	/// </summary>
	public static bool WasRevived = false;

	/// <summary>
	/// Direction of the next lift slide; it flips each time the lift reaches its stopping point.
	/// </summary>
	private bool DirRight = false;

	public static GameManager Instance;
	public static bool AdsEnabled = true;

	/// <summary>
	/// Cached transform of the figure that is animating back to the lift, set on the first frame of
	/// FigureReturningBack.
	/// </summary>
	private Transform _FigTransform;
	private bool _FigureReturning = false;
	/// <summary>
	/// Touch point minus figure position at pick-up, so the figure keeps the same grip while
	/// dragged.
	/// </summary>
	private UnityEngine.Vector3 _Offset;
	/// <summary>
	/// Static, so it stays false after the first initialisation even when the scene is reloaded;
	/// one-time setup therefore runs once per process.
	/// </summary>
	private static bool _NewLaunchToday = true; //to show saved progress.

	/// <summary>
	/// Static services created in the first initialisation and reused by every later scene load.
	/// </summary>
	private static GameAds AdsObject;
	private static GoogleGameServices GPServices;
	private static IAP GameStore;

	private bool DEBUG_MODE = false;
	private static string packageName = "com.block.puzzle.candy";
	private static string serverIp = "http://ads-config.example";

	/// <summary>
	/// Counts how many times the title screen has been shown in this process.
	/// </summary>
	private static int _GamesPlayed = 0;

	/// <summary>
	/// _StepX spaces the three figures on the lift at -3.7, 0 and 3.7; _DetonatorSpeed and
	/// _BonusSpeed are the delays between single points in line clearing and bonus counting;
	/// _SlideInDelay staggers the slider animations.
	/// </summary>
	private float _StepX = 3.7f, //width of cells + space * (BlockProps.ScaleFactor)
	_DetonatorSpeed = 0.033f, _BonusSpeed = 0.08f, _SlideInDelay = 0.1f;
	/// <summary>
	/// Set by GetNextFigures and cleared in Update once the lift reaches its stop, so a restored
	/// game that never sets it keeps the lift still.
	/// </summary>
	private bool _CanSlide = false;
	/// <summary>
	/// _DetonatorX and _DetonatorY are the column and row of the first cell matched in SnapToMap,
	/// -1 until a match, and serve as the start point of line destruction; _FiguresAvailable counts
	/// undealt figures at the front of AllFigures.
	/// </summary>
	private int _DetonatorX, _DetonatorY, _FiguresAvailable;
	/// <summary>
	/// Scratch arrays for CenterBlocksInFigure holding the distinct block x and y positions of one
	/// figure, up to 25 each.
	/// </summary>
	private float [] ys = new float[25], xs = new float[25];

	/// <summary>
	/// Loads the mute flags and caches every AudioSource; it must run before any Play helper, which
	/// StateHandlerInitializing ensures.
	/// </summary>
	void InitAudio(){
		//Independent on scene
		if(PlayerPrefs.GetInt("muted", 0) == 1){
			MutedSound = true;
		}
		if(PlayerPrefs.GetInt("muted_music", 0) == 1){
			MutedMusic = true;
		}

		//Dependant on scene
		this._AudioClick = SoundClick.GetComponent<AudioSource>();
		this._AudioFigureSlidesIn = SoundFigureSlidesIn.GetComponent<AudioSource>();
		this._AudioFigureReturnesBack = SoundFigureReturnesBack.GetComponent<AudioSource>();
		this._AudioDestroyHorizontal = SoundDestroyHorizontal.GetComponent<AudioSource>();
		this._AudioDestroyVertical = SoundDestroyVertical.GetComponent<AudioSource>();
		this._AudiosFigureSnappedToGrid = new AudioSource[SoundsFigureSnappedToGrid.Length];
		for(int i = 0; i < SoundsFigureSnappedToGrid.Length; i++){
			this._AudiosFigureSnappedToGrid[i] = SoundsFigureSnappedToGrid[i].GetComponent<AudioSource>();
		}
		this._AudioNewHighScore = SoundNewHighScore.GetComponent<AudioSource>();
		this._AudioNoMovesLeft = SoundNoMovesLeft.GetComponent<AudioSource>();

		UpdateMuteButtons();
	}

	/// <summary>
	/// Each pair shows exactly one button: the "on" button while unmuted and the "off" button while
	/// muted.
	/// </summary>
	void UpdateMuteButtons(){
		this.SoundOnBtn.SetActive(!this.MutedSound);
		this.SoundOffBtn.SetActive(this.MutedSound);
		this.MusicOnBtn.SetActive(!this.MutedMusic);
		this.MusicOffBtn.SetActive(this.MutedMusic);
	}

	/// <summary>
	/// Sets the flag and persists it at once, so the choice survives a crash or forced close.
	/// </summary>
	void MuteSound(){
		this.MutedSound = true;
		PlayerPrefs.SetInt("muted", 1);
		UpdateMuteButtons();
	}

	/// <summary>
	/// The flag is cleared before PlayClick so the confirmation click is audible; it only plays
	/// while the settings panel is open.
	/// </summary>
	void UnmuteSound(){
		this.MutedSound = false;
		PlayerPrefs.SetInt("muted", 0);
		if(SettingsUI.activeSelf){
			PlayClick();
		}
		UpdateMuteButtons();
	}

	void MuteMusic(){
		this.MutedMusic = true;
		PlayerPrefs.SetInt("muted_music", 1);
		UpdateMuteButtons();
	}

	/// <summary>
	/// Same as UnmuteSound: clear, persist, click if settings are open, then refresh the buttons.
	/// </summary>
	void UnmuteMusic(){
		this.MutedMusic = false;
		PlayerPrefs.SetInt("muted_music", 0);
		if(SettingsUI.activeSelf){
			PlayClick();
		}
		UpdateMuteButtons();
	}

	/// <summary>
	/// Each Play helper below returns silently while MutedSound is set; the music flag is never
	/// consulted.
	/// </summary>
	private void PlayClick() {
		if(!MutedSound){
			_AudioClick.Play();
		}
	}

	private void PlayFigureReturnesBack(){
		if(!MutedSound){
			_AudioFigureReturnesBack.Play();
		}
	}

	private void PlayDestroyHorizontal(){
		if(!MutedSound){
			_AudioDestroyHorizontal.Play();
		}
	}

	private void PlayDestroyVertical(){
		if(!MutedSound){
			_AudioDestroyVertical.Play();
		}
	}

	private void PlayFigureSlidesIn(){
		if(!MutedSound){
			_AudioFigureSlidesIn.Play();
		}
	}

	private void PlayNewHighScore(){
		if(!MutedSound){
			_AudioNewHighScore.Play();
		}
	}

	private void PlayNoMovesLeft(){
		if(!MutedSound){
			_AudioNoMovesLeft.Play();
		}
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so with four sources the index is 0 to 3.
	/// </summary>
	private void PlayRandomSnapSound(){
		if(!MutedSound){
			int rnd = UnityEngine.Random.Range(0, _AudiosFigureSnappedToGrid.Length);
			_AudiosFigureSnappedToGrid[rnd].Play();
		}
	}

	/// <summary>
	/// Publishes this component as the static Instance before any Start runs.
	/// </summary>
	void Awake () {
		Instance = this;
	}

	/// <summary>
	/// Only sets the state; the initialisation work itself runs on the next FixedUpdate.
	/// </summary>
	void Start(){
		ChangeState(GameState.Initializing);
	}

	/// <summary>
	/// Saving is limited to GamersTurn so a board that is between a snap and its line clearing is
	/// never written.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			if(CurrentState == GameState.GamersTurn){
				//Not during the animation of figures
				SaveGame();
			}
		}
	}

	void OnApplicationQuit(){
		if(CurrentState == GameState.GamersTurn){
			SaveGame();
		}
	}

	/// <summary>
	/// Just records the state; the matching handler runs on the next FixedUpdate or Update tick.
	/// </summary>
	void ChangeState(GameState newState){
		CurrentState = newState;
	}

	void SaveState(){
		SavedState = CurrentState;
	}

	void RestoreState(){
		CurrentState = SavedState;
	}

	/// <summary>
	/// Each handler is preceded by a switch to Busy so it runs exactly once; the handler then sets
	/// the next state, and Busy persists if it sets none.
	/// </summary>
	void FixedUpdate() {
		if (CurrentState == GameState.Initializing) {
			CurrentState = GameState.Busy;
			StateHandlerInitializing();
		} else if (CurrentState == GameState.Building) {
			CurrentState = GameState.Busy;
			StateHandlerBuilding();
		} else if (CurrentState == GameState.Processing) {
			CurrentState = GameState.Busy;
			StateHandlerProcessing();
		} else if (CurrentState == GameState.CheckMoreSteps){
			CurrentState = GameState.Busy;
			StateHandlerCheckMoreSteps();
		} else if (CurrentState == GameState.GameOver) {
			CurrentState = GameState.Busy;
			StateHandlerGameOver();
		} else if (CurrentState == GameState.Menu) {
			//nothing to do, buttons are functional
		}
	}

	/// <summary>
	/// Per-frame states: dragging input in GamersTurn and the return animation in
	/// FigureReturningBack.
	/// </summary>
	void Update() {
		if (CurrentState == GameState.FigureReturningBack) {
			StateUpdateFigureReturningBack();
		} else if (CurrentState == GameState.GamersTurn) {
			StateUpdateGamersTurn();
		}

		//lift right-left
		if(_CanSlide){
			// The lift and the cars move 16 world units per second.
			UnityEngine.Vector3 v = UnityEngine.Vector3.right * Time.deltaTime * 16;
			//---------------------------
			if(!DirRight){
				Lift.transform.position -= v;
				//Cars..
				for(int i = 0; i < 4; i++){
					Vagonetki[i].transform.localPosition -= v;
					// A car passing -5.78 jumps 24.68 to the right, to about 18.9, so the cars
					// loop without a visible gap.
					if(Vagonetki[i].transform.localPosition.x <= -5.78f){
						Vagonetki[i].transform.localPosition = new UnityEngine.Vector3( Vagonetki[i].transform.localPosition.x + 24.68f,
							Vagonetki[i].transform.localPosition.y, Vagonetki[i].transform.localPosition.z);
					}
				}
				//..

				if(Lift.transform.position.x < 0.3f){
					_CanSlide = false;
					DirRight = !DirRight;
				}
			} else {
				Lift.transform.position += v;
				//Cars..
				for(int i = 0; i < 4; i++){
					Vagonetki[i].transform.localPosition += v;
					// Mirror of the leftward wrap: past 15.78 a car jumps 24.68 to the left.
					if(Vagonetki[i].transform.localPosition.x >= 15.78f){
						Vagonetki[i].transform.localPosition = new UnityEngine.Vector3( Vagonetki[i].transform.localPosition.x - 24.68f,
							Vagonetki[i].transform.localPosition.y, Vagonetki[i].transform.localPosition.z);
					}
				}
				//..

				if(Lift.transform.position.x > -0.1f){
					_CanSlide = false;
					DirRight = !DirRight;
				}
			}
		}

		// Checked every frame regardless of state, so Escape works in menus as well as during
		// play.
		UICheckEscButton();
	}

	/// <summary>
	/// Occupies every free cell of rows 1, 3, 5, 7 and 9, so CheckLines finds those five rows full,
	/// clears them and grants a 50-point bonus.
	/// </summary>
	public void UIReviveOld(){
		//for testing purposes
		//occupy every cell of every second row
		 for(int i = 0; i < GridSize; i++){
		 	for(int j = 0; j < GridSize; j++){
		 		if(i%2 == 0) continue;

				GameObject HoleBlock = GridMap[i, j];
				MapBlock HoleBlockScript = HoleBlock.GetComponent<MapBlock>();
				if(HoleBlockScript.Occupied == true)continue;
				HoleBlockScript.OccupyBlock();
		 	}
		 }

		UIGameOverScreen.SetActive(false);
		CheckLines(); //check lines for we've filled some cells

		// If the last figure had just been placed, a fresh batch is dealt before the move check.
		if(FiguresLeft == 0){
			GetNextFigures();
		}

		// Routing through CheckMoreSteps means the game ends again if the changed board still
		// admits no move.
		ChangeState (GameState.CheckMoreSteps);
	}

	/// <summary>
	/// Waits 0.4 seconds, then empties a random 5×5 square; Range(1, 4) yields 1 to 3, so for left
	/// 2 and bottom 3 rows 3–7 and columns 2–6 are cleared.
	/// </summary>
	IEnumerator ReviveAfterDelay(){
		yield return new WaitForSeconds(0.4f);
		int left = UnityEngine.Random.Range(1, 4), bottom = UnityEngine.Random.Range(1, 4);
		for(int i = bottom; i < bottom + 5; i++){
			for(int j = left; j < left + 5; j++){
				GameObject HoleBlock = GridMap[i, j];
				MapBlock HoleBlockScript = HoleBlock.GetComponent<MapBlock>();
				// Only occupied cells are destroyed and freed; free cells in the square are left
				// as they are.
				if(HoleBlockScript.Occupied == true ){
					HoleBlockScript.DestroyBlock();
					HoleBlockScript.FreeBlock();
				}
			}
		}

		UIGameOverScreen.SetActive(false);

		if(FiguresLeft == 0){
			GetNextFigures();
		}

		ChangeState (GameState.CheckMoreSteps);
	}

	/// <summary>
	/// Marks the revive so the next game over goes straight to the title screen, then clears the
	/// board after the delay.
	/// </summary>
	public void UIRevive(){
		WasRevived = true;
		StartCoroutine(ReviveAfterDelay());
	}

	//Callback from IAP-------------------------------

	public void OnCoinsPurchased(int coins){
		// Purchase callback; AddCoins updates both coin labels and persists the new total.
		AddCoins(coins);
	}

	//Revive for Coins

	public void ReviveCoins(){
		// Costs 200 coins; with fewer coins nothing happens and no click plays.
		if(SpendCoins(200)){
			PlayClick();
			UIRevive();
		}
	}

	//Revive for Video
	//Called on ad button click
	public void ReviveVideo(){
		// Only requests the rewarded video; the revive itself happens in OnVideoWatched.
		AdsObject.ShowRewardBasedVideo(1);
	}

	//Called from unity when video watched
	public void OnVideoWatched(){
		UIRevive();
	}

	/// <summary>
	/// Persists the marker that StateHandlerInitializing compares with the same literal on later
	/// launches, then hides the button and removes the banner.
	/// </summary>
	public void OnAdsRemoved(){
		PlayerPrefs2.SetString("noads", "OKa");
		AdsEnabled = false;
		RemoveAdsBtn.SetActive(false);
		AdsObject.RemoveBanner();
	}

	/// <summary>
	/// Persists the marker checked at launch and turns on double coins for the rest of this
	/// process.
	/// </summary>
	public void OnCoins2XPurchased(){
		PlayerPrefs2.SetString("coins2x", "OKb");
		Coins2X = true;
		Coins2XBtn.SetActive(false);
	}

	/// <summary>
	/// Writes "score;cells;figureIds;", where cells are GridMap read row by row from [0,0] with
	/// each sprite id (or 0 for free) followed by a comma; for example "37;0,0,5,…,;12,3,;". Coins
	/// are stored under their own key.
	/// </summary>
	void SaveGame(){
		//Coins
		PlayerPrefs2.SetInt("coins", this.Coins);
		//Score
		string s = this.CurrentScore.ToString() + ";";
		//Grid Map
		string gridmap = string.Empty;
		for(int i = 0; i < GridSize; i++){
			for(int j = 0; j < GridSize; j++){
				GameObject BlockObject = GridMap[i, j];
				MapBlock BlockProp = BlockObject.GetComponent<MapBlock>();
				string val = "0";
				if(BlockProp.Occupied){
					val = BlockProp.SpriteId.ToString();
				}
				gridmap += val + ",";
			}
		}
		s += gridmap+ ";";
		//Figures
		string elements = string.Empty;
		foreach(Figure fig in ProposedFigures){
			elements += fig.Id.ToString() +",";
		}
		s += elements + ";";
		//Save
		PlayerPrefs2.SetString("save", s);
	}

	/// <summary>
	/// Restores score, board and proposed figures from the save string; it requires CreateMap and
	/// BuildFigures to have run and returns false, marking the game completed, when no save exists
	/// or any parse or index step throws.
	/// </summary>
	bool LoadGame(){
		//Reverts the game to the last saved state.
		try{
			//Coins
			this.Coins = PlayerPrefs2.GetInt("coins");
			string save_string = PlayerPrefs2.GetString("save");
			// An empty save becomes "0" and the game is marked completed, so the caller deals a
			// fresh batch instead.
			if(string.IsNullOrEmpty(save_string)){
				PlayerPrefs2.SetString("save", "0");
				PlayerPrefs.SetInt("completed", 1);
				return false;
			}

			// Field 0 is the score, field 1 the board and field 2 the figure ids, matching the
			// order SaveGame writes.
			string[] gamedata = save_string.Split(';');
			//Score
			this.CurrentScore = Int32.Parse(gamedata[0]);
			this.CurrentScoreText.text = CurrentScore.ToString();
			this.LastScoreText.text = CurrentScore.ToString();
			//Grid Map
			string[] grid = gamedata[1].Split(',');
			//Figures
			string[] figs = gamedata[2].Split(',');
			//Setting GRID
			int index = 0;
			for(int i = 0; i < GridSize; i++){
				for(int j = 0; j < GridSize; j++){
					string val = grid[index];
					if(string.IsNullOrEmpty(val)){
						continue;
					}
					int n = Int32.Parse(val);
					// Sprite id 0 marks a free cell; for any other id the cell gets the matching
					// Candies sprite, reserved first and then occupied, as in snapping.
					if(n > 0){
						GameObject PlaceHolderBlockObject = GridMap[i, j];
						MapBlock PlaceHolderBlockProps = PlaceHolderBlockObject.GetComponent<MapBlock>();
						PlaceHolderBlockProps.ReserveBlock(this.Candies[n].GetComponent<SpriteRenderer>().sprite, n);
						PlaceHolderBlockProps.OccupyBlock();
					}
					index++;
				}
			}
			//Figures
			Lift.transform.position = new Vector2(0.3f, Lift.transform.position.y); //Off animation
			// Figures are built anew from their saved ids rather than taken from the pool; index i
			// gives x offsets -3.7, 0 and 3.7 for the first three entries.
			for(int i = 0; i < figs.Length; i++){
				string val = figs[i];
				if(string.IsNullOrEmpty(val)){
					continue;
				}
				int n = Int32.Parse(val);

				Figure fig = Builder.BuildFigure(n, this.Blocks, this.Frame);
				GameObject figobj = fig.FigureObject;
				figobj.transform.parent = Lift;
				figobj.transform.localPosition = new Vector3(i * _StepX - _StepX, 0f, 0f);
				CenterBlocksInFigure(fig.FigureObject);
				figobj.transform.localScale = new Vector3(MinimizedScale, MinimizedScale, 1f);
				if(fig.Name.Equals("Line5V")){
					figobj.transform.localScale = new Vector3(0.48f, 0.48f, 1f);
				}
				figobj.SetActive(true);

				FiguresLeft++;
				this.ProposedFigures.Add(fig);
				_FiguresAvailable--;
			}
		}catch{
			//if save failed - mark as completed
			PlayerPrefs2.SetString("save", "0");
			PlayerPrefs.SetInt("completed", 1);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs once per game over: adds the rounded length of this game to the persisted total, counts
	/// the game, logs it, and may raise the rating popup.
	/// </summary>
	void CheckRate(){
		var level_time = Mathf.Round(Time.time - LevelStartTime);
		ActivelySumTime += level_time;
		GamesPlayed++;
		PlayerPrefs.SetInt("games", GamesPlayed);
		PlayerPrefs.SetFloat("sumtime", ActivelySumTime);
		//------------------------
		string analytics_name = "died";
		//custom event analytics
		Analytics.CustomEvent(analytics_name, 
			new Dictionary<string, object>
		{
			{ "duration", level_time },	//duration of the game
			{ "score", this.CurrentScore },	//score of the whole game
			{ "bestscore", this.BestScore },
		});
		if(this.GamesPlayed >= 1){
			// For example, best 1200 with 500 seconds played shows the popup (over 480), best 800
			// needs 720 seconds, and 730 seconds qualifies regardless of score.
			if((this.BestScore >= 1000 && this.ActivelySumTime >= Time1) || this.ActivelySumTime >= Time2){
				if(RateHidden == 0){
					this.RatePopup.SetActive(true);
				}
			}
		}

		// After a "later", once 3000 seconds have accumulated the choice is reset and the time
		// total restarts from zero, so the thresholds above must be reached again.
		if(RateHidden == 1 && ActivelySumTime >= Time3){
			this.SaveRateAgain();
		}
	}

	/// <summary>
	/// Records "never" so the popup stays hidden, logs the choice, then opens the store page for
	/// this package through the market scheme.
	/// </summary>
	public void UIRateButton(){
		this.SaveRateNever();
		//---------------------------------
		string analytics_name = "rate-yes";
		//custom event analytics
		Analytics.CustomEvent(analytics_name, 
			new Dictionary<string, object>
		{
			{ "games", this.GamesPlayed },
			{ "time", this.ActivelySumTime },
			{ "score", this.CurrentScore },
			{ "bestscore", this.BestScore }
		});
		
		this.RatePopup.SetActive(false);

		Application.OpenURL("market://details?id="+packageName);
	}

	/// <summary>
	/// Records "later", which lets CheckRate re-enable the popup after Time3 seconds.
	/// </summary>
	public void UIRateLater(){
		this.SaveRateLater();
		//---------------------------------
		string analytics_name = "rate-later";
		//custom event analytics
		Analytics.CustomEvent(analytics_name, 
			new Dictionary<string, object>
		{
			{ "games", this.GamesPlayed },
			{ "time", this.ActivelySumTime },
			{ "score", this.CurrentScore },
			{ "bestscore", this.BestScore }
		});

		this.RatePopup.SetActive(false);
	}

	/// <summary>
	/// Records "never"; RateHidden 2 is never reset by CheckRate.
	/// </summary>
	public void UIRateNever(){
		this.SaveRateNever();
		//---------------------------------
		string analytics_name = "rate-never";
		//custom event analytics
		Analytics.CustomEvent(analytics_name, 
			new Dictionary<string, object>
		{
			{ "games", this.GamesPlayed },
			{ "time", this.ActivelySumTime },
			{ "score", this.CurrentScore },
			{ "bestscore", this.BestScore }
		});

		this.RatePopup.SetActive(false);
	}

	/// <summary>
	/// Zeroes both the flag and the time total and writes them out immediately.
	/// </summary>
	void SaveRateAgain(){
		RateHidden = 0;
		PlayerPrefs.SetInt("ratehidden", RateHidden);
		this.ActivelySumTime = 0;
		PlayerPrefs.SetFloat("sumtime", ActivelySumTime);
		PlayerPrefs.Save();
	}

	void SaveRateLater(){
		RateHidden = 1;
		PlayerPrefs.SetInt("ratehidden", RateHidden);
		PlayerPrefs.Save();
	}

	void SaveRateNever(){
		RateHidden = 2;
		PlayerPrefs.SetInt("ratehidden", RateHidden);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The grid and the figure pool must exist before LoadGame runs; a completed flag of 0 means a
	/// board was left mid-game and is restored, otherwise a new batch is dealt.
	/// </summary>
	void StateHandlerBuilding() {
		CreateMap();
		BuildFigures();
		//-------------- Check if we've saved the state last time
		int completed = PlayerPrefs.GetInt("completed", 0); 
		//1 - if last time we came to the end or press back
		//0 - if last time we closed the game during the process (saved state?)
		if(completed == 0){
			if(!LoadGame()){ GetNextFigures(); }
		}else{
			GetNextFigures();
		}

		// From here on the game counts as unfinished, so a close in GamersTurn saves the board and
		// the next launch resumes it.
		PlayerPrefs.SetInt("completed", 0); //this time we can close the game without saving!
		//-------------- 
		ChangeState (GameState.GamersTurn);
	}


	/// <summary>
	/// Instantiates 100 placeholder cells stored as [y, x]; for example cell [2, 7] sits at (2.5,
	/// -1.5, 1).
	/// </summary>
	void CreateMap() {
		this.GridMap = new GameObject[GridSize, GridSize];
		for (int y = 0; y < GridSize; y++) {
			for (int x = 0; x < GridSize; x++) {
				GameObject o = Instantiate(PlaceholderBlock);
				o.transform.position = new Vector3(x + _DeltaX, y + _DeltaY, _PosZ);
				this.GridMap[y, x] = o;
			}
		}
	}

	/// <summary>
	/// Builds CountOfFigures[i] copies of each structure i, all inactive, then shuffles them; for
	/// counts {2, 1, 3} the pool holds six figures.
	/// </summary>
	void BuildFigures() {
		int countStructures = Builder.FigureNames.Length;

		this.TotalFigures = sum(Builder.CountOfFigures);
		this.ProposedFigures = new List<Figure>(); //empty list

		//Create all figures
		this.AllFigures = new Figure[TotalFigures];
		int builtStructures = 0;
		for (int i = 0; i < countStructures; i++) {
			for (int j = 0; j < Builder.CountOfFigures[i]; j++) {
				Figure structure = Builder.BuildFigure(i, this.Blocks, this.Frame);
				this.AllFigures[builtStructures] = structure; //add structure GAMEobject
				structure.FigureObject.SetActive (false); //turn it off
				builtStructures++;
			}
		}
		this.ShuffleFigures(ShuffleFiguresTime);
	}

	/// <summary>
	/// Plain total of the array; an empty array gives 0.
	/// </summary>
	int sum(int[] array){
		int total = 0;
		for(int i = 0; i < array.Length; i++){
			total += array[i];
		}
		return total;
	}

	/// <summary>
	/// The next state is GamersTurn if any proposed figure still fits anywhere, otherwise GameOver.
	/// </summary>
	void StateHandlerCheckMoreSteps() {
		//if there is no more space for the figures - game is over
		if(MoreStepsExist() ){
			ChangeState(GameState.GamersTurn);
			return;
		}

		ChangeState(GameState.GameOver);
	}

	/// <summary>
	/// Copies occupancy into an int grid, then tries every proposed figure at every offset; the
	/// first position with no blueprint cell on an occupied cell returns true, and an empty
	/// ProposedFigures returns false.
	/// </summary>
	bool MoreStepsExist(){
		int[,] Grid = new int[GridSize,GridSize];
		for (int i = 0; i < GridSize; i++) {
			for (int j = 0; j < GridSize; j++) {
				if(this.GridMap[i,j].GetComponent<MapBlock>().Occupied){
					Grid[i,j] = 1;
				}
			}
		}

		foreach(Figure fig in this.ProposedFigures){
			//From UP LEFT as 0,0
			for(int i = 0; i < ( GridSize - fig.Height + 1 ); i++){
				for(int j = 0; j < ( GridSize - fig.Width + 1 ); j++){
					
					bool figure_ok = false;
					for(int y = 0; y < fig.Height; y++){
						for(int x = 0; x < fig.Width; x++){
							// Blueprint row y lands on grid row i + Height - 1 - y, so blueprint
							// row 0 is the top of the placement; for Height 2 at i = 3, row 0 maps
							// to grid row 4 and row 1 to grid row 3.
							if(	fig.Blueprint[y,x] > 0 && Grid[i+fig.Height-1-y,j+x] == 1){
								figure_ok = true;
							}
						}
					}
					// figure_ok becomes true on a collision, so false here means the figure fits
					// at this offset.
					if(!figure_ok){
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The first call sets up the return (cached transform, lift scale, cleared highlights) and
	/// later calls move the figure; it hands back GamersTurn once within 0.1 units on both axes.
	/// </summary>
	void StateUpdateFigureReturningBack() {
		if (this._FigureReturning) {//just started
			// At 50 units per second a figure 10 units away gets back in about 0.2 seconds.
			float step = Time.deltaTime * this._ReturnSpeed;
			_FigTransform.position = Vector3.MoveTowards(_FigTransform.position, 
				this.FigureStartPosition, step);

			if(Mathf.Abs(_FigTransform.position.x - this.FigureStartPosition.x) <= 0.1f){
				if(Mathf.Abs(_FigTransform.position.y - this.FigureStartPosition.y) <= 0.1f){
					this.SelectedFigure = null;
					this.FigureStartPosition = Vector3.zero;
					this._FigureReturning = false;
					ChangeState(GameState.GamersTurn);
				}
			}
		} else { //first update we here!
			_FigureReturning = true;
			_FigTransform = SelectedFigure.FigureObject.transform;
			_FigTransform.localScale = new Vector3(MinimizedScale, MinimizedScale, 1f);
			if(SelectedFigure.Name.Equals("Line5V")){
				_FigTransform.localScale = new Vector3(0.48f, 0.48f, 1f);
			}
			//Unhighlight all map blocks if any!
			for(int i = 0; i < GridSize; i++){
				for(int j = 0; j < GridSize; j++){
					GameObject o = GridMap[i, j];
					MapBlock c = o.GetComponent<MapBlock>();
					if(c.Occupied){
						continue;
					}
					c.Unhighlight();
				}
			}
		}

	}

	/// <summary>
	/// CheckRate must run before the ad checks below, because they read whether it opened the
	/// rating popup.
	/// </summary>
	void StateHandlerGameOver() {
		//Check the score here
		//Put our score on scoreboard
		this.SaveBestScore();

		this.CheckRate();

		PlayerPrefs.SetInt("completed", 1); //mark the game is over

		// After a revive the game-over screen is skipped and the player is returned to the title
		// screen.
		if(WasRevived){
			//if we were revived once - special case for showing the panel
			if(!RatePopup.activeSelf && AdsEnabled){
				AdsObject.ShowInterstitial();
			}
			this.UIBackToTitleScreen();

		}else{
			//else - show GAMEOVER screen
			this.ShowGameOverScreen();
		}
	}

	/// <summary>
	/// BestScore == 0 makes the first finished game always write a record; since UpdateScore raises
	/// BestScore while the score climbs, a new record usually arrives here as equality.
	/// </summary>
	void SaveBestScore(){
		if(this.CurrentScore >= this.BestScore || this.BestScore == 0){
			//Best independent
			GPServices.ReportScore(BestScore);
			//Best for device
			PlayerPrefs2.SetInt( "best_score",  CurrentScore );
			this.BestScore = CurrentScore;
			this.BestScoreText.text = BestScore.ToString();
		}
	}

	/// <summary>
	/// Handles three inputs: a press picks up a figure, a release sends it to processing, and touch
	/// movement drags it and refreshes the highlight.
	/// </summary>
	void StateUpdateGamersTurn() {
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0)) {
			Vector3 touchPosition;
			if (Input.touchCount > 0) {
				touchPosition = Camera.main.ScreenToWorldPoint (Input.touches [0].position);
			} else {
				touchPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			}
			// A zero-length ray returns the collider at the touch point; only objects tagged
			// "Frame" can be picked up.
			RaycastHit2D hit = Physics2D.Raycast((Vector2) touchPosition, Vector2.zero); //from cam as (0,0) to contact point
			if (!hit || !hit.transform) { return; }
			if (!hit.transform.gameObject.tag.Equals("Frame")) {
				return;//not a frame
			}
			GameObject figureObject = hit.transform.gameObject;
			//store the ORIGINAL position of the figure when we've just started
			this.FigureStartPosition = figureObject.transform.position;

			var component = figureObject.GetComponent<FigureObjectProperties>();
			if (component != null) {
				_Offset = touchPosition - figureObject.transform.position;
				this.SelectedFigure = component.AssociatedFigure;
				// Detaching from the lift stops the lift's motion from moving the dragged figure.
				figureObject.transform.parent = null;
				//!!! reset the scale to full size instead of on-slider scale
				this.SelectedFigure.FigureObject.transform.localScale = Vector3.one;

				UnityEngine.Transform blocks = figureObject.transform.Find("Blocks");
				foreach (UnityEngine.Transform child in blocks) {
					var props = child.GetComponent<BlockProperties>();
					props.Squeeze();
				}

				// The figure keeps its grip offset and is raised by _DeltaUp so the finger does
				// not cover it.
				this.SelectedFigure.FigureObject.transform.position = 
					new Vector2(touchPosition.x - _Offset.x, touchPosition.y - _Offset.y + _DeltaUp);

			}
		} else if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetMouseButtonUp(0)) {
			// A release with nothing selected is ignored; with a selection the blocks are restored
			// and the drop is judged in Processing.
			if( this.SelectedFigure != null){

				Transform t = SelectedFigure.FigureObject.transform.Find("Blocks");
				foreach (UnityEngine.Transform child in t) {
					var props = child.GetComponent<BlockProperties>();
					props.Restore();
				}

				ChangeState(GameState.Processing);	
			}
		} else if (this.SelectedFigure != null && Input.touchCount > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Moved) {
				Vector3 touchPosition = Camera.main.ScreenToWorldPoint (Input.touches[0].position);
				this.SelectedFigure.FigureObject.transform.position = 
					new Vector2(touchPosition.x - _Offset.x, touchPosition.y - _Offset.y + _DeltaUp);
				CheckHighlight();
			}
		}
	}

	/// <summary>
	/// For each figure block, scans the whole grid, unhighlights free cells and reserves any free
	/// cell whose centre lies within 0.5 on both axes; with cells one unit apart, each block
	/// matches at most one cell.
	/// </summary>
	void CheckHighlight() {
		//select all children in figureobject
		List<MapBlock> children_to_map = new List<MapBlock>(); //tiles to map - smart search
		UnityEngine.Transform figure_blocks = this.SelectedFigure.FigureObject.transform.Find("Blocks");
		foreach (UnityEngine.Transform child_of_figure in figure_blocks) {
			for (int i = 0; i < GridSize; i++) {
				for (int j = 0; j < GridSize; j++) {
					GameObject o = GridMap[i, j];
					MapBlock c = o.GetComponent<MapBlock>();
					if(c.Occupied){
						continue;
					}
					c.Unhighlight();
					
					SpriteRenderer spriteRenderer = o.GetComponent<SpriteRenderer>();
					Bounds bounds = spriteRenderer.bounds;
					if (Mathf.Abs(bounds.center.x - child_of_figure.position.x) < 0.5f) {
						if (Mathf.Abs(bounds.center.y - child_of_figure.position.y) < 0.5f) {
							c.ReserveBlock(child_of_figure.GetComponent<SpriteRenderer>().sprite, child_of_figure.GetComponent<BlockProperties>().SpriteId);
							children_to_map.Add(c);
						}
					}//j
				}//i
			}//foreach
		}//children
		// Cells are highlighted only when every block found a free cell, so a partial overlap
		// shows no preview.
		if (children_to_map.Count == figure_blocks.childCount) {//smart search
			foreach (MapBlock map_block in children_to_map) {
				map_block.Highlight();
			}
		}		
	}

	/// <summary>
	/// Caches UI texts, loads persisted values and sets up audio, then chooses between the title
	/// menu and building a level.
	/// </summary>
	void StateHandlerInitializing() {
		//------------------------------------------------------------UI
		this.CurrentScoreText = this.CurrentScoreTextObject.GetComponent<UnityEngine.UI.Text>();
		this.BestScoreText = this.BestScoreTextObject.GetComponent<UnityEngine.UI.Text>();
		this.BestScoreTitleText = this.BestScoreTitleTextObject.GetComponent<UnityEngine.UI.Text>();
		this.BestScoreGameOverText = this.BestScoreGameOverTextObject.GetComponent<UnityEngine.UI.Text>();
		this.BestScoreGameOverHeaderText = this.BestScoreGameOverHeader.GetComponent<UnityEngine.UI.Text>();
		this.CurrentScoreText.text = "0";
		this.LastScoreText.text = "0";
		this.Coins = PlayerPrefs2.GetInt("coins");
		this.CoinsTitleText.text = Coins.ToString();
		this.CoinsGameText.text = Coins.ToString();
		this.BestScore = PlayerPrefs2.GetInt("best_score");
		this.BestScoreText.text = this.BestScore.ToString();
		this.GamesPlayed = PlayerPrefs.GetInt("games", 0);
		this.ActivelySumTime = PlayerPrefs.GetFloat("sumtime", 0);
		RateHidden = PlayerPrefs.GetInt("ratehidden", 0);
		//------------------------------------------------------------Sounds
		this.InitAudio();
		//------------------------------------------------------------All



		//==========================Only on first launch
		if(_NewLaunchToday){
			//Set first launch values
			FirstLaunchCheck(); //For sure

			//Check and set REMOVE ADS
			string noads = PlayerPrefs2.GetString("noads");
			if(noads.Equals("OKa")){
				AdsEnabled = false;
				RemoveAdsBtn.SetActive (false);
			}

			string coins2x = PlayerPrefs2.GetString("coins2x");
			if(coins2x.Equals("OKb")){
				Coins2X = true;
				Coins2XBtn.SetActive(false);
			}

			// The ad object is created once; Request fetches the ad ids and then initialises it.
			if(AdsObject == null){
				//Mobile Ads
				AdsObject = new GameAds();
				//Check enable
				StartCoroutine(Request());
			}

			GPServices = new GoogleGameServices();
			GameStore = IAPObject.GetComponent<IAP>();

			_NewLaunchToday = false;

			//Check if we need to show GamePlay or TitleScreen
			int completed = PlayerPrefs.GetInt("completed", 0); 
			//1 - if last time we came to the end or press back
			//0 - if last time we closed the game during the process (saved state?)
			
			if (completed == 1) {
				this.ShowTitleScreen();
				ChangeState (GameState.Menu);
			} else {
				this.ShowLevelUI();
				ChangeState (GameState.Building);
			}
		} else {
			this.ShowLevelUI();
			ChangeState (GameState.Building);
		}
		//====================================

	}

	/// <summary>
	/// Writes defaults only once per install; "completed" starts at 1 so the very first launch
	/// opens the title screen.
	/// </summary>
	void FirstLaunchCheck(){
		int launched_before = PlayerPrefs.GetInt("launched_before", 0);
		if(launched_before != 1){
			//First time launch
			PlayerPrefs.SetInt("launched_before", 1);
			//------------------------------
			PlayerPrefs.SetInt("muted", 0); //not muted by default
			//
			PlayerPrefs.SetString("theme", "day");
			//
			PlayerPrefs.SetInt("completed", 1);
			//--------------------------------
			PlayerPrefs.SetInt("games", 0);
			//
			PlayerPrefs.SetFloat("sumtime", 0);
			//
			PlayerPrefs.SetInt("ratehidden", 0);
			//--------------------------------
			PlayerPrefs2.SetInt("best_score", 0);
			//
			PlayerPrefs2.SetInt("coins", 0);
			//		
			PlayerPrefs2.SetString("noads", "no");
			//
			PlayerPrefs2.SetString("coins2x", "no");
			//
			PlayerPrefs2.SetString("save", "0");

		}
	}



	//Put in try/catch to be sure that game wont crash if anything.
	public IEnumerator Request(){
		WWW theServerRequest;
		if(DEBUG_MODE){
		   theServerRequest = new WWW( serverIp + "/ads/ads."+packageName+".debug.php");
		}else{
		   theServerRequest = new WWW( serverIp + "/ads/ads."+packageName+".php");
		}
		// Suspends the coroutine until the download finishes or fails.
		yield return theServerRequest;

		string BannerId = string.Empty;
		string InterstitialId =  string.Empty;
		string StaticInterstitialId = string.Empty;
		string VideoId = string.Empty;

		// On a request error every id stays empty and parsing is skipped.
		if(theServerRequest.error == null){
			string ans = theServerRequest.text;
			if(!string.IsNullOrEmpty(ans)){
				// Any exception, such as a pair with no colon making entities[1] throw, ends
				// parsing but keeps the ids found so far.
				try{
					string[] parts = ans.Split(',');
					if(parts.Length > 0){ //if there is at least 1 value
						for(int i = 0; i < parts.Length; i++){
							string[] entities = parts[i].Split(':');
							if(entities.Length > 0){
								string type = entities[0];
								string value = entities[1];
								if(type.Equals("banner")){
									BannerId = value;
								}else if(type.Equals("int1")){
									InterstitialId = value;
								} else if(type.Equals("int2")){
									StaticInterstitialId = value;
								} else if(type.Equals("video")){
									VideoId = value;
								}
							}//entities
						}//foreach part
					}//count > 0
				}catch{}//trycatch
			}

			//check if we have a correct info on the interstitial prop

			if(!string.IsNullOrEmpty(InterstitialId)){
				string analytics_name = "flex_ads";
				//custom event analytics
				Analytics.CustomEvent(analytics_name, 
					new Dictionary<string, object>
				{
					{ "dummy", 1 },
				});
			}
		}

		//Call Admob initialization
		AdsObject.InitAdmob(BannerId, InterstitialId, StaticInterstitialId, VideoId);
	}

	/// <summary>
	/// Opens the privacy policy page in the system browser.
	/// </summary>
	public void ShowPP(){
		Application.OpenURL("https://privacy.example/games-privacy-policy");
	}

	//==================================Button Callbacks
	//Buttons
	public void UIStartGame(){
		PlayClick();
		SceneManager.LoadScene("main");
	}

	/// <summary>
	/// The current state is saved before switching to Menu, so resume returns to it; the best score
	/// is stored in case the app is closed while paused.
	/// </summary>
	public void UIPause(){
		PlayClick();
		this.SaveState();
		this.ChangeState(GameState.Menu);
		this.SaveBestScore();
		//Show Pause Screen
		this.ShowPauseScreen();	
	}

	/// <summary>
	/// Only the pause screen is hidden; any other panel opened from the pause menu stays open.
	/// </summary>
	public void UIResume(){
		PlayClick();
		this.RestoreState();
		//Hide Pause Screen
		this.UIPauseScreen.SetActive(false);
	}

	/// <summary>
	/// Marks the game completed so the saved board is not resumed, and shows an interstitial only
	/// when leaving from somewhere other than the game-over screen.
	/// </summary>
	public void UIBackToTitleScreen(){
		PlayClick();
		WasRevived = false;
		PlayerPrefs.SetInt("completed", 1);
		//
		this.UIPauseScreen.SetActive(false);
		this.UILevelScreen.SetActive(false);

		if(AdsEnabled && !this.UIGameOverScreen.activeSelf){
			AdsObject.ShowInterstitial();
		}
		this.UIGameOverScreen.SetActive(false);

		this.ShowTitleScreen();
	}

	/// <summary>
	/// Reruns the move check: play continues if any figure fits, otherwise the game ends.
	/// </summary>
	public void UIShowNextMove(){
		PlayClick();
		this.ShowHint = true;
		this.ChangeState(GameState.CheckMoreSteps);
	}

	/// <summary>
	/// Opens the store page without touching RateHidden, then logs the direct rating.
	/// </summary>
	public void UIRateIt(){
		PlayClick();
		//----------------
		Application.OpenURL("market://details?id="+packageName);
		//---------------------------------
		string analytics_name = "rate-direct";
		//custom event analytics
		Analytics.CustomEvent(analytics_name, 
			new Dictionary<string, object>
		{
			{ "games", this.GamesPlayed },
			{ "time", this.ActivelySumTime },
			{ "score", this.CurrentScore },
			{ "bestscore", this.BestScore }
		});
	}

	public void UILeaderBoard(){
		PlayClick();
		GPServices.ShowLeaderboard();
	}

	//Buying

	//remove ads
	public void UINoAds(){
		PlayClick();
		GameStore.BuyRemoveAds();
	}
	//coins
	public void UIBuyDoubleCoins(){
		PlayClick();
		GameStore.BuyDoubleCoins();
	}

	/// <summary>
	/// The id is passed through to the store; OnCoinsPurchased adds the coins once the purchase
	/// completes.
	/// </summary>
	public void UIBuyCoins(int id){
		PlayClick();
		GameStore.BuyConsumable(id);
	}

	public void UIRestore(){
		PlayClick();
		GameStore.RestorePurchases();
	}

	//Store

	public void UIOpenStore(){
		PlayClick();
		StoreUI.SetActive(true);
	}

	public void UICloseStore(){
		StoreUI.SetActive(false);
	}

	//Help

	public void UICloseHelp(){
		HelpUI.SetActive(false);
	}

	//----------------------------------------------Theme
	public void UIApplyTheme(){
		bool night = _Theme.Equals("night");
		Camera.main.backgroundColor = night ? _NightBackground : _DayBackground;
		foreach(GameObject btn in new GameObject[]{MuteBtnPauseScreen, UnmuteBtnPauseScreen, MuteBtnTitleScreen, UnmuteBtnTitleScreen}){
			btn.GetComponent<Image>().color = night ? _NightMuteBtnColor : _DayMuteBtnColor;
		}
	}

	/// <summary>
	/// Toggles between night and day, persisting the new theme.
	/// </summary>
	public void UISwitchTheme(){
		//on button native
		if(_Theme.Equals("night")){
			UISetDayTheme();
		}else{
			UISetNightTheme();
		}
	}

	public void UISetNightTheme(){
		_Theme = "night";
		PlayerPrefs.SetString("theme", _Theme);
		this.UIApplyTheme();
	}

	public void UISetDayTheme(){
		_Theme = "day";
		PlayerPrefs.SetString("theme", _Theme);
		this.UIApplyTheme();
	}


	public void UIMuteUnmute(){
		if(MutedSound){
			UnmuteSound();
		} else {
			MuteSound();
		}
	}

	public void UIMuteUnmuteMusic(){
		if(MutedMusic){
			UnmuteMusic();
		} else {
			MuteMusic();
		}
	}
	//----------------------------------------------Other
	void ShowTitleScreen(){
		RemoveAdsCost.text = "$ 2.49";
		RestorePurchasesBtn.SetActive(false);

		this.UITitleScreen.SetActive(true);
		this.UISetDayTheme();
		//Always update title text with lastest score if no new.
		this.BestScoreTitleText.text = this.BestScoreText.text;
		
		_GamesPlayed++;

		AdsObject.LoadVideo();
	}

	/// <summary>
	/// Plays a click and reapplies the theme colours to the newly shown screen.
	/// </summary>
	void ShowPauseScreen(){
		PlayClick();
		this.UIPauseScreen.SetActive(true);
		this.UIApplyTheme();
	}

	/// <summary>
	/// SaveBestScore has already run, so equality means this game set or tied the record; a tie
	/// therefore also shows "New High Score!".
	/// </summary>
	void ShowGameOverScreen(){
		this.BestScoreGameOverText.text = this.CurrentScoreText.text;
		if(this.BestScore == this.CurrentScore){
			this.PlayNewHighScore();
			this.BestScoreGameOverHeaderText.text = "New High Score!";
			if(!this.RatePopup.activeSelf && AdsEnabled){
				AdsObject.ShowStaticInterstitial();
			}
		} else {
			this.PlayNoMovesLeft();
			this.BestScoreGameOverHeaderText.text = "No Moves Left";
			if(!this.RatePopup.activeSelf && AdsEnabled){
				AdsObject.ShowStaticInterstitial();
			}
		}
		this.UIGameOverScreen.SetActive(true);
		this.UIApplyTheme();
	}

	/// <summary>
	/// Records the start time that CheckRate uses for the game's length.
	/// </summary>
	void ShowLevelUI(){
		this.UILevelScreen.SetActive(true);
		this.UIApplyTheme();
		this.LevelStartTime = Time.time;
	}

	public void UIQuitApp(){
		Application.Quit();
	}

	/// <summary>
	/// Escape closes the topmost panel in this order: game over or pause returns to the title,
	/// settings, store, help or the quit popup close, the title raises the quit popup, and plain
	/// play pauses.
	/// </summary>
	void UICheckEscButton(){
		if(Input.GetKeyDown(KeyCode.Escape)){
			//Esc pressed
			if(this.UIGameOverScreen.activeSelf){
				this.UIBackToTitleScreen();
			} else if(this.SettingsUI.activeSelf){
				this.UICloseSettings();
			} else if(this.UIPauseScreen.activeSelf){
				this.UIBackToTitleScreen();
			} else if(this.StoreUI.activeSelf){
				this.UICloseStore();
			} else if(this.HelpUI.activeSelf){
				this.UICloseHelp();
			} else if(this.QuitPopup.activeSelf){
				this.QuitPopup.SetActive(false);
			} else if(this.UITitleScreen.activeSelf){
				//Raise popup form quitting the game.
				this.QuitPopup.SetActive(true);
			} else {
				this.UIPause();
			}
		}
	}

	/// <summary>
	/// From the title, settings show the X button; from pause they show the back button instead.
	/// </summary>
	public void UIOpenSettingsFromHome(){
		PlayClick();
		this.SettingsButtonX.SetActive(true);
		this.SettingsButtonBack.SetActive(false);
		SettingsUI.SetActive(true);
	}

	public void UIOpenSettingsFromPause(){
		PlayClick();
		this.SettingsButtonX.SetActive(false);
		this.SettingsButtonBack.SetActive(true);
		SettingsUI.SetActive(true);
	}

	/// <summary>
	/// Closing settings always reactivates the pause overlay and the pause panel.
	/// </summary>
	public void UICloseSettings(){
		SettingsUI.SetActive(false);
		this.PauseOverlay.SetActive(true);
		this.PausePanel.SetActive(true);
	}

	/// <summary>
	/// Marks the game completed so the reloaded scene starts a fresh board, and stores the best
	/// score before loading.
	/// </summary>
	public void UIRestart(){
		PlayerPrefs.SetInt("completed", 1);
		if(AdsEnabled){ AdsObject.ShowInterstitial(); }
		SaveBestScore();
		SceneManager.LoadScene("main");
	}
	//=================================================FIGURES PROCESSING

	void StateHandlerProcessing() {
		if (this.SelectedFigure != null) {
			if (this.SnapToMap()) {
				PlayRandomSnapSound();
				CheckLines();

				if(FiguresLeft == 0){
					GetNextFigures();
				}

				ChangeState(GameState.CheckMoreSteps);
			} else {
				PlayFigureReturnesBack();
				ChangeState(GameState.FigureReturningBack);
			}
		} else {
			Debug.Log ("Oops!");
		}
	}

	/// <summary>
	/// Adds one point; BestScore follows the current score live, so the labels show a new record as
	/// it happens.
	/// </summary>
	void UpdateScore(){
		this.CurrentScore++;
		this.CurrentScoreText.text = this.CurrentScore.ToString();
		this.LastScoreText.text = this.CurrentScore.ToString();
		if(this.CurrentScore >= this.BestScore){
			this.BestScore = this.CurrentScore; //just in case
			this.BestScoreText.text = this.BestScore.ToString();
			this.BestScoreTitleText.text = this.BestScore.ToString();
		}
	}

	//for bonus lines
	IEnumerator AddBonusScore(int bonus){
		for(int i = 0; i < bonus; i++){
			UpdateScore();					
			yield return new WaitForSeconds(_BonusSpeed);
		}
	}

	//return false if figure can't be placed on the place
	bool SnapToMap() {
		_DetonatorX = -1; _DetonatorY = -1;

		List<MapBlock> children_that_fitted = new List<MapBlock>(); //tiles to map - smart search
		UnityEngine.Transform figure_blocks = this.SelectedFigure.FigureObject.transform.Find("Blocks");
		foreach (UnityEngine.Transform child_of_figure in figure_blocks) {
			for (int i = 0; i < GridSize; i++) {
				for (int j = 0; j < GridSize; j++) {
					GameObject o = GridMap[i, j];
					MapBlock c = o.GetComponent<MapBlock>();
					if(c.Occupied){
						continue;
					}
					
					SpriteRenderer spriteRenderer = o.GetComponent<SpriteRenderer>();
					Bounds bounds = spriteRenderer.bounds;
					if (Mathf.Abs(bounds.center.x - child_of_figure.position.x) < 0.5f) {
						if (Mathf.Abs(bounds.center.y - child_of_figure.position.y) < 0.5f) {
							c.ReserveBlock(child_of_figure.GetComponent<SpriteRenderer>().sprite, child_of_figure.GetComponent<BlockProperties>().SpriteId);
							children_that_fitted.Add(c);
							if(_DetonatorX == -1){_DetonatorX = j; }
							if(_DetonatorY == -1){_DetonatorY = i; }
						}
					}//j
				}//i
			}//foreach
		}//children

		// Occupancy and score change only after the full match, so a partial overlap never leaves
		// cells occupied.
		if (children_that_fitted.Count == figure_blocks.childCount) {//smart search
			foreach (MapBlock map_block in children_that_fitted) {
				map_block.OccupyBlock();
				UpdateScore();
			}

			//------Sound is played outside
					
			this.DisposeSelectedFigure();
			this.SelectedFigure = null;

			//update figures left
			this.FiguresLeft--;

			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs synchronously up to the first yield, so the whole row left of the detonator column is
	/// recoloured and occupied inside the StartCoroutine call; cells are then destroyed one per
	/// 0.033 seconds, each for a point.
	/// </summary>
	IEnumerator DestroyHorizontalLeft(int y){
		int detX = this._DetonatorX;
		MapBlock detBlock = GridMap[y, detX].GetComponent<MapBlock>();
		// Covers columns detX - 1 down to 0; the right-hand coroutine covers detX to 9, so a row
		// pays 10 points, for example 4 to the left and 6 to the right when detX is 4.
		for (int j = (detX-1); j >= 0; j--) {
			GameObject o = GridMap[y, j];
			MapBlock BlockScript = o.GetComponent<MapBlock>();

			//Reserve by image and value
			BlockScript.ReserveBlock(detBlock.gameObject.GetComponent<SpriteRenderer>().sprite, detBlock.SpriteId);
			//Highlight
			BlockScript.OccupyBlock();
		}

		for (int j = (detX-1); j >= 0; j--) {
			GameObject o = GridMap[y, j];
			MapBlock BlockScript = o.GetComponent<MapBlock>();
			//Free if completed
			BlockScript.DestroyBlock();
			//----------Score inc
			this.UpdateScore();
			yield return new WaitForSeconds(_DetonatorSpeed);
		}
	}

	/// <summary>
	/// Counterpart of DestroyHorizontalLeft, covering the detonator column and everything to its
	/// right.
	/// </summary>
	IEnumerator DestroyHorizontalRight(int y){
		int detX = this._DetonatorX;
		MapBlock detBlock = GridMap[y, detX].GetComponent<MapBlock>();
		for (int j = detX; j < GridSize; j++) {
			GameObject o = GridMap[y, j];
			MapBlock BlockScript = o.GetComponent<MapBlock>();

			//Reserve by image and value
			BlockScript.ReserveBlock(detBlock.gameObject.GetComponent<SpriteRenderer>().sprite, detBlock.SpriteId);
			//Highlight
			BlockScript.OccupyBlock();
		}
		for (int j = detX; j < GridSize; j++) {
			GameObject o = GridMap[y, j];
			MapBlock BlockScript = o.GetComponent<MapBlock>();
			//Free if completed
			BlockScript.DestroyBlock();
			//----------Score inc
			this.UpdateScore();
			yield return new WaitForSeconds(_DetonatorSpeed);
		}
	}

	/// <summary>
	/// Covers rows from the detonator row to the top, repainted with the detonator cell's sprite.
	/// </summary>
	IEnumerator DestroyVerticalUp(int x){
		int detY = this._DetonatorY;
		MapBlock detBlock = GridMap[detY, x].GetComponent<MapBlock>();
		for (int j = detY; j < GridSize; j++) {
			GameObject o = GridMap[j, x];
			MapBlock BlockScript = o.GetComponent<MapBlock>();

			//Reserve by image and value
			BlockScript.ReserveBlock(detBlock.gameObject.GetComponent<SpriteRenderer>().sprite, detBlock.SpriteId);
			//Highlight
			BlockScript.OccupyBlock();
		}
		for (int j = detY; j < GridSize; j++) {
			GameObject o = GridMap[j, x];
			MapBlock BlockScript = o.GetComponent<MapBlock>();
			//Free if completed
			BlockScript.DestroyBlock();
			//----------Score inc
			this.UpdateScore();
			yield return new WaitForSeconds(_DetonatorSpeed);
		}
	}


	/// <summary>
	/// Covers the rows below the detonator row, down to row 0.
	/// </summary>
	IEnumerator DestroyVerticalDown(int x){
		int detY = this._DetonatorY;
		MapBlock detBlock = GridMap[detY, x].GetComponent<MapBlock>();
		for (int j = (detY-1); j >= 0; j--) {
			GameObject o = GridMap[j, x];
			MapBlock BlockScript = o.GetComponent<MapBlock>();

			//Reserve by image and value
			BlockScript.ReserveBlock(detBlock.gameObject.GetComponent<SpriteRenderer>().sprite, detBlock.SpriteId);
			//Highlight
			BlockScript.OccupyBlock();
		}

		for (int j = (detY-1); j >= 0; j--) {
			GameObject o = GridMap[j, x];
			MapBlock BlockScript = o.GetComponent<MapBlock>();
			//Free if completed
			BlockScript.DestroyBlock();
			//----------Score inc
			this.UpdateScore();
			yield return new WaitForSeconds(_DetonatorSpeed);
		}
	}

	/// <summary>
	/// Collects full rows and then full columns and starts their animations; because each coroutine
	/// occupies its cells before its first yield, all those calls finish before the FreeBlock loops
	/// below clear the lines.
	/// </summary>
	void CheckLines() {
		List<int> horizontal = new List<int>(), vertical = new List<int>();
		bool hplayed = false;

		for (int i = 0; i < GridSize; i++) {
			int flag = 0;
			for (int j = 0; j < GridSize; j++) {
				if (j == 0) {
					flag = 0;
				}
				if (GridMap[i, j].GetComponent<MapBlock>().Occupied) {
					flag++;
				}
			}
			if (flag == GridSize) {
				horizontal.Add(i);
				if(!hplayed){ PlayDestroyHorizontal(); } 
				hplayed = true;
				StartCoroutine(DestroyHorizontalLeft(i));
				StartCoroutine(DestroyHorizontalRight(i));
			}
		}
		
		bool vplayed = false;
		// Columns are tested before any row is freed, so a cell shared by a full row and a full
		// column counts for both.
		for (int i = 0; i < GridSize; i++) {
			int flag = 0;
			for (int j = 0; j < GridSize; j++) {
				if (j == 0) {
					flag = 0;
				}
				if (GridMap[j, i].GetComponent<MapBlock>().Occupied) {
					flag++;
				}
			}
			if (flag == GridSize) {
				vertical.Add(i);
				// The destroy sound plays once per direction, however many lines are cleared.
				if(!vplayed){ PlayDestroyVertical(); } 
				vplayed = true;
				StartCoroutine(DestroyVerticalUp(i));
				StartCoroutine(DestroyVerticalDown(i));
			}
		}

		//update coins
		foreach(int n in horizontal){
			for (int j = 0; j < GridSize; j++) {
				GridMap[n, j].GetComponent<MapBlock>().FreeBlock();
			}

			if(Coins2X){
				this.AddCoins(2);
			}else{
				this.AddCoins(1);
			}
		}
		
		foreach(int n in vertical){
			for (int j = 0; j < GridSize; j++) {
				GridMap[j, n].GetComponent<MapBlock>().FreeBlock();
			}

			if(Coins2X){
				this.AddCoins(2);
			}else{
				this.AddCoins(1);
			}
		}

		//Check if there is a bonus lines
		int lines = horizontal.Count + vertical.Count;
		if(lines > 1){
			StartCoroutine(AddBonusScore(lines * GridSize));
		}
	}

	/// <summary>
	/// Every change is persisted immediately along with both coin labels.
	/// </summary>
	void AddCoins(int coins){
		this.Coins += coins;
		this.CoinsTitleText.text = this.Coins.ToString();
		this.CoinsGameText.text = this.Coins.ToString();
		PlayerPrefs2.SetInt("coins", Coins);
	}

	/// <summary>
	/// Deducts and persists only when the balance covers the cost; otherwise nothing changes and
	/// false is returned.
	/// </summary>
	bool SpendCoins(int coins){
		if(this.Coins >= coins){
			this.Coins -= coins;
			this.CoinsTitleText.text = this.Coins.ToString();
			this.CoinsGameText.text = this.Coins.ToString();
			PlayerPrefs2.SetInt("coins", Coins);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The object stays in AllFigures and can be dealt again after the next reshuffle.
	/// </summary>
	void DisposeSelectedFigure() {
		this.ProposedFigures.Remove(this.SelectedFigure);
		this.SelectedFigure.FigureObject.transform.localScale = new Vector3(MinimizedScale, MinimizedScale, 1f);
		this.SelectedFigure.FigureObject.transform.rotation = UnityEngine.Quaternion.identity;
		this.SelectedFigure.FigureObject.SetActive(false);
	}

	//FIGURES SLIDER HANDLER
	private void ShuffleFigures(int times) {
		this._FiguresAvailable = this.TotalFigures;
		System.Random r = new System.Random();
		for (int shuffleTimes = 0; shuffleTimes < times; shuffleTimes++) {
			int n = this.TotalFigures;
			while (n > 1) {
				n--;
				int k = r.Next(n + 1);
				Figure f = this.AllFigures[k];
				this.AllFigures[k] = this.AllFigures[n];
				this.AllFigures[n] = f;
			}
		}
	}

	/// <summary>
	/// Deals MaxFiguresVisible figures from the end of the undealt part; with 30 figures the first
	/// batch takes indices 29, 28 and 27, and once fewer than three remain the pool is reshuffled
	/// first.
	/// </summary>
	void GetNextFigures() {
		//Make sure we have a list of figures
		if(this._FiguresAvailable < this.MaxFiguresVisible){
			this.ShuffleFigures(ShuffleFiguresTime);
		}

		// The lift starts off screen on the side it will slide in from, right when moving left and
		// left when moving right.
		if(!DirRight){
			Lift.transform.position = new Vector2(10.69f, -6.85f);
		}else{
			Lift.transform.position = new Vector2(-10.69f, -6.85f);
		}
		for (int i = 0; i < MaxFiguresVisible; i++) {
			Figure fig = this.AllFigures[this._FiguresAvailable - 1];
			GameObject figobj = fig.FigureObject;
			figobj.transform.parent = Lift;
			figobj.transform.localPosition = new Vector3(i * _StepX - _StepX, 0f, 0f);
			CenterBlocksInFigure(fig.FigureObject);
			figobj.transform.localScale = new Vector3(MinimizedScale, MinimizedScale, 1f);
			if(fig.Name.Equals("Line5V")){
				figobj.transform.localScale = new Vector3(0.48f, 0.48f, 1f);
			}
			figobj.SetActive(true);

			this.FiguresLeft++;
			this.ProposedFigures.Add(fig);
			this._FiguresAvailable--;
		}

		_CanSlide = true;
		StartCoroutine(SlideIn());
	}
	
	/// <summary>
	/// Starts each slider's animation 0.1 seconds apart, with a sound each time.
	/// </summary>
	IEnumerator SlideIn(){
		for(int i = 0; i < MaxFiguresVisible; i++ ){
			Sliders[i].GetComponent<Animator>().SetBool( "SlideIn", true );
			PlayFigureSlidesIn();
			yield return new WaitForSeconds(this._SlideInDelay); 
		}
	}

	/// <summary>
	/// Centres a figure by moving its Blocks child by minus the mean of the distinct block x and y
	/// positions; blocks at x 0, 1, 2 and y 0, 0, 1 give means 1 and 0.5, so Blocks moves to (-1,
	/// -0.5).
	/// </summary>
	void CenterBlocksInFigure(GameObject figure) {
		// -9999 marks unused slots so it does not match any real block coordinate.
		for(int i = 0; i < 25; i++){
			xs[i] = -9999; ys[i] = -9999;
		}
		UnityEngine.Transform block = figure.transform.Find("Blocks");
		block.localPosition = Vector3.zero;
		float sumX = 0, sumY = 0;
		int countx = 0, county = 0;
		foreach (UnityEngine.Transform child in block) {
			bool in_array = false;
			for(int i = 0; i < 25; i++){
				// Values are compared exactly, so positions count as the same column only when
				// their floats are identical.
				if(child.transform.localPosition.x == xs[i]){
					in_array = true;
				}
			}
			if(!in_array){
				sumX += child.transform.localPosition.x;
				xs[countx++] = child.transform.localPosition.x;
			}
			bool in_array_y = false;
			for(int i = 0; i < 25; i++){
				if(child.transform.localPosition.y == ys[i]){
					in_array_y = true;
				}
			}
			if(!in_array_y){
				sumY += child.transform.localPosition.y;
				ys[county++] = child.transform.localPosition.y;
			}
		}
		sumX /= countx; sumY /= county;
		block.localPosition = new Vector2(-(sumX - block.localPosition.x), -(sumY - block.localPosition.y));
	}
}
