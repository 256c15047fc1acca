/*
 * Runs the in-race HUD and its overlays. Start wires each on-screen button's press event to a
 * handler and subscribes to GameManager's state, crash and near-miss events. After that, Update
 * feeds held input to the player's car each frame and refreshes speed, combo, countdown and, in
 * online races, the opponent and progress displays. OnGameStateChanged swaps the pause, play and
 * result panels and shows or hides banner ads, while a crash outside online mode can offer a
 * rewarded video whose finished playback calls ContinueRace. Leaving the scene goes through
 * LoadLevel, whose async operation makes Update drive a load bar instead of the HUD.
 */
using UnityEngine;
using System.Collections;

public class GuiInGame : MonoBehaviour {
	public UILabel agi;
	public GameObject agj;
	public GameObject agk;
	public GameObject agl;
	public GameObject agm;
	public GameObject agn;
	public UISprite ago;
	public UISprite agp;
	public UILabel agq;
	public UILabel agr;
	public UILabel ags;
	public UILabel agt;
	public UILabel agu;
	public GameObject agv;
	public UILabel agw;
	public UISprite agx;

	public UIWidget agy;
	public UIWidget agz;
	public UIWidget aha;
	public UIWidget ahb;

	public UISprite ahc;
	public GameObject ahd;
	public UIWidget ahe;
	public UIWidget ahf;
	public UISprite ahg;
	public UISprite ahh;
	public UITweener ahi;
	public UITweener ahj;


	public UIWidget ahk;
	public UILabel ahl;

	public UIWidget ahm;
	public UIWidget ahn;
	public UIWidget aho;

	public UILabel ahp;

	public UISprite ahq;
	public UISprite ahr;
	public UISprite ahs;
	public UISprite aht;

	public GameObject ahu;
	public UILabel ahv;
	public UILabel ahw;

	public GameObject ahx;
	public GameObject ahy;

	public GameObject ahz;
	public UILabel aia;
	public UILabel aib;

	public UISprite aic;
	public UISprite aid;
	public UISprite aie;
	public UISprite aif;

	public GameObject aig;

	public UISprite aih;
	public UISprite aii;


	public GameObject aij;
	public UILabel aik;

	public UISprite ail;
	public UISprite aim;

	public UILabel ain;
	public UILabel aio;
	public UILabel aip;
	public UILabel aiq;
	public UILabel air;
	public GameObject ais;
	public UILabel ait;
	public UISprite aiu;
	public UISprite aiv;
	public UILabel aiw;
	public UILabel aix;
	public UILabel aiy;
	public UILabel aiz;
	public UILabel aja;
	public GameObject ajb;
	public UILabel ajc;
	public UISprite ajd;
	public UISprite aje;

	public GameObject ajf;
	public UISprite ajg;
	public UILabel ajh;
	public UISprite aji;
	public UILabel ajj;

	public GameObject ajk;
	public UISprite ajl;
	public UILabel ajm;
	public UISprite ajn;
	public UILabel 긲;
	public UISprite ajo;

	public GameObject ajp;
	public UISprite ajq;

	/// <summary>
	/// ajr plays on each countdown step above zero and ajs on the step that reaches zero; see the
	/// countdown block in Update.
	/// </summary>
	public AudioSource ajr;
	public AudioSource ajs;

	/// <summary>
	/// Held-button flags set by the forwarder callbacks and read every frame in Update, so throttle
	/// and brake repeat until the button reports false.
	/// </summary>
	private bool throttlePressed;
	private bool brakePressed;
	private bool hornPressed;

	/// <summary>
	/// Lets InitializeHud run once on the first Update rather than in Start.
	/// </summary>
	private bool firstFrame = true;

	private float startZ;

	void Awake() {
		GuiInGame.SetInstance (this);
	}

