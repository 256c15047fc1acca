using UnityEngine;
using System.Collections;
using UnityEngine.UI;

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

	public AudioSource ajr;
	public AudioSource ajs;

	private bool throttlePressed;
	private bool brakePressed;
	private bool hornPressed;

	private bool firstFrame = true;

	private float startZ;

	void Awake() {
		GuiInGame.SetInstance (this);
	}

	void Start() {
		agy.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnBrakeButton));
		agz.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnThrottleButton));
		aha.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnPauseButton));
		ahb.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnHornButton));

		ahk.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnResumeButton));

		ahm.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnRestartButton));
		ahn.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnQuitButton));
		aho.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnSettingsButton));

		ajl.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnControlOptionButton));
		ajn.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnSettingsSoundButton));
		ajo.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnSettingsDoneButton));

		ahq.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnSoundButton));

		aif.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnOnlineActionButton));

		if (null != ahs) {
			ahs.GetComponent<GuiEventForwarder> ().귤 (
				new System.Action<bool> (this.OnOnlineActionButton));
		}

		if (null != aht) {
			aht.GetComponent<GuiEventForwarder> ().귤 (
				new System.Action<bool> (this.OnOnlineSecondaryButton));
		}

		ahx.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnConfirmYes));
		ahy.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnConfirmNo));

		aic.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnShareButton));
		aid.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnResultGarageButton));
		aie.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnResultRestartButton));

		aih.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnWatchVideoButton));
		aii.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnDeclineVideoButton));

		ajd.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnOnlineResultsGarageButton));
		aje.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnRematchButton));

		ajq.GetComponent<GuiEventForwarder> ().귤 (
			new System.Action<bool> (this.OnDisconnectedOkButton));

		GameManager.귤 ().adv += OnGameStateChanged;
		GameManager.귤 ().adx += OnScoreAdded;

		// Track start is taken once at Start from the first entry of adf; the progress markers
		// measure every distance from this Z.
		this.startZ = GameManager.귤 ().adf [0].position.z;

		this.ahz.SetActive (false);

		this.ags.gameObject.SetActive (false);
		this.agu.gameObject.SetActive (false);

		AdmobHandler.궼 ();

		bool isMenuMode = GameManager.궼 () == GameManager.el.귤;

		this.agm.SetActive (isMenuMode);
		this.agn.SetActive (!isMenuMode);

		this.ahp.gameObject.SetActive (false);

		// Stored volume is read as on/off with 0.5 as the threshold; SetSound only ever writes 1
		// or 0.
		if (global::귤.긍.금() > 0.5f) {
			AudioListener.volume = 1.0f;
		} else {
			AudioListener.volume = 0.0f;
		}

		UpdateSoundLabel ();

		this.ahe.gameObject.SetActive (false);

		this.agv.SetActive (false);

		// Crash and continue handlers are hooked only outside online mode, so online races never
		// offer a rewarded continue.
		if (GameManager.궼 () == GameManager.el.금) {
			this.aha.gameObject.SetActive (false);
		} else {
			GameManager.귤 ().adz += this.OnCrash;
			GameManager.귤 ().aea += this.ShowContinueOverlay;
		}

		if (global::귤.긷.궼() != null) {
			global::귤.긷.궼 ().귤 (new global::귤.긘 (this.OnOpponentLeft));
			global::귤.긷.궼 ().귤 (new global::귤.귘 (this.OnDisconnected));
		}

		UpdateControlOptionLabel ();

		ChartboostSDK.Chartboost.didCompleteRewardedVideo += OnChartboostVideoCompleted;
		ChartboostSDK.Chartboost.didDismissRewardedVideo += OnChartboostVideoDismissed;

		this.adShowOptions = new UnityEngine.Advertisements.ShowOptions ();
		this.adShowOptions.resultCallback = OnUnityAdsResult;
	}

	private bool continued;
	private UnityEngine.AsyncOperation loadOperation;

	/// <summary>
	/// Chartboost reports completion and dismissal as separate events; the race continues only if
	/// the completion flag was set before dismissal, otherwise the same path as declining runs.
	/// </summary>
	private void OnChartboostVideoDismissed(ChartboostSDK.CBLocation location) {
		if (this.rewardedVideoCompleted) {
			this.ContinueRace ();
			return;
		}
		GameManager.귤 ().그();
		GameManager.귤 ().귔();
	}

	/// <summary>
	/// Only ShowResult.Finished earns the continue; Skipped and Failed end the race the same way as
	/// declining the offer.
	/// </summary>
	private void OnUnityAdsResult(UnityEngine.Advertisements.ShowResult result) {
		if (result == UnityEngine.Advertisements.ShowResult.Finished) {
			this.ContinueRace ();
			return;
		}
		GameManager.귤 ().그();
		GameManager.귤 ().귔();
	}

	private bool rewardedVideoCompleted;

	private void OnChartboostVideoCompleted(ChartboostSDK.CBLocation location, int reward) {
		this.rewardedVideoCompleted = true;
	}

	private UnityEngine.Coroutine scoreCoroutine;

	private void OnCrash() {
		if (GameManager.귤 ().금() == GameManager.em.궼) {
			// Only one continue per race: after ContinueRace sets continued, any later crash skips
			// the video offer.
			if (continued) {
				GameManager.귤 ().귔();
			} else {
				// The continue offer needs both a ready rewarded video and the player's Z below
				// zero; otherwise the crash goes straight to 귔 with no offer.
				if (IsRewardedVideoReady () && GameManager.귤 ().adm.transform.position.z < 0f)
				{
					GameManager.귤 ().긮();
					this.aig.SetActive (true);
				}
				else
				{
					GameManager.귤 ().귔();
				}
			}
		}

	}

	private void ShowContinueOverlay() {
		this.ahd.SetActive (true);
	}

	private void OnDisconnected() {
		this.ajq.gameObject.SetActive (true);
	}

	void OnOpponentLeft(global::귤.귚 player) {
		this.ajc.text = "Opponent left the race";
		this.aje.gameObject.SetActive (false);
	}

	/// <summary>
	/// Removes the 긷 and Chartboost handlers added in Start so a destroyed screen gets no
	/// callbacks; the GameManager events are not removed here.
	/// </summary>
	void OnDestroy() {
		if (global::귤.긷.궼() != null) {
			global::귤.긷.궼 ().궼 (new global::귤.긘 (this.OnOpponentLeft));
			global::귤.긷.궼 ().궼 (new global::귤.귘 (this.OnDisconnected));
		}

		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= OnChartboostVideoCompleted;
		ChartboostSDK.Chartboost.didDismissRewardedVideo -= OnChartboostVideoDismissed;
	}

	private void InitializeHud() {
		this.ago.gameObject.SetActive (false);
		this.agp.gameObject.SetActive (false);

		if (GameManager.궼 () == GameManager.el.귤) {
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

		if (null != this.loadOperation) {
			// Fixed 1280 layout width for the bar; LoadLevel places the marker using
			// NGUITools.screenSize instead, so the two only agree when the screen width matches
			// 1280.
			float screenWidth = 1280f;
			// AsyncOperation.progress stops at 0.9 until activation, so adding 0.05 lets the bar
			// reach about 95%. Example: progress 0.5 gives 0.55, a bar 704 of 1280 units wide with
			// its end marker at x = 64.
			float progress = this.loadOperation.progress + 0.05f;
			this.ago.transform.localPosition = new UnityEngine.Vector3(-screenWidth / 2f + screenWidth * progress, this.agp.transform.localPosition.y,
				this.agp.transform.localPosition.z);
			this.agp.width = (int)(screenWidth * progress);
		} else {
			this.ahc.gameObject.SetActive (this.ahd.activeSelf);

			if (this.ahd.activeSelf) {
				this.ahc.alpha = GameManager.귤 ().긇();
			}

			this.CheckRematch ();
			this.HandleKeyboard ();
			this.HandleTilt ();

			if (this.throttlePressed) {
				GameManager.귤 ().adm.긔();
			}
			if (this.brakePressed) {
				GameManager.귤 ().adm.긁();
			}

			if (this.hornPressed) {
				this.ahb.color = this.pressedButtonColor;

			} else {
				this.ahb.color = this.normalButtonColor;
			}

			// Multiplier HUD refreshes on odd frames and progress markers on even frames,
			// spreading the per-frame UI work.
			if (Time.frameCount % 2 == 1) {
				float multiplierFill = GameManager.귤 ().귚();
				int multiplier = GameManager.귤 ().귿();

				this.agv.SetActive (multiplierFill > 0f && multiplier > 1);

				this.agx.fillAmount = multiplierFill;
				this.agw.text = string.Format ("{0}x", multiplier);
			}

			this.UpdateSpeed ();

			if (GameManager.귤 ().금() == GameManager.em.귤) {
				this.agr.text = GameManager.귤 ().긥 ().ToString ();

				if (GameManager.궼 () == GameManager.el.금) {
					this.agr.gameObject.SetActive (global::귤.긷.귛 ());
					this.ShowOpponentInfo ();
				} else {
					this.agr.gameObject.SetActive (true);
				}
			} else {
				this.agr.gameObject.SetActive (false);
			}

			// The countdown beep plays once each time the value changes: ajs on reaching 0, ajr
			// for other non-negative values. lastCountdown is updated every frame so a value never
			// repeats its sound.
			if (null != this.ajr && GameManager.궼 () != GameManager.el.귤 && GameManager.귤 ().긥 () >= 0 &&
				GameManager.귤 ().긥 () != this.lastCountdown) {
				if (GameManager.귤 ().긥 () == 0) {
					this.ajs.Play ();
				} else {
					this.ajr.Play ();
				}
			}
			this.lastCountdown = GameManager.귤 ().긥 ();

			if (GameManager.궼 () == GameManager.el.금) {
				if (GameManager.귤 ().금() == GameManager.em.귤) {
					this.ags.gameObject.SetActive (!global::귤.긷.귛());
				} else {
					this.ags.gameObject.SetActive (false);
				}

				// While the online results panel is open it is refilled every frame, so the labels
				// follow late score and opponent status changes.
				if (this.aij.activeSelf) {
					if (global::귤.긷.귒()) {
						this.ajc.text = "Opponent is ready!";
					}

					bool localWon = GameManager.귤().귷() == GameManager.eo.궼;
					bool opponentWon = GameManager.귤().귷() == GameManager.eo.금;

					this.ais.gameObject.SetActive (localWon);
					this.ajb.gameObject.SetActive (opponentWon);

					this.ain.text = GameManager.귤().귆().ToString();
					this.aio.text = GameManager.귤().귮().ToString();
					this.aip.text = GameManager.귤().귧().ToString();

					this.aiw.text = GameManager.귤().귐().ToString();
					this.aix.text = GameManager.귤().귂().ToString();
					this.aiz.text = GameManager.귤().긡().ToString();

					// Bonus labels swap by winner: the winner's row reads "Winner Bonus" and the
					// other "Finish Bonus"; with no winner both read "Finish Bonus".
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

					// Falls back to the "motoUnknown" sprite when the opponent's bike name is not
					// known to CarRepository.
					string opponentSprite = "motoUnknown";
					if (CarRepository.귤().금(global::귤.긷.긭())) {
						opponentSprite = global::귤.긷.긭();
					}

					this.aiv.spriteName = opponentSprite;
					this.aim.spriteName = global::귤.긍.귲();
				} else {

					if (GameManager.귤().금() == GameManager.em.궼 && Time.frameCount % 2 == 0) {
						UpdateProgressMarkers ();
					}
				}

			}

		}
	}

	private readonly Color normalButtonColor = new Color(1f, 1f, 1f, 0.55f);
	private readonly Color pressedButtonColor = new Color(0.5f, 0.5f, 0.5f, 0.55f);

	private readonly UnityEngine.Color32 bonusColor = new UnityEngine.Color32(255, 195, 0, 255);

	/// <summary>
	/// On backgrounding, a running solo race is paused; online races cannot pause, so only the ajp
	/// panel is shown.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			if (GameManager.궼 () == GameManager.el.궼) {
				if (GameManager.귤 ().금() == GameManager.em.궼) {
					PauseGame();
				}
			} else if (GameManager.궼 () == GameManager.el.금) {
				this.ajp.gameObject.SetActive (true);
			}
		}
	}

	private void HandleTilt() {
		if (null == GameManager.귤 ().adm) {
			return;
		}
		// Tilt is amplified six times and clamped, so about ±0.17 of lateral acceleration already
		// gives full steering.
		GameManager.귤 ().adm.귤 (Mathf.Clamp (Input.acceleration.x * 6f, -1f, 1f));
	}

	/// <summary>
	/// In online mode after the race ends, a new race loads once both checks on 긷 pass;
	/// RestartLevel runs every frame they hold until loadOperation is set, and from then Update no
	/// longer calls this.
	/// </summary>
	private void CheckRematch() {
		if (GameManager.궼 () == GameManager.el.금 && GameManager.귤 ().금() == GameManager.em.금) {
			if (global::귤.긷.긥() && global::귤.긷.귒()) {
				RestartLevel();
			}
		}
	}

	/// <summary>
	/// Starts at -1 so the first countdown value seen is treated as new and sounds.
	/// </summary>
	private int lastCountdown = -1;

	/// <summary>
	/// Escape is ignored while the disconnect, result or online result panels are open; otherwise
	/// it closes the topmost of settings or confirm first before pausing, resuming or asking to
	/// quit.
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
				if (GameManager.궼() == GameManager.el.귤) {
					ConfirmQuitGame();
				} else {
					// Always true here, since an open confirm was already handled by the branch
					// above.
					if (!ahu.activeSelf) {
						if (GameManager.궼() == GameManager.el.금) {
							ConfirmQuitToGarage();
						} else {
							if (GameManager.귤() .금() == GameManager.em.긜)
							{
								ResumeGame ();
							} else if (GameManager.귤() .금() == GameManager.em.궼)
							{
								PauseGame ();
							}
						}
					}
				}
			}
		}

		if (null == GameManager.귤().adm) return;

		if (Input.GetKey(KeyCode.UpArrow)) GameManager.귤().adm.긔();
		if (Input.GetKey(KeyCode.LeftArrow)) GameManager.귤().adm.귢();
		if (Input.GetKey(KeyCode.RightArrow)) GameManager.귤().adm.긖();
		if (Input.GetKey(KeyCode.DownArrow)) GameManager.귤().adm.긁();
		if (Input.GetKeyUp(KeyCode.H))
			GameManager.귤().adm.궺();

		if (Input.GetKeyUp(KeyCode.F1)) {
			Application.CaptureScreenshot(System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".png");
		}
	}

	private void UpdateSpeed() {
		RoarCar car = GameManager.귤().adm;

		if (null != car) {
			this.agq.text = string.Format("{0}", (int) Mathf.Abs(car.긷()));
		}
	}

	private void OnBrakeButton(bool pressed) {
		this.brakePressed = pressed;
	}

	private void OnThrottleButton(bool pressed) {
		this.throttlePressed = pressed;
	}

	/// <summary>
	/// Pausing is refused in online mode; Start also hides the pause button there.
	/// </summary>
	private void OnPauseButton(bool pressed) {
		if (pressed && GameManager.궼() != GameManager.el.금)
		{
			PauseGame();
		}
	}

	private void OnHornButton(bool pressed) {
		this.hornPressed = pressed;

		if (this.hornPressed) {
			GameManager.귤().adm.궺();
		}
	}

	/// <summary>
	/// In menu mode this button leaves for the garage instead of resuming.
	/// </summary>
	private void OnResumeButton(bool pressed) {
		if (pressed) {
			if (GameManager.궼() == GameManager.el.귤) {
				QuitToGarage();
			} else {
				ResumeGame();
			}
		}
	}

	/// <summary>
	/// After the race has ended, restart and quit act at once; during a race they ask for
	/// confirmation first.
	/// </summary>
	private void OnRestartButton(bool pressed) {
		if (pressed) {
			if (GameManager.귤().금() == GameManager.em.금) {
				RestartLevel();
			} else {
				ConfirmRestart ();
			}
		}
	}

	private void OnQuitButton(bool pressed) {
		if (pressed) {
			if (GameManager.귤().금() == GameManager.em.금) {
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

	private void OnSoundButton(bool pressed) {
		if (pressed) {
			if (global::귤.긍.금() > 0.5f) {
				this.SetSound(false);
			} else {
				this.SetSound(true);
			}
		}
	}

	private void SetSound(bool enabled) {
		if (enabled) {
			global::귤.긍.궼(1f);
			AudioListener.volume = 1.0f;
		} else {
			global::귤.긍.궼(0f);
			AudioListener.volume = 0.0f;
		}

		this.UpdateSoundLabel ();
	}

	private void OnOnlineActionButton(bool pressed) {
		if (pressed && global::귤.긷.궼() != null) {
			global::귤.긷.궼().긛 ();
		}
	}

	private void OnOnlineSecondaryButton(bool pressed) {
		if (pressed && global::귤.긷.궼() != null) {
			global::귤.긷.궼().긮 ();
		}
	}

	private void UpdateControlOptionLabel() {
		if (global::귤.긍.긳()) {
			this.ajm.text = "On";
		} else {
			this.ajm.text = "Off";
		}
	}

	private void UpdateSoundLabel() {
		if (global::귤.긍.금() > 0.5f) {
			this.ahr.gameObject.SetActive (false);
			this.긲.text = "On";
		} else {
			this.ahr.gameObject.SetActive (true);
			this.긲.text = "Off";
		}
	}

	private void OnControlOptionButton(bool pressed) {
		if (pressed) {
			global::귤.긍.금 (!global::귤.긍.긳 ());

			if (null != GameManager.귤().adm) {
				GameManager.귤().adm.긥 (global::귤.긍.긳 ());
			}

			this.UpdateControlOptionLabel();
		}
	}

	private void OnSettingsSoundButton(bool pressed) {
		if (pressed) {
			if (global::귤.긍.금() > 0.5f) {
				SetSound(false);
			} else {
				SetSound(true);
			}
		}
	}

	private void OnSettingsDoneButton(bool pressed) {
		if (pressed) {
			global::귤.긍.긏 ();
			this.ajk.gameObject.SetActive (false);
		}
	}

	public void 궼(string a) {
	}

	private bool isSharing;

	/// <summary>
	/// isSharing blocks a second share coroutine while one is running.
	/// </summary>
	private void OnShareButton(bool pressed) {
		if (pressed) {
			if (this.isSharing) {
				return;
			}
			StartCoroutine(긫());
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

	private void OnWatchVideoButton(bool pressed) {
		if (pressed) {
			this.aig.gameObject.SetActive (false);

			if (IsRewardedVideoReady()) {
				ShowRewardedVideo ();
			} else {
				GameManager.귤().귔();
			}
		}
	}

	private void OnDeclineVideoButton(bool pressed) {
		if (pressed) {
			this.aig.gameObject.SetActive (false);
			GameManager.귤().그();
			GameManager.귤().귔();
		}
	}

	private void OnOnlineResultsGarageButton(bool pressed) {
		if (pressed) {
			this.aij.SetActive (false);
			QuitToGarage();
		}
	}

	private void OnRematchButton(bool pressed) {
		if (pressed) {
			global::귤.긷.귔 ();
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

	private GuiInGame.ConfirmAction pendingConfirm;

	/// <summary>
	/// QuitGame leaves the dialog open because the application exits.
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
	/// continued is set first so that any crash after resuming no longer offers a video.
	/// </summary>
	private void ContinueRace() {
		this.continued = true;
		GameManager.귤().그();
		this.ahd.SetActive(false);
		GameManager.귤().귤(true);
	}

	/// <summary>
	/// Chartboost is checked first and Unity Ads only as a fallback; ShowRewardedVideo uses the
	/// same order so the network that reported ready is the one shown.
	/// </summary>
	private bool IsRewardedVideoReady() {
		bool ready = ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.GameOver);

		if (!ready) {
			ready = UnityEngine.Advertisements.Advertisement.IsReady ("rewardedVideoZone");
		}

		return ready;
	}

	private void ShowRewardedVideo() {
		if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.GameOver)) {
			// Cleared before showing so a completion from an earlier video cannot grant this
			// continue.
			this.rewardedVideoCompleted = false;

			ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.GameOver);
		} else if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideoZone")) {
			UnityEngine.Advertisements.Advertisement.Show ("rewardedVideoZone", this.adShowOptions);
		}
	}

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

	private void UpdateProgressMarkers() {
		// Markers are only moved while an opponent object exists; otherwise they keep their last
		// positions.
		if (null != global::귤.긷.긜().긜()) {

			float finishZ = GameManager.귤().ady.transform.position.z;
			float start = this.startZ;

			float roadHalfWidth = 6f;

			float halfBarWidth = this.ahf.width / 2f;
			// totalDistance is zero when the finish sits at startZ, which makes the Y positions
			// divide by zero.
			float totalDistance = Mathf.Abs(finishZ - start);
			float barBigHeight = ahf.height;

			float playerDistance = Mathf.Abs(GameManager.귤().adm.transform.position.z - start);
			float opponentDistance = Mathf.Abs(global::귤.긷.긜().긜().transform.position.z - start);

			// Maps distance along the track into the vertical bar, from -height/2 at the start to
			// +height/2 at the finish. Example: 300 of 1200 units on a 400-high bar gives
			// 300/1200*400 - 200 = -100.
			float playerY = playerDistance / totalDistance * barBigHeight - barBigHeight / 2f;
			float opponentY = opponentDistance / totalDistance * barBigHeight - barBigHeight / 2f;

			Vector3 localPosition = this.ahg.transform.localPosition;
			// Lateral offset scaled so a rider at x = ±6 (roadHalfWidth) sits on the bar edge; x =
			// 3 on a 100-wide bar gives 50 * 0.5 = 25.
			float playerX = halfBarWidth * (GameManager.귤().adm.transform.position.x / roadHalfWidth);
			this.ahg.transform.localPosition = new Vector3(playerX, playerY, localPosition.z);

			Vector3 opponentLocalPosition = this.ahh.transform.localPosition;
			float opponentX = halfBarWidth * (global::귤.긷.긜().긜().transform.position.x / roadHalfWidth);
			this.ahh.transform.localPosition = new Vector3(opponentX, opponentY, opponentLocalPosition.z);
		}
	}

	/// <summary>
	/// Each state change first hides the pause caption; only the paused branch shows it again.
	/// </summary>
	private void OnGameStateChanged() {
		this.ahp.gameObject.SetActive (false);

		if (GameManager.귤().금() == GameManager.em.긜) {
			this.agk.SetActive(false);
			this.agl.SetActive(true);

			this.ahi.PlayForward ();
			this.ahj.PlayForward ();

			this.ahl.text = "RESUME";
			this.ahp.gameObject.SetActive (true);
			this.ahp.text = "GAME PAUSED";

			AdmobHandler.귤();
		} else if (GameManager.귤().금() == GameManager.em.궼) {
			this.agk.SetActive(true);
			this.ahi.PlayReverse ();
			this.ahj.PlayReverse ();
			this.ajf.SetActive (false);

			AdmobHandler.궼();

			if (GameManager.궼() == GameManager.el.금) {
				this.ShowProgressBar ();
			}
		} else if (GameManager.귤().금() == GameManager.em.금) {
			this.agk.SetActive(false);
			
			switch(GameManager.궼())
			{
			case GameManager.el.궼:
				AdmobHandler.귤();
				break;
			}
			
			if (GameManager.궼() == GameManager.el.금) {
				this.ShowOnlineResults();
			} else {
				base.StartCoroutine(ShowInterstitialDelayed ());

				this.ahz.SetActive (true);

				this.aia.text = GameManager.귤 ().귌().ToString();
				this.aib.text = GameManager.귤 ().귧().ToString();
			}

			// At race end the rider is switched by 긛 (true) and given the 긍.긥 () value.
			if (null != GameManager.귤().adm) {
				GameManager.귤().adm.긛 (true);
				GameManager.귤().adm.귤 (global::귤.긍.긥 ());
			}
		}
	}

	private void ShowOnlineResults() {
		this.aij.SetActive (true);

		this.air.text = global::귤.긷.금().궼();

		if (global::귤.긷.긜() != null) {
			this.aja.text = global::귤.긷.긜().궼();
		}
	}

	private void ShowOpponentInfo() {
		this.ajf.SetActive (true);

		this.ajg.spriteName = global::귤.긍.귲();
		this.ajh.text = global::귤.긷.금().궼();

		string opponentSprite = "motoUnknown";
		if (CarRepository.귤().금(global::귤.긷.긭())) {
			opponentSprite = global::귤.긷.긭();
		}

		this.aji.spriteName = opponentSprite;
		this.ajj.text = global::귤.긷.긜().궼();
	}

	/// <summary>
	/// A new bonus stops the running animation so only one floating label moves at a time.
	/// </summary>
	private void OnScoreAdded(bool pressed) {
		this.agt.text = GameManager.귤().귌().ToString();

		if (null != this.scoreCoroutine) {
			StopCoroutine(this.scoreCoroutine);
		}

		this.scoreCoroutine = StartCoroutine(AnimateScoreBonus (pressed));
	}

	private IEnumerator AnimateScoreBonus(bool pressed) {
		float y = 0f;

		// The flag only picks the side: true places the label at x = -260, false at +260.
		if (pressed) {
			y = -260f;
		} else {
			y = 260f;
		}
		
		this.agu.gameObject.transform.localPosition = new Vector3 (y, 0.0f, 0.0f);

		if (GameManager.귤 ().adm.기() > 0f) {
			this.agu.color = Color.green;
		} else {
			this.agu.color = this.bonusColor;
		}

		this.agu.text = string.Format ("+{0}", GameManager.귤 ().긹 ());
		this.agu.alpha = 1f;
		this.agu.gameObject.SetActive (true);

		// Fades over 100 frames while rising one unit per frame, so the length depends on frame
		// rate: 100 frames at 60 fps is about 1.7 s.
		for (int i = 0; i < 100; i++) {
			this.agu.gameObject.transform.localPosition = new Vector3 (y, i, 0.0f);
			this.agu.alpha = (100 - i) / 100f;

			yield return null;
		}

		this.agu.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// The interstitial waits one second after the result screen opens.
	/// </summary>
	private IEnumerator ShowInterstitialDelayed() {
		yield return new WaitForSeconds (1f);
		AdmobHandler.금();
	}

	/// <summary>
	/// Returns the last GuiInGame whose Awake ran.
	/// </summary>
	public static GuiInGame 긁() {
		return GuiInGame.instance;
	}
	
	private static void SetInstance(GuiInGame value) {
		GuiInGame.instance = value;
	}
	
	private void PauseGame() {
		GameManager.귤().긛();
	}
	
	private void ResumeGame() {
		GameManager.귤().긏();
	}
	
	private void RestartLevel() {
		this.LoadLevel (Application.loadedLevelName);
	}
	
	/// <summary>
	/// Online mode first tells 긷 to leave the session before the garage loads.
	/// </summary>
	private void QuitToGarage() {
		if (GameManager.궼() == GameManager.el.금) {
			global::귤.긷.궼().귒 ();
		}

		this.LoadLevel("garage");
	}
	
	/// <summary>
	/// Starts an async scene load; while loadOperation is non-null, Update only drives the progress
	/// bar and skips all driving input, HUD and online checks, so nothing else runs during the
	/// transition.
	/// </summary>
	private void LoadLevel(string levelName) {
		this.loadOperation = Application.LoadLevelAsync(levelName);
		
		this.ago.gameObject.SetActive(true);
		this.agp.gameObject.SetActive(true);
		this.ago.transform.localPosition = new Vector3 (-NGUITools.screenSize.x / 2f, this.ago.transform.localPosition.y,
		                                          	this.ago.transform.localPosition.z);
		
		this.agj.SetActive(true);
	}

	public IEnumerator 긫() {
		this.isSharing = true;

		// Waits for end of frame so the screenshot is taken once the frame is fully rendered.
		yield return new WaitForEndOfFrame ();

		string fileName = "riding-screenshot.png";
		// CaptureScreenshot writes the file asynchronously, so the file under persistentDataPath
		// may not exist yet when the intent is sent.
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
		intent.Call<AndroidJavaObject> ("setType", "image/jpeg");
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		currentActivity.Call ("startActivity", intent);

		this.isSharing = false;
	}
	
	private static GuiInGame instance;

	enum ConfirmAction {
		None = 0,
		Restart = 1,
		QuitToGarage = 2,
		QuitGame = 3,
	}
}