	void Start() {
		// Hold buttons (brake, throttle, horn) store the bool they receive, so their action lasts
		// until a false arrives; every other handler here acts only when the bool is true.
		agy.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnBrakeButton);
		agz.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnThrottleButton);
		aha.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnPauseButton);
		ahb.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnHornButton);

		ahk.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnResumeButton);

		ahm.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnRestartButton);
		ahn.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnQuitButton);
		aho.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnSettingsButton);

		ajl.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnControlOptionButton);
		ajn.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnSettingsSoundButton);
		ajo.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnSettingsDoneButton);

		ahq.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnSoundButton);

		aif.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnOnlineActionButton);

		// ahs and aht are null-checked, so a scene may leave them unassigned; ahs shares the
		// leaderboard handler with aif.
		if (null != ahs) {
			ahs.GetComponent<GuiEventForwarder> ().Pressed +=
				new System.Action<bool> (this.OnOnlineActionButton);
		}

		if (null != aht) {
			aht.GetComponent<GuiEventForwarder> ().Pressed +=
				new System.Action<bool> (this.OnOnlineSecondaryButton);
		}

		ahx.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnConfirmYes);
		ahy.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnConfirmNo);

		aic.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnShareButton);
		aid.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnResultGarageButton);
		aie.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnResultRestartButton);

		aih.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnWatchVideoButton);
		aii.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnDeclineVideoButton);

		ajd.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnOnlineResultsGarageButton);
		aje.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnRematchButton);

		ajq.GetComponent<GuiEventForwarder> ().Pressed +=
			new System.Action<bool> (this.OnDisconnectedOkButton);

		GameManager.Instance.onChangeGameState += OnGameStateChanged;
		GameManager.Instance.onNearMiss += OnScoreAdded;

		// Track start is taken once at Start from the first entry of roadSegments; the progress
		// markers measure every distance from this Z.
		this.startZ = GameManager.Instance.roadSegments [0].position.z;

		// The single-race result panel and the floating score and bonus labels start hidden and
		// are shown by OnGameStateChanged and AnimateScoreBonus.
		this.ahz.SetActive (false);

		this.ags.gameObject.SetActive (false);
		this.agu.gameObject.SetActive (false);

		AdmobHandler.HideBanner();

		// Demo mode shows agm and hides agn, and the reverse in any other mode.
		bool isMenuMode = GameManager.Mode == GameManager.RaceMode.Demo;

		this.agm.SetActive (isMenuMode);
		this.agn.SetActive (!isMenuMode);

		this.ahp.gameObject.SetActive (false);

		// Volume is treated as on or off: a stored value above 0.5 means full volume, anything
		// else mutes; UpdateSoundLabel and both sound buttons use the same 0.5 threshold.
		if (global::Racing.GameSettings.SoundVolume > 0.5f) {
			AudioListener.volume = 1.0f;
		} else {
			AudioListener.volume = 0.0f;
		}

		UpdateSoundLabel ();

		this.ahe.gameObject.SetActive (false);

		this.agv.SetActive (false);

		// Online races hide the pause button and skip the crash handlers, so an online crash never
		// gets the continue offer.
		if (GameManager.Mode == GameManager.RaceMode.Multiplayer) {
			this.aha.gameObject.SetActive (false);
		} else {
			GameManager.Instance.onCrashEnded += this.OnCrash;
			GameManager.Instance.onCrash += this.ShowContinueOverlay;
		}

		// Room() is null outside online sessions, so the opponent-left and disconnect handlers are
		// attached only when a room exists; OnDestroy applies the same check before removing them.
		if (global::Racing.Multiplayer.Room() != null) {
			global::Racing.Multiplayer.Room().PlayerLeft += new global::Racing.PlayerLeftHandler (this.OnOpponentLeft);
			global::Racing.Multiplayer.Room().LeftRoom += new global::Racing.RoomEventHandler (this.OnDisconnected);
		}

		UpdateControlOptionLabel ();

		// Chartboost reports completion and dismissal as separate events; the completion flag set
		// first is read when the dismissal arrives.
		ChartboostSDK.Chartboost.didCompleteRewardedVideo += OnChartboostVideoCompleted;
		ChartboostSDK.Chartboost.didDismissRewardedVideo += OnChartboostVideoDismissed;

		// Unity Ads reports through a single result callback, so its options object is built once
		// here and reused by ShowRewardedVideo.
		this.adShowOptions = new UnityEngine.Advertisements.ShowOptions ();
		this.adShowOptions.resultCallback = OnUnityAdsResult;
	}

	/// <summary>
	/// Set by ContinueRace; once true, the next crash ends the race with no second continue offer.
	/// </summary>
	private bool continued;
	/// <summary>
	/// Non-null once LoadLevel starts a scene load; from then on Update only animates the load bar.
	/// </summary>
	private UnityEngine.AsyncOperation loadOperation;

	/// <summary>
	/// A dismissed video continues the race only if the completion callback fired first. Otherwise
	/// the pause taken in OnCrash is lifted and the race ends.
	/// </summary>
	private void OnChartboostVideoDismissed(ChartboostSDK.CBLocation location) {
		if (this.rewardedVideoCompleted) {
			this.ContinueRace ();
			return;
		}
		GameManager.Instance.OnAppResume();
		GameManager.Instance.EndRace();
	}

	/// <summary>
	/// Only ShowResult.Finished continues the race. Skipped or Failed lift the pause taken in
	/// OnCrash and end the race.
	/// </summary>
	private void OnUnityAdsResult(UnityEngine.Advertisements.ShowResult result) {
		if (result == UnityEngine.Advertisements.ShowResult.Finished) {
			this.ContinueRace ();
			return;
		}
		GameManager.Instance.OnAppResume();
		GameManager.Instance.EndRace();
	}

	/// <summary>
	/// Cleared just before a Chartboost video is shown and set by its completion callback, so a
	/// dismissal without completion ends the race.
	/// </summary>
	private bool rewardedVideoCompleted;

	private void OnChartboostVideoCompleted(ChartboostSDK.CBLocation location, int reward) {
		this.rewardedVideoCompleted = true;
	}

	/// <summary>
	/// Handle of the running bonus animation, kept so a new near miss can stop it before starting
	/// another.
	/// </summary>
	private UnityEngine.Coroutine scoreCoroutine;

	/// <summary>
	/// Handles the onCrashEnded event and acts only while the state is Playing. When the offer is
	/// made, OnAppPause holds the game while the aig overlay waits for the watch or decline button,
	/// and both buttons later call OnAppResume.
	/// </summary>
	private void OnCrash() {
		if (GameManager.Instance.State == GameManager.GameState.Playing) {
			if (continued) {
				GameManager.Instance.EndRace();
			} else {
				// The continue offer needs both a ready rewarded video and the player's Z past
				// zero; otherwise the crash goes straight to EndRace with no offer.
				if (IsRewardedVideoReady () && GameManager.Instance.myRoarCar.transform.position.z > 0f)
				{
					GameManager.Instance.OnAppPause();
					this.aig.SetActive (true);
				}
				else
				{
					GameManager.Instance.EndRace();
				}
			}
		}

	}

	/// <summary>
	/// Runs on onCrash. While ahd is active, Update shows ahc and sets its alpha to CrashProgress;
	/// ContinueRace hides ahd again.
	/// </summary>
	private void ShowContinueOverlay() {
		this.ahd.SetActive (true);
	}

	private void OnDisconnected() {
		this.ajq.gameObject.SetActive (true);
	}

	/// <summary>
	/// The rematch button is hidden because CheckRematch can no longer see both sides request one.
	/// </summary>
	void OnOpponentLeft(global::Racing.NetPlayer player) {
		this.ajc.text = "Opponent left the race";
		this.aje.gameObject.SetActive (false);
	}

	/// <summary>
	/// Removes the Multiplayer and Chartboost handlers added in Start so a destroyed screen gets no
	/// callbacks; the GameManager events are not removed here.
	/// </summary>
	void OnDestroy() {
		if (global::Racing.Multiplayer.Room() != null) {
			global::Racing.Multiplayer.Room().PlayerLeft -= new global::Racing.PlayerLeftHandler (this.OnOpponentLeft);
			global::Racing.Multiplayer.Room().LeftRoom -= new global::Racing.RoomEventHandler (this.OnDisconnected);
		}

		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= OnChartboostVideoCompleted;
		ChartboostSDK.Chartboost.didDismissRewardedVideo -= OnChartboostVideoDismissed;
	}

	/// <summary>
	/// Demo mode starts with the same layout as the paused state: agk hidden, agl shown and both
	/// tweens played forward.
	/// </summary>
	private void InitializeHud() {
		this.ago.gameObject.SetActive (false);
		this.agp.gameObject.SetActive (false);

		if (GameManager.Mode == GameManager.RaceMode.Demo) {
			this.agk.SetActive (false);
			this.agl.SetActive (true);

			this.ahi.PlayForward ();
			this.ahj.PlayForward ();
		}
	}

	private UnityEngine.Advertisements.ShowOptions adShowOptions;

	void Update() {
		if (this.firstFrame) {
			this.firstFrame = false;
			this.InitializeHud ();
		}

		// Load bar: 0.05 is added so the bar is visible at progress 0. For example, progress 0.45
		// gives 0.5 and, with the 1280 width, x = -640 + 640 = 0 and width 640.
		if (null != this.loadOperation) {
			float screenWidth = 1280f;
			float progress = this.loadOperation.progress + 0.05f;
			this.ago.transform.localPosition = new UnityEngine.Vector3(-screenWidth / 2f + screenWidth * progress, this.agp.transform.localPosition.y,
				this.agp.transform.localPosition.z);
			this.agp.width = (int)(screenWidth * progress);
		} else {
			// ahc follows ahd's visibility each frame, and its alpha follows
			// GameManager.CrashProgress only while ahd is shown.
			this.ahc.gameObject.SetActive (this.ahd.activeSelf);

			if (this.ahd.activeSelf) {
				this.ahc.alpha = GameManager.Instance.CrashProgress;
			}

			this.CheckRematch ();
			this.HandleKeyboard ();
			this.HandleTilt ();

			if (this.throttlePressed) {
				GameManager.Instance.myRoarCar.Throttle();
			}
			if (this.brakePressed) {
				GameManager.Instance.myRoarCar.Brake();
			}

			if (this.hornPressed) {
				this.ahb.color = this.pressedButtonColor;

			} else {
				this.ahb.color = this.normalButtonColor;
			}

			// The combo display refreshes on odd frames and the online progress markers on even
			// frames. agv shows only when the combo timer is running and the combo is above 1;
			// combo 3 shows "3x".
			if (Time.frameCount % 2 == 1) {
				float multiplierFill = GameManager.Instance.ComboTimePercent;
				int multiplier = GameManager.Instance.Combo;

				this.agv.SetActive (multiplierFill > 0f && multiplier > 1);

				this.agx.fillAmount = multiplierFill;
				this.agw.text = string.Format ("{0}x", multiplier);
			}

			this.UpdateSpeed ();

			// The countdown label shows only in the Ready state. Online, it stays hidden until the
			// opponent is ready, and the opponent info panel is refreshed every Ready frame.
			if (GameManager.Instance.State == GameManager.GameState.Ready) {
				this.agr.text = GameManager.Instance.Countdown.ToString ();

				if (GameManager.Mode == GameManager.RaceMode.Multiplayer) {
					this.agr.gameObject.SetActive (global::Racing.Multiplayer.IsOpponentReady());
					this.ShowOpponentInfo ();
				} else {
					this.agr.gameObject.SetActive (true);
				}
			} else {
				this.agr.gameObject.SetActive (false);
			}

			// A sound plays each time Countdown changes to a value of 0 or more outside demo mode.
			// With 3, 2, 1, 0, ajr plays three times and ajs once. lastCountdown updates every
			// frame, so each value plays only once.
			if (null != this.ajr && GameManager.Mode != GameManager.RaceMode.Demo && GameManager.Instance.Countdown >= 0 &&
				GameManager.Instance.Countdown != this.lastCountdown) {
				if (GameManager.Instance.Countdown == 0) {
					this.ajs.Play ();
				} else {
					this.ajr.Play ();
				}
			}
			this.lastCountdown = GameManager.Instance.Countdown;

			// Online, ags shows during Ready until the opponent reports ready.
			if (GameManager.Mode == GameManager.RaceMode.Multiplayer) {
				if (GameManager.Instance.State == GameManager.GameState.Ready) {
					this.ags.gameObject.SetActive (!global::Racing.Multiplayer.IsOpponentReady());
				} else {
					this.ags.gameObject.SetActive (false);
				}

				// aij is opened by ShowOnlineResults, and its contents are rebuilt every frame
				// while it is open. Win and Lose pick the labels; any other result labels both
				// sides "Finish Bonus".
				if (this.aij.activeSelf) {
					if (global::Racing.Multiplayer.OpponentRequestedRematch()) {
						this.ajc.text = "Opponent is ready!";
					}

					bool localWon = GameManager.Instance.Result == GameManager.RaceResult.Win;
					bool opponentWon = GameManager.Instance.Result == GameManager.RaceResult.Lose;

					this.ais.gameObject.SetActive (localWon);
					this.ajb.gameObject.SetActive (opponentWon);

					this.ain.text = GameManager.Instance.ScoreCoins.ToString();
					this.aio.text = GameManager.Instance.Bonus.ToString();
					this.aip.text = GameManager.Instance.Coins.ToString();

					this.aiw.text = GameManager.Instance.OpponentScoreCoins.ToString();
					this.aix.text = GameManager.Instance.OpponentBonus.ToString();
					this.aiz.text = GameManager.Instance.OpponentCoins.ToString();

					if (localWon) {
						this.aiq.text = "Winner Bonus";
						this.aiy.text = "Finish Bonus";
					} else if (opponentWon) {
						this.aiq.text = "Finish Bonus";
						this.aiy.text = "Winner Bonus";
					} else {
						this.aiq.text = "Finish Bonus";
						this.aiy.text = "Finish Bonus";
					}

					if (localWon)
						this.aiu.color = new Color32(152, 67, 67, 255);

					if (opponentWon)
						this.ail.color = new Color32(152, 67, 67, 255);

					// The opponent's car id is used as the sprite name only if CarRepository knows
					// it; otherwise "motoUnknown" is shown.
					string opponentSprite = "motoUnknown";
					if (CarRepository.Instance().HasCar(global::Racing.Multiplayer.OpponentCarId())) {
						opponentSprite = global::Racing.Multiplayer.OpponentCarId();
					}

					this.aiv.spriteName = opponentSprite;
					this.aim.spriteName = global::Racing.GameSettings.SelectedVehicle;
				} else {

					// Markers move only while Playing, on even frames, and only while the online
					// results panel is closed.
					if (GameManager.Instance.State == GameManager.GameState.Playing && Time.frameCount % 2 == 0) {
						UpdateProgressMarkers ();
					}
				}

			}

		}
	}

	/// <summary>
	/// Horn button tints: Update applies the grey tint while the horn flag is set and the white
	/// tint otherwise, both at 0.55 alpha.
	/// </summary>
	private readonly Color normalButtonColor = new Color(1f, 1f, 1f, 0.55f);
	private readonly Color pressedButtonColor = new Color(0.5f, 0.5f, 0.5f, 0.55f);

	private readonly UnityEngine.Color32 bonusColor = new UnityEngine.Color32(255, 195, 0, 255);

	/// <summary>
	/// Unity calls this with true when the app goes to the background. A single race that is
	/// playing is paused, while an online race cannot pause and shows ajp, which
	/// OnDisconnectedOkButton closes before going to the garage.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			if (GameManager.Mode == GameManager.RaceMode.Single) {
				if (GameManager.Instance.State == GameManager.GameState.Playing) {
					PauseGame();
				}
			} else if (GameManager.Mode == GameManager.RaceMode.Multiplayer) {
				this.ajp.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Device tilt on x is scaled by 6 and clamped to ±1: 0.1 gives 0.6, and 0.25 gives 1.5,
	/// clamped to 1.
	/// </summary>
	private void HandleTilt() {
		if (null == GameManager.Instance.myRoarCar) {
			return;
		}
		GameManager.Instance.myRoarCar.Tilt (Mathf.Clamp (Input.acceleration.x * 6f, -1f, 1f));
	}

	/// <summary>
	/// In online mode after the race ends, a new race loads once both checks on Multiplayer pass;
	/// RestartLevel runs every frame they hold until loadOperation is set, and from then Update no
	/// longer calls this.
	/// </summary>
	private void CheckRematch() {
		if (GameManager.Mode == GameManager.RaceMode.Multiplayer && GameManager.Instance.State == GameManager.GameState.Finished) {
			if (global::Racing.Multiplayer.RematchRequested() && global::Racing.Multiplayer.OpponentRequestedRematch()) {
				RestartLevel();
			}
		}
	}

	private int lastCountdown = -1;

	/// <summary>
	/// Escape does nothing while ajp, ahz or aij is showing. Otherwise it closes, in order of
	/// priority, the settings panel, then the confirm dialog. Failing both, it asks to quit the
	/// game in demo mode, asks to quit to the garage online, or toggles pause in a single race.
	/// </summary>
	private void HandleKeyboard() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (ajp.gameObject.activeSelf) {
				return;
			}
			
			if (ahz.gameObject.activeSelf) {
				return;
			}

			if (aij.gameObject.activeSelf) {
				return;
			}

			if (ajk.activeSelf) {
				ajk.SetActive (false);
			} else if (ahu.activeSelf) {
				CloseConfirm();
			} else {
				if (GameManager.Mode == GameManager.RaceMode.Demo) {
					ConfirmQuitGame();
				} else {
					if (!ahu.activeSelf) {
						if (GameManager.Mode == GameManager.RaceMode.Multiplayer) {
							ConfirmQuitToGarage();
						} else {
							if (GameManager.Instance.State == GameManager.GameState.Paused)
							{
								ResumeGame ();
							} else if (GameManager.Instance.State == GameManager.GameState.Playing)
							{
								PauseGame ();
							}
						}
					}
				}
			}
		}

		if (null == GameManager.Instance.myRoarCar) return;

		// Arrow keys act every frame they are held, while H sounds the horn once on key release.
		if (Input.GetKey(KeyCode.UpArrow)) GameManager.Instance.myRoarCar.Throttle();
		if (Input.GetKey(KeyCode.LeftArrow)) GameManager.Instance.myRoarCar.SteerLeft();
		if (Input.GetKey(KeyCode.RightArrow)) GameManager.Instance.myRoarCar.SteerRight();
		if (Input.GetKey(KeyCode.DownArrow)) GameManager.Instance.myRoarCar.Brake();
		if (Input.GetKeyUp(KeyCode.H))
			GameManager.Instance.myRoarCar.Horn();

		// F1 saves a screenshot named after the current local time, down to the second.
		if (Input.GetKeyUp(KeyCode.F1)) {
			Application.CaptureScreenshot(System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".png");
		}
	}

	/// <summary>
	/// The sign is dropped and the value truncated, so a speed of -12.7 shows "12".
	/// </summary>
	private void UpdateSpeed() {
		RoarCar car = GameManager.Instance.myRoarCar;

		if (null != car) {
			this.agq.text = string.Format("{0}", (int) Mathf.Abs(car.currSpeed));
		}
	}

	private void OnBrakeButton(bool pressed) {
		this.brakePressed = pressed;
	}

	private void OnThrottleButton(bool pressed) {
		this.throttlePressed = pressed;
	}

	private void OnPauseButton(bool pressed) {
		if (pressed && GameManager.Mode != GameManager.RaceMode.Multiplayer)
		{
			PauseGame();
		}
	}

	/// <summary>
	/// The horn sounds once per press; the stored flag only drives the button tint in Update.
	/// </summary>
	private void OnHornButton(bool pressed) {
		this.hornPressed = pressed;

		if (this.hornPressed) {
			GameManager.Instance.myRoarCar.Horn();
		}
	}

	/// <summary>
	/// In demo mode this button leads to the garage instead of resuming; OnGameStateChanged sets
	/// its label to "RESUME" when paused.
	/// </summary>
	private void OnResumeButton(bool pressed) {
		if (pressed) {
			if (GameManager.Mode == GameManager.RaceMode.Demo) {
				QuitToGarage();
			} else {
				ResumeGame();
			}
		}
	}

	/// <summary>
	/// After the race has finished, restart and quit act at once; during a race they first open the
	/// confirm dialog.
	/// </summary>
	private void OnRestartButton(bool pressed) {
		if (pressed) {
			if (GameManager.Instance.State == GameManager.GameState.Finished) {
				RestartLevel();
			} else {
				ConfirmRestart ();
			}
		}
	}

	private void OnQuitButton(bool pressed) {
		if (pressed) {
			if (GameManager.Instance.State == GameManager.GameState.Finished) {
				QuitToGarage();
			} else {
				ConfirmQuitToGarage();
			}
		}
	}

	private void OnSettingsButton(bool pressed) {
		if (pressed) {
			this.ajk.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Toggles around the 0.5 threshold: a stored 0.3 counts as off, so a press sets it to 1.
	/// </summary>
	private void OnSoundButton(bool pressed) {
		if (pressed) {
			if (global::Racing.GameSettings.SoundVolume > 0.5f) {
				this.SetSound(false);
			} else {
				this.SetSound(true);
			}
		}
	}

	/// <summary>
	/// Setting and listener volume are written together. Within this class, GameSettings.Save is
	/// called only from OnSettingsDoneButton.
	/// </summary>
	private void SetSound(bool enabled) {
		if (enabled) {
			global::Racing.GameSettings.SoundVolume = 1f;
			AudioListener.volume = 1.0f;
		} else {
			global::Racing.GameSettings.SoundVolume = 0f;
			AudioListener.volume = 0.0f;
		}

		this.UpdateSoundLabel ();
	}

	private void OnOnlineActionButton(bool pressed) {
		if (pressed && global::Racing.Multiplayer.Room() != null) {
			global::Racing.Multiplayer.Room().ShowLeaderboard();
		}
	}

	private void OnOnlineSecondaryButton(bool pressed) {
		if (pressed && global::Racing.Multiplayer.Room() != null) {
			global::Racing.Multiplayer.Room().ShowAchievements();
		}
	}

	private void UpdateControlOptionLabel() {
		if (global::Racing.GameSettings.PrimaryOption) {
			this.ajm.text = "On";
		} else {
			this.ajm.text = "Off";
		}
	}

	/// <summary>
	/// ahr is shown while sound is off and hidden while it is on.
	/// </summary>
	private void UpdateSoundLabel() {
		if (global::Racing.GameSettings.SoundVolume > 0.5f) {
			this.ahr.gameObject.SetActive (false);
			this.긲.text = "On";
		} else {
			this.ahr.gameObject.SetActive (true);
			this.긲.text = "Off";
		}
	}

	/// <summary>
	/// Flips PrimaryOption and passes the new value to the car's SetTiltEnabled, if a car exists.
	/// </summary>
	private void OnControlOptionButton(bool pressed) {
		if (pressed) {
			global::Racing.GameSettings.PrimaryOption = !global::Racing.GameSettings.PrimaryOption;

			if (null != GameManager.Instance.myRoarCar) {
				GameManager.Instance.myRoarCar.SetTiltEnabled (global::Racing.GameSettings.PrimaryOption);
			}

			this.UpdateControlOptionLabel();
		}
	}

	private void OnSettingsSoundButton(bool pressed) {
		if (pressed) {
			if (global::Racing.GameSettings.SoundVolume > 0.5f) {
				SetSound(false);
			} else {
				SetSound(true);
			}
		}
	}

	private void OnSettingsDoneButton(bool pressed) {
		if (pressed) {
			global::Racing.GameSettings.Save();
			this.ajk.gameObject.SetActive (false);
		}
	}

	public void 궼(string a) {
	}

	/// <summary>
	/// Set for the duration of ShareScreenshot so a second press does not start another share.
	/// </summary>
	private bool isSharing;

	private void OnShareButton(bool pressed) {
		if (pressed) {
			if (this.isSharing) {
				return;
			}
			StartCoroutine(ShareScreenshot());
		}
	}

	private void OnResultGarageButton(bool pressed) {
		if (pressed) {
			this.ahz.SetActive (false);
			
			QuitToGarage();
		}
	}

	private void OnResultRestartButton(bool pressed) {
		if (pressed) {
			this.ahz.SetActive (false);

			RestartLevel();
		}
	}

	/// <summary>
	/// Readiness is checked again because the video may no longer be available. If none is, the
	/// game is resumed and the race ends.
	/// </summary>
	private void OnWatchVideoButton(bool pressed) {
		if (pressed) {
			this.aig.gameObject.SetActive (false);

			if (IsRewardedVideoReady()) {
				ShowRewardedVideo ();
			} else {
				GameManager.Instance.OnAppResume();
				GameManager.Instance.EndRace();
			}
		}
	}

	private void OnDeclineVideoButton(bool pressed) {
		if (pressed) {
			this.aig.gameObject.SetActive (false);
			GameManager.Instance.OnAppResume();
			GameManager.Instance.EndRace();
		}
	}

	private void OnOnlineResultsGarageButton(bool pressed) {
		if (pressed) {
			this.aij.SetActive (false);
			QuitToGarage();
		}
	}

	/// <summary>
	/// Hiding aje stops a second request; CheckRematch reloads the level once both sides have
	/// asked.
	/// </summary>
	private void OnRematchButton(bool pressed) {
		if (pressed) {
			global::Racing.Multiplayer.RequestRematch ();
			this.ait.gameObject.SetActive (true);
			this.aje.gameObject.SetActive (false);
		}
	}

	private void OnDisconnectedOkButton(bool pressed) {
		if (pressed) {
			this.ajp.gameObject.SetActive (false);
			QuitToGarage();
		}
	}

	/// <summary>
	/// Set by the Confirm methods and cleared by CloseConfirm; OnConfirmYes dispatches on it.
	/// </summary>
	private GuiInGame.ConfirmAction pendingConfirm;

	/// <summary>
	/// None does nothing. QuitGame calls Application.Quit without closing the dialog.
	/// </summary>
	private void OnConfirmYes(bool pressed) {
		if (pressed) {
			switch (this.pendingConfirm) {
			case GuiInGame.ConfirmAction.Restart:
				this.CloseConfirm();
				this.RestartLevel();
				break;
			case GuiInGame.ConfirmAction.QuitToGarage:
				this.CloseConfirm();
				this.QuitToGarage();
				break;
			case GuiInGame.ConfirmAction.QuitGame:
				UnityEngine.Application.Quit();
				break;
			}
		}
	}

	private void OnConfirmNo(bool pressed) {
		if (pressed) {
			this.CloseConfirm();
		}
	}

	/// <summary>
	/// Marks the one continue as used, lifts the pause, hides the crash overlay and sets
	/// GameManager.ContinueRequested.
	/// </summary>
	private void ContinueRace() {
		this.continued = true;
		GameManager.Instance.OnAppResume();
		this.ahd.SetActive(false);
		GameManager.Instance.ContinueRequested = true;
	}

	/// <summary>
	/// Chartboost is checked first, and Unity Ads is checked only when Chartboost has no video.
	/// </summary>
	private bool IsRewardedVideoReady() {
		bool ready = ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.GameOver);

		if (!ready) {
			ready = UnityEngine.Advertisements.Advertisement.IsReady ("rewardedVideoZone");
		}

		return ready;
	}

	/// <summary>
	/// Uses the same provider order as IsRewardedVideoReady. The completion flag is reset only on
	/// the Chartboost path because Unity Ads reports through OnUnityAdsResult.
	/// </summary>
	private void ShowRewardedVideo() {
		if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.GameOver)) {
			this.rewardedVideoCompleted = false;

			ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.GameOver);
		} else if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideoZone")) {
			UnityEngine.Advertisements.Advertisement.Show ("rewardedVideoZone", this.adShowOptions);
		}
	}

	/// <summary>
	/// ConfirmRestart, ConfirmQuitToGarage and ConfirmQuitGame share one dialog: ahu is shown, ahv
	/// gets the title, ahw gets the message, and the choice is kept in pendingConfirm.
	/// </summary>
	private void ConfirmRestart() {
		this.ahu.SetActive(true);
		this.ahv.text = "Restart";
		this.ahw.text = "Are you sure you want to restart the race?";
		this.pendingConfirm = GuiInGame.ConfirmAction.Restart;
	}

	private void ConfirmQuitToGarage() {
		this.ahu.SetActive(true);
		this.ahv.text = "Quit";
		this.ahw.text = "Are you sure you want to quit to the garage?";
		this.pendingConfirm = GuiInGame.ConfirmAction.QuitToGarage;
	}

	private void ConfirmQuitGame() {
		this.ahu.SetActive(true);
		this.ahv.text = "Quit";
		this.ahw.text = "Are you sure you want to quit the game?";
		this.pendingConfirm = GuiInGame.ConfirmAction.QuitGame;
	}

	private void CloseConfirm() {
		this.ahu.SetActive(false);
		this.pendingConfirm = GuiInGame.ConfirmAction.None;
	}

	private void ShowProgressBar() {
		this.ahe.gameObject.SetActive(true);
	}

	/// <summary>
	/// Distance from startZ maps onto the bar height, centred on zero. With a 1000 distance to the
	/// finish, a height of 200 and a rider 250 along, y = 250 / 1000 * 200 - 100 = -50. The finish
	/// Z is read from multiplayerUI's position.
	/// </summary>
	private void UpdateProgressMarkers() {
		if (null != global::Racing.Multiplayer.RemotePlayer().Entity) {

			float finishZ = GameManager.Instance.multiplayerUI.transform.position.z;
			float start = this.startZ;

			float halfBarWidth = this.ahf.width / 2f;
			float totalDistance = Mathf.Abs(finishZ - start);
			float barBigHeight = ahf.height;

			float playerDistance = Mathf.Abs(GameManager.Instance.myRoarCar.transform.position.z - start);
			float opponentDistance = Mathf.Abs(global::Racing.Multiplayer.RemotePlayer().Entity.transform.position.z - start);

			float playerY = playerDistance / totalDistance * barBigHeight - barBigHeight / 2f;
			float opponentY = opponentDistance / totalDistance * barBigHeight - barBigHeight / 2f;

			Vector3 localPosition = this.ahg.transform.localPosition;
			// Lateral offset scaled so a rider at x = ±6 (RoarCar.ROAD_HALF_WIDTH) sits on the bar
			// edge; x = 3 on a 100-wide bar gives 50 * 0.5 = 25.
			float playerX = halfBarWidth * (GameManager.Instance.myRoarCar.transform.position.x / RoarCar.ROAD_HALF_WIDTH);
			this.ahg.transform.localPosition = new Vector3(playerX, playerY, localPosition.z);

			Vector3 opponentLocalPosition = this.ahh.transform.localPosition;
			float opponentX = halfBarWidth * (global::Racing.Multiplayer.RemotePlayer().Entity.transform.position.x / RoarCar.ROAD_HALF_WIDTH);
			this.ahh.transform.localPosition = new Vector3(opponentX, opponentY, opponentLocalPosition.z);
		}
	}

	/// <summary>
	/// ahp is cleared first and shown again only when paused. Entering Playing reverses the pause
	/// tweens and hides the ajf opponent panel that was shown during Ready.
	/// </summary>
	private void OnGameStateChanged() {
		this.ahp.gameObject.SetActive (false);

		if (GameManager.Instance.State == GameManager.GameState.Paused) {
			this.agk.SetActive(false);
			this.agl.SetActive(true);

			this.ahi.PlayForward ();
			this.ahj.PlayForward ();

			this.ahl.text = "RESUME";
			this.ahp.gameObject.SetActive (true);
			this.ahp.text = "GAME PAUSED";

			AdmobHandler.ShowBanner();
		} else if (GameManager.Instance.State == GameManager.GameState.Playing) {
			this.agk.SetActive(true);
			this.ahi.PlayReverse ();
			this.ahj.PlayReverse ();
			this.ajf.SetActive (false);

			AdmobHandler.HideBanner();

			if (GameManager.Mode == GameManager.RaceMode.Multiplayer) {
				this.ShowProgressBar ();
			}
		} else if (GameManager.Instance.State == GameManager.GameState.Finished) {
			this.agk.SetActive(false);
			
			switch(GameManager.Mode)
			{
			case GameManager.RaceMode.Single:
				AdmobHandler.ShowBanner();
				break;
			}
			
			if (GameManager.Mode == GameManager.RaceMode.Multiplayer) {
				this.ShowOnlineResults();
			} else {
				base.StartCoroutine(ShowInterstitialDelayed ());

				this.ahz.SetActive (true);

				this.aia.text = GameManager.Instance.Score.ToString();
				this.aib.text = GameManager.Instance.Coins.ToString();
			}

			// At race end the bike stops taking input and shows GameSettings.PlayerName.
			if (null != GameManager.Instance.myRoarCar) {
				GameManager.Instance.myRoarCar.SetRaceEnded (true);
				GameManager.Instance.myRoarCar.SetRiderName (global::Racing.GameSettings.PlayerName);
			}
		}
	}

	/// <summary>
	/// The remote player's name is filled in only when a remote player exists.
	/// </summary>
	private void ShowOnlineResults() {
		this.aij.SetActive (true);

		this.air.text = global::Racing.Multiplayer.LocalPlayer().DisplayName;

		if (global::Racing.Multiplayer.RemotePlayer() != null) {
			this.aja.text = global::Racing.Multiplayer.RemotePlayer().DisplayName;
		}
	}

	private void ShowOpponentInfo() {
		this.ajf.SetActive (true);

		this.ajg.spriteName = global::Racing.GameSettings.SelectedVehicle;
		this.ajh.text = global::Racing.Multiplayer.LocalPlayer().DisplayName;

		string opponentSprite = "motoUnknown";
		if (CarRepository.Instance().HasCar(global::Racing.Multiplayer.OpponentCarId())) {
			opponentSprite = global::Racing.Multiplayer.OpponentCarId();
		}

		this.aji.spriteName = opponentSprite;
		this.ajj.text = global::Racing.Multiplayer.RemotePlayer().DisplayName;
	}

	/// <summary>
	/// Handles onNearMiss by updating the score text and restarting the bonus animation, stopping
	/// any animation still running.
	/// </summary>
	private void OnScoreAdded(bool isLeft) {
		this.agt.text = GameManager.Instance.Score.ToString();

		if (null != this.scoreCoroutine) {
			StopCoroutine(this.scoreCoroutine);
		}

		this.scoreCoroutine = StartCoroutine(AnimateScoreBonus (isLeft));
	}

	/// <summary>
	/// The bonus appears 260 units to the left or right, coloured green while the car's boost is
	/// active. Over 100 frames it rises one unit per frame while alpha falls from 1 to 0.01, so its
	/// duration depends on frame rate.
	/// </summary>
	private IEnumerator AnimateScoreBonus(bool isLeft) {
		float x = 0f;

		if (isLeft) {
			x = -260f;
		} else {
			x = 260f;
		}
		
		this.agu.gameObject.transform.localPosition = new Vector3 (x, 0.0f, 0.0f);

		if (GameManager.Instance.myRoarCar.BoostTime() > 0f) {
			this.agu.color = Color.green;
		} else {
			this.agu.color = this.bonusColor;
		}

		this.agu.text = string.Format ("+{0}", GameManager.Instance.NearMissPoints);
		this.agu.alpha = 1f;
		this.agu.gameObject.SetActive (true);

		for (int i = 0; i < 100; i++) {
			this.agu.gameObject.transform.localPosition = new Vector3 (x, i, 0.0f);
			this.agu.alpha = (100 - i) / 100f;

			yield return null;
		}

		this.agu.gameObject.SetActive (false);
	}
	
	private IEnumerator ShowInterstitialDelayed() {
		yield return new WaitForSeconds (1f);
		AdmobHandler.ShowInterstitial();
	}

	/// <summary>
	/// Returns the screen stored by the most recent Awake, or null before any.
	/// </summary>
	public static GuiInGame GetInstance() {
		return GuiInGame.instance;
	}
	
	private static void SetInstance(GuiInGame value) {
		GuiInGame.instance = value;
	}
	
	private void PauseGame() {
		GameManager.Instance.PauseRace();
	}
	
	private void ResumeGame() {
		GameManager.Instance.ResumeRace();
	}
	
	/// <summary>
	/// Reloads the scene that is currently loaded, by name.
	/// </summary>
	private void RestartLevel() {
		this.LoadLevel (Application.loadedLevelName);
	}
	
	/// <summary>
	/// Online mode first tells Multiplayer to leave the session before the garage loads.
	/// </summary>
	private void QuitToGarage() {
		if (GameManager.Mode == GameManager.RaceMode.Multiplayer) {
			global::Racing.Multiplayer.Room().LeaveRoom();
		}

		this.LoadLevel("garage");
	}
	
	/// <summary>
	/// Starts the async load, shows the load bar pieces with ago at the left screen edge, and shows
	/// agj. From the next frame, Update only advances the bar.
	/// </summary>
	private void LoadLevel(string levelName) {
		this.loadOperation = Application.LoadLevelAsync(levelName);
		
		this.ago.gameObject.SetActive(true);
		this.agp.gameObject.SetActive(true);
		this.ago.transform.localPosition = new Vector3 (-NGUITools.screenSize.x / 2f, this.ago.transform.localPosition.y,
		                                          	this.ago.transform.localPosition.z);
		
		this.agj.SetActive(true);
	}

	/// <summary>
	/// Waits for the end of the frame, saves a screenshot under a fixed name, then builds an
	/// Android send intent through the Java bridge with the file's URI under persistentDataPath and
	/// type image/png, and starts it from the current Unity activity.
	/// </summary>
	public IEnumerator ShareScreenshot() {
		this.isSharing = true;

		yield return new WaitForEndOfFrame ();

		string fileName = "riding-screenshot.png";
		UnityEngine.Application.CaptureScreenshot(fileName);
		string filePath = System.IO.Path.Combine(Application.persistentDataPath, fileName);

		AndroidJavaClass intentObject = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intent = new AndroidJavaObject ("android.content.Intent");
		intent.Call<AndroidJavaObject> ("setAction", intentObject.GetStatic<string> ("ACTION_SEND"));

		AndroidJavaClass uriObject = new AndroidJavaClass ("android.net.Uri");
		AndroidJavaObject uri = uriObject.CallStatic<AndroidJavaObject> ("parse", "file://" + filePath);
		intent.Call<AndroidJavaObject> ("putExtra", intentObject.GetStatic<string> ("EXTRA_STREAM"), uri);
		intent.Call<AndroidJavaObject> ("putExtra", intentObject.GetStatic<string> ("EXTRA_SUBJECT"), "Riding in Traffic Online");
		intent.Call<AndroidJavaObject> ("putExtra", intentObject.GetStatic<string> ("EXTRA_TEXT"), "https://play.google.com/store/apps/details?id=com.calralio.riding");
		intent.Call<AndroidJavaObject> ("setType", "image/png");
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		currentActivity.Call ("startActivity", intent);

		this.isSharing = false;
	}
	
	private static GuiInGame instance;

	/// <summary>
	/// None means no confirm dialog is pending.
	/// </summary>
	enum ConfirmAction {
		None = 0,
		Restart = 1,
		QuitToGarage = 2,
		QuitGame = 3,
	}
}
