/*
 * Runs the whole game loop on a single scene object: it loads saved progress and settings from
 * PlayerPrefs, switches UI, lights and music by GameState, builds the level track in 20-unit
 * sections as the player moves along z, and handles revives, rewards, daily limits and ads. Button
 * handlers set state and then call SetGObyState, which applies that state to the scene. Update
 * drives the running level through UpdateTimeDisplay, which adds sections and turn markers.
 * ResetData starts a level from scratch and RetryLevel rebuilds it around the death point. The
 * rebuild reuses the track choices saved in curLvTrackIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class GameControl : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake so other scripts can reach this controller; a second GameControl would
	/// overwrite it.
	/// </summary>
	public static GameControl instance;

	/// <summary>
	/// Read every frame by Update and by the back and next-level handlers. Changing it has no
	/// visible effect until SetGObyState runs.
	/// </summary>
	public GameState state;

	public Light chooseLight;
	public Light gamelight;

	public Transform raceTrack;
	public Transform player;
	public Transform choosingBar;
	public Transform choosingBan;

	public GameObject uiTitle;
	public GameObject uiPlay;
	public GameObject uiChoosing;
	public GameObject uiSetting;
	public GameObject uiDying;

	public GameObject uiIntro;

	public GameObject uiSettingNew;
	public GameObject uiDyingPre;
	public GameObject uiPresent;

	public GameObject dieWatch;
	public GameObject dieRecover;
	public GameObject winNext;

	public GameObject uiLight;
	public GameObject dieRetryBg;
	public GameObject dieReju;
	public GameObject winWin;
	public GameObject dieLost;
	public GameObject sumDouble;

	public GameObject turnBG;
	public GameObject turnWP;

	public GameObject testbin;
	public GameObject titleNew;
	public GameObject settLan;

	public GameObject dieCountdown;
	public GameObject dieSkip;

	public Transform mist_left;

	public Transform mist_right;

	public Text clock_new;
	public Text score_new;

	public Text levelTxt;
	public Text coinTxt;
	public Text coinTxt_cho;

	public Text settmusic;

	public Text settsound;

	public Text settlan;

	public Text distTxt;
	public Text rotatTxt;

	public Text rejuBtnTxt;

	public Text rotTxt;

	public Slider music;
	public Slider effects;

	public Image progress;

	public Sprite[] numberSp;

	public ChooseScript cs;
	public BannerScript bs;

	/// <summary>
	/// Built in Awake: the initial look-at-player rotation followed by three copies, each turned a
	/// further 90 degrees of yaw, giving four entries.
	/// </summary>
	public List<Quaternion> cameraRotations;
	public Quaternion curCR;
	public int curCRindex;
	public Vector3 cameraDiePos;
	public float cameraDistance;

	/// <summary>
	/// Whole units of player z reached in this run. It drives the clock text, the section spawning,
	/// the turn direction and the score.
	/// </summary>
	public int timeCount;

	/// <summary>
	/// Player z from the previous frame, read by the tutorial checks before it is refreshed.
	/// </summary>
	private float timeCountBase;
	/// <summary>
	/// dropTimeCount gathers frame time. Each time it passes dropInterval, Update subtracts one
	/// interval and drops the oldest floor row.
	/// </summary>
	public float dropInterval;
	public float dropTimeCount;
	/// <summary>
	/// Number of z units per turn segment. Turn markers and the CW/CCW choice in OnGamingTouch both
	/// divide timeCount by this value.
	/// </summary>
	public int rotChangeRate = 20;

	public Animation floorAnim;
	/// <summary>
	/// Current floor rotation step, always 0 to 3. ResetData sets it to 3, so the first CCW touch
	/// plays "rotateCCW1".
	/// </summary>
	private int rotateIndex;

	private float cameraSpeed;

	public Transform[] trackElement;
	public Transform[] walls;
	public Transform trackTrigger;

	/// <summary>
	/// Index of the next 20-unit section to place. Section n is placed at z = 20 * n.
	/// </summary>
	private int trackLocation;
	public int coinNum;

	public int curLv;
	private int curTrack;
	private JsonWorker.LevelData curLvData;
	/// <summary>
	/// For each section of the level, the index of the track picked from its difficulty list.
	/// SetFixedTrack needs it to rebuild the same layouts after a revive.
	/// </summary>
	private int[] curLvTrackIndex;

	public int rotCount;
	/// <summary>
	/// Revives used in this run, by video or by item. OnRetryClick allows a video revive only while
	/// this is 0.
	/// </summary>
	public int retryCount;
	public bool bShowReju;

	public int curTheme;
	public AudioClip[] themeBgms;

	public AudioClip menuBgm;
	public AudioClip getCoin;
	public AudioClip clickBtn;
	public AudioClip clickRot;
	public AudioClip victory;
	public AudioClip lose;

	public AudioSource bgmSource;
	public AudioSource effectSource;
	public AudioSource coineffSource;

	/// <summary>
	/// When both flags are set, the fade-out takes precedence in Update. fadeCount is the time
	/// since the active fade began.
	/// </summary>
	public bool bFadein;
	public bool bFadeout;

	public float fadeCount;

	/// <summary>
	/// Date of the last daily reset. It is stored as a string under "signData", and before the
	/// first save it is DateTime.MinValue.
	/// </summary>
	private DateTime signData;
	public int signNum;
	public int watchCountTotal;
	public int watchCountToday;
	public int presCountToday;
	public int presid;
	public int presnum;

	public Image menuVideoImg;
	public Image menuDrawImg;
	public Image presentItem;
	public Text testVatxt;
	public Text testIatxt;
	private int turnCount;

	public GameObject[] fireworks;

	public Signup signmodule;
	public bool bFirstSign;

	public Turntable drawModule;
	/// <summary>
	/// Seconds left on the draw and present cooldown coroutines.
	/// </summary>
	private int drawCountdown;
	private int presCountdown;
	public Text drawCountdownTxt_menu;
	public Text drawCountdownTxt_draw;
	public Text presCountdownTxt_menu;
	public Text presCountdownTxt_sum;
	/// <summary>
	/// drawTimesToday at the time the draw panel was last filled. It starts one lower, so the first
	/// click of the day always generates new data.
	/// </summary>
	private int lastDraw;

	public Inventroy inventroy;
	public Shop shop;

	public Camera bgCamera;

	private int newskinNum;

	public Font[] fonts;

	public Image titleimg;
	public Image invimg;
	public Image shopimg;
	public Image settimg;
	public Image pauseimg;
	public Image menuAdimg;

	public Sprite[] titlesp;
	public Sprite[] invsp;
	public Sprite[] shopsp;
	public Sprite[] settsp;
	public Sprite[] pausesp;
	public Sprite[] menuAdsp;
	public Sprite[] theme0sp;
	public Sprite[] theme1sp;
	public Sprite[] theme2sp;
	public Sprite[] theme3sp;
	public Sprite[] theme4sp;

	/// <summary>
	/// Deaths since the last interstitial. An interstitial is shown on every win but only on every
	/// second death.
	/// </summary>
	private int dieCount;

	public ParticleSystem ps_fireworks;

	public bool bIaPlayedonNothing;
	public bool bRetryVideoPlaying;
	public Example exampleAD;
	public bool vaCached;
	public bool iaLoaded;

	/// <summary>
	/// Filled with a reward step just before a video or interstitial is shown, and cleared by
	/// CreateUnionAds.
	/// </summary>
	public delegate void AdCallBack();
	public AdCallBack OnVaClose;
	public AdCallBack OnIaDismiss;

	private void Awake()
	{
		instance = this;
		// A missing key reads as 0, so a fresh install starts with no coins at level index 0,
		// which is shown as "Level 1".
		coinNum = PlayerPrefs.GetInt("coin");
		coinTxt.text = coinNum.ToString();
		coinTxt_cho.text = coinNum.ToString();
		curLv = PlayerPrefs.GetInt("level");
		levelTxt.text = "Level " + (curLv + 1);
		watchCountTotal = PlayerPrefs.GetInt("wctotal");
		// The slider's own value is the default, so inspector settings apply until a volume has
		// been saved.
		music.value = PlayerPrefs.GetFloat("bgmVolume", music.value);
		effects.value = PlayerPrefs.GetFloat("effVolume", effects.value);

		ItemFactory.CreateItems();
		LocalizationManager.GetInstance.DoLocalization();
		inventroy.InitFromJson();
		inventroy.ReFreshSlotShow();
		shop.InitializeSlots();
		shop.ReFreshSlotShow();

		signNum = PlayerPrefs.GetInt("signNum");
		// With no saved date, MinValue never matches today, so UpdateSignData takes the new-day
		// branch on first launch.
		signData = DateTime.Parse(PlayerPrefs.GetString("signData", DateTime.MinValue.ToString()));

		signmodule.InitToggles(signNum);
		cameraRotations = new List<Quaternion>();
		// Must run while the camera is still at its scene position, because the look direction and
		// cameraDistance become the fixed offset that ResetData restores.
		Quaternion rot = Quaternion.LookRotation(player.position - Camera.main.transform.position);
		cameraRotations.Add(rot);
		for (int i = 0; i < 3; i++)
		{
			// Subtracting 90 from y each time yields yaw offsets of 0, -90, -180 and -270 from the
			// base view.
			rot = Quaternion.Euler(new Vector3(rot.eulerAngles.x, rot.eulerAngles.y - 90, rot.eulerAngles.z));
			cameraRotations.Add(rot);
		}

		curCRindex = 0;
		curCR = cameraRotations[0];

		cameraDistance = Vector3.Distance(player.position, Camera.main.transform.position);

	}

	private void Start()
	{
		UnityEngine.Debug.Log("Unity SDK  init begin ");
		TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "TalkingData");
		UnityEngine.Debug.Log("Unity SDK  init completed ");
		TDGAAccount.SetAccount(TalkingDataGA.GetDeviceId()).SetAccountType(AccountType.ANONYMOUS);

		// Daily counters are loaded or reset before Initialize shows the title screen.
		// SetGObyState's _Preparing branch can then rely on them.
		UpdateSignData();
		Initialize();
	}

	/// <summary>
	/// Handles global input, keeps the menu video icon greyed once the daily limit is reached, and
	/// saves volumes while a settings screen is open. It also advances the running level and
	/// applies the music fade.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape ends the process immediately, with no state change or save.
			Process.GetCurrentProcess().Kill();
		}
		if (state == GameState._Preparing)
		{
			if (watchCountToday < 5)
			{
				menuVideoImg.color = Color.white;
			}
			else
			{
				menuVideoImg.color = new Color(0.3019608f, 0.3019608f, 0.3019608f);
			}
		}
		if (state == GameState._Setting || state == GameState._Pause)
		{
			bgmSource.volume = music.value;
			effectSource.volume = effects.value;
			// A slider at zero is not saved, so muting keeps the last audible level in PlayerPrefs
			// for the next launch.
			if (effects.value > 0.0001f)
			{
				PlayerPrefs.SetFloat("effVolume", effects.value);
			}
			if (music.value > 0.0001f)
			{
				PlayerPrefs.SetFloat("bgmVolume", music.value);
			}
		}
		if (state == GameState._Playing)
		{
			UpdateTimeDisplay();
			// Each section is 20 units long. For a 5-section level, z = 50 gives 50 / 100 = 0.5.
			progress.fillAmount = (player.position.z) / (curLvData.Lenth * 20);
			if (dropTimeCount > dropInterval)
			{
				dropTimeCount -= dropInterval;
				// Child 0 of raceTrack is the "bases" holder, in spawn order, so its first child
				// is the oldest remaining floor row.
				if (raceTrack.GetChild(0).childCount > 0)
				{
					raceTrack.GetChild(0).GetChild(0).GetComponent<FloorScript>().DropDown();
				}
			}
		}
		if (bFadeout)
		{
			fadeCount += Time.deltaTime;
			// The amount subtracted is the current volume times fadeCount. Once fadeCount reaches
			// 1, a single frame removes the whole volume.
			bgmSource.volume -= bgmSource.volume / 1 * fadeCount;
		}
		else
		{
			if (bFadein)
			{
				fadeCount += Time.deltaTime;
				// The volume rises linearly from 0 to the music slider value over the one second
				// that BgmFadeIn keeps bFadein set.
				bgmSource.volume = music.value / 1 * fadeCount;
			}
		}
	}

	/// <summary>
	/// Runs each playing frame. It advances the drop timer, stops time for tutorial pop-ups on the
	/// first three levels, and turns new whole-unit z progress into clock text, new sections and
	/// turn markers.
	/// </summary>
	private void UpdateTimeDisplay()
	{

		// The drop timer pauses while the player is in the _Trans state, so floors do not fall
		// during that phase.
		if (player.GetComponent<PlayerScript>().state != PlayerScript.PlayerState._Trans)
		{
			dropTimeCount += Time.deltaTime;
		}
		if (curLv < 3)
		{
			// timeCountBase still holds last frame's z. The check fires within 0.5 units of the
			// trigger point, and only when the "intro" pref holds the value expected for that
			// level. Time.timeScale = 0 freezes play until the intro UI resumes it.
			if (Math.Abs(timeCountBase - 5) < 0.5 && PlayerPrefs.GetInt("intro") == 0 && curLv == 0)
			{
				uiIntro.SetActive(true);
				uiIntro.GetComponent<IntroScript>().finger.SetActive(true);
				Time.timeScale = 0;
			}
			else
			{
				if (Math.Abs(timeCountBase - 20) < 0.5 && PlayerPrefs.GetInt("intro") == 1 && curLv == 1)
				{
					uiIntro.SetActive(true);
					Time.timeScale = 0;
				}
				else
				{
					if (Math.Abs(timeCountBase - 5) < 0.5 && PlayerPrefs.GetInt("intro") == 8 && curLv == 2)
					{
						uiIntro.SetActive(true);
						Time.timeScale = 0;
					}
				}
			}
		}
		timeCountBase = player.position.z;
		if ((int)timeCountBase > timeCount)
		{
			timeCount = (int)timeCountBase;
			clock_new.text = timeCount.ToString();
			// Fires at z 10, 30, 50 and so on, halfway through each section, so the next section
			// is added well before the player reaches it.
			if (timeCount % 20 == 10)
			{
				SetNextTrack();
			}
			// With rotChangeRate 20, reaching z 20 gives turnCount 1 (odd), so a Turn_CW marker
			// goes to z 20. Reaching z 40 gives turnCount 2, which places Turn_CCW. This matches
			// the direction OnGamingTouch uses in each segment.
			if (timeCount / rotChangeRate > turnCount)
			{
				turnCount = timeCount / rotChangeRate;
				if (turnCount % 2 == 0)
				{
					GameObject go = Instantiate<GameObject>(Resources.Load<GameObject>("Turn_CCW"), testbin.transform);
					go.transform.position = new Vector3(0, 0, timeCount);
				}
				else
				{
					GameObject go = Instantiate<GameObject>(Resources.Load<GameObject>("Turn_CW"), testbin.transform);
					go.transform.position = new Vector3(0, 0, timeCount);
				}
			}
		}
	}

	/// <summary>
	/// Puts the game on the title screen: it sets camera speed from the player's normal speed,
	/// restores unlocked and equipped skins, and starts ad loading.
	/// </summary>
	private void Initialize()
	{
		state = GameState._Preparing;
		cameraSpeed = player.GetComponent<PlayerScript>().speed_normal;
		InitOwnedSkins();
		InitUsingSkin();
		SetGObyState();
		CreateUnionAds();
	}

	/// <summary>
	/// Both ad callbacks are cleared, so a reward step from an earlier session cannot fire on the
	/// next close.
	/// </summary>
	public void CreateUnionAds()
	{
		exampleAD.LoadRewardAd_coin();
		OnVaClose = null;
		exampleAD.LoadInterAd();
		OnIaDismiss = null;
	}

	public void InitOwnedSkins()
	{
		List<JsonWorker.ModelData> list = JsonWorker.GetModelsUnlocked();
		for (int i = 0; i < list.Count; i++)
		{
			cs.UnlockModelSimple(list[i]);
		}
	}

	/// <summary>
	/// Restores the equipped model from "mdset" and "mdid". When both are 0 the default model stays
	/// as it is. Otherwise the banner and choose slots are shifted by the saved index, measured
	/// from 0.
	/// </summary>
	private void InitUsingSkin()
	{
		int set = PlayerPrefs.GetInt("mdset", 0);
		int id = PlayerPrefs.GetInt("mdid", 0);
		cs.mdUsing_id = id;
		cs.mdUsing_set = set;
		if (set != 0 || id != 0)
		{
			if (set != 0)
			{
				bs.deltaIndex = set;
				bs.SetSlotsByDeltaIndex();
			}
			if (id != 0)
			{
				cs.deltaIndex = id;
				cs.SetSlotsByDeltaIndex();
			}
			cs.AddMdByNum();
			// Replaces the player's current model, the first grandchild, with the prefab that the
			// choose script now has at modNum[2].
			Destroy(player.GetChild(0).GetChild(0).gameObject);
			Instantiate(cs.playerModels[cs.modNum[2]], player.GetChild(0));
			bs.SetCustoms(set);
		}
	}

	/// <summary>
	/// On the same calendar day it reloads the daily counters and greys out the buttons whose limit
	/// of 5 is reached. On a new day it saves today's date and zeroes every counter, opening the
	/// sign-in panel when the level index is above 2 and fewer than 7 days are signed.
	/// </summary>
	private void UpdateSignData()
	{
		if (IsOneDay(signData, DateTime.Today))
		{
			watchCountToday = PlayerPrefs.GetInt("wctoday");
			drawModule.drawTimesToday = PlayerPrefs.GetInt("dttoday");
			// One below drawTimesToday, so OnMenuDrawClick sees a change and generates fresh draw
			// data on the first open.
			lastDraw = drawModule.drawTimesToday - 1;
			presCountToday = PlayerPrefs.GetInt("prtoday");
			if (watchCountToday == 5)
			{
				menuVideoImg.color = new Color(0.3019608f, 0.3019608f, 0.3019608f);
			}
			if (drawModule.drawTimesToday == 5)
			{
				menuDrawImg.color = new Color(0.3019608f, 0.3019608f, 0.3019608f);
			}
			if (presCountToday == 5)
			{
				presCountdownTxt_sum.transform.parent.GetComponent<Button>().interactable = false;
				presCountdownTxt_menu.transform.parent.GetComponent<Button>().interactable = false;
			}
		}
		else
		{
			if (curLv > 2 && signNum < 7)
			{
				signmodule.gameObject.SetActive(true);
				signmodule.SignNew();
			}
			signData = DateTime.Today;
			PlayerPrefs.SetString("signData", signData.ToString());
			watchCountToday = 0;
			PlayerPrefs.SetInt("wctoday", 0);
			drawModule.drawTimesToday = 0;
			PlayerPrefs.SetInt("dttoday", 0);
			lastDraw = drawModule.drawTimesToday - 1;
			presCountToday = 0;
			PlayerPrefs.SetInt("prtoday", 0);
		}
	}

	/// <summary>
	/// Starts the current level from the beginning. It clears the track, recreates the "bases" and
	/// "trigs" holders as children 0 and 1, resets the counters, and places the first one or two
	/// sections. It then resets the player and camera.
	/// </summary>
	private void ResetData()
	{
		int childcount = raceTrack.childCount;
		// DestroyImmediate is needed here. The new holders must become children 0 and 1 at once,
		// and a deferred Destroy would leave the old children ahead of them.
		for (int i = 0; i < childcount; i++)
		{
			DestroyImmediate(raceTrack.GetChild(0).gameObject);
		}

		GameObject bases = new GameObject("bases");
		bases.transform.parent = raceTrack;
		bases.transform.localPosition = Vector3.zero;
		bases.transform.localRotation = Quaternion.identity;

		GameObject trigs = new GameObject("trigs");
		trigs.transform.parent = raceTrack;
		trigs.transform.localPosition = Vector3.zero;
		trigs.transform.localRotation = Quaternion.identity;
		timeCount = 0;
		timeCountBase = 0;
		dropTimeCount = 0;
		turnCount = 0;

		trackLocation = 0;
		raceTrack.rotation = Quaternion.identity;
		// Set to 3 so that a CCW step wraps to 0 and a CW step plays clip 4 (see OnGamingTouch).
		rotateIndex = 3;

		rotCount = 0;
		rotTxt.text = rotCount.ToString();
		retryCount = 0;
		sumDouble.GetComponent<Button>().interactable = true;

		curTrack = 0;
		// curLvData must be loaded before the section array is sized from its Lenth.
		LoadLevel(curLv);
		curLvTrackIndex = new int[curLvData.Lenth];
		SetRandTrack_new(curLvData.LvData[curTrack]);
		// Places section 1 at z 20. The call raises curTrack to 1; a single-section level instead
		// gets its last floor tagged "over".
		if (curLvData.Lenth > 1)
		{
			SetNextTrack();
		}

		player.GetComponent<PlayerScript>().Reset();

		curCRindex = 0;
		curCR = cameraRotations[curCRindex];
		Camera.main.transform.rotation = curCR;
		// The camera is placed behind the player at the distance measured in Awake, and its
		// Rigidbody carries it forward along z at the player's normal speed.
		Camera.main.transform.position = player.position - Camera.main.transform.forward * cameraDistance;
		Camera.main.transform.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, cameraSpeed);
	}

	/// <summary>
	/// Picks a random track of the given difficulty, records the choice in curLvTrackIndex and
	/// places it at the next 20-unit slot. It then moves the floors into "bases" and the trigger
	/// into "trigs", which leaves an empty track holder behind.
	/// </summary>
	public void SetRandTrack_new(int diff)
	{
		List<JsonWorker.TrackData> curDifficList = JsonWorker.GetTracks(diff);
		int rand = UnityEngine.Random.Range(0, curDifficList.Count);
		Transform track = CreateTrack(curDifficList[rand]);
		track.SetParent(raceTrack);
		curLvTrackIndex[trackLocation] = rand;
		// The section is placed at the current slot, and trackLocation advances for the next call.
		// For example, slot 2 is placed at z 40.
		track.position = new Vector3(0, 0, 20 * trackLocation++);
		track.localRotation = Quaternion.identity;
		int c = track.childCount;
		// Reparenting removes a child from the track, so taking child 0 each time walks through
		// every floor row in order. The last remaining child is the trigger added by CreateTrack.
		for (int i = 0; i < c - 1; i++)
		{
			track.GetChild(0).parent = raceTrack.GetChild(0);
		}
		track.GetChild(0).parent = raceTrack.GetChild(1);
	}

	/// <summary>
	/// Rebuilds the track around the player's death z for a revive. It reuses the layouts from
	/// curLvTrackIndex, so the section data is the same, while random walls, treasures and traps
	/// are rolled again.
	/// </summary>
	public void SetFixedTrack()
	{
		int diePos = (int)player.GetComponent<PlayerScript>().diePosZ;
		UnityEngine.Debug.Log(diePos);
		// Dying within 3 units after a section boundary also restores the end of the previous
		// section. For example, diePos 41 rebuilds section 1 at z 20, while 43 does not.
		if (diePos >= 20 && diePos % 20 < 3)
		{
			List<JsonWorker.TrackData> lastDifficList = JsonWorker.GetTracks(JsonWorker.levels[curLv].LvData[diePos / 20 - 1]);
			Transform lastTrack = CreateTrack(lastDifficList[curLvTrackIndex[diePos / 20 - 1]]);
			lastTrack.SetParent(raceTrack);
			lastTrack.position = new Vector3(0, 0, 20 * (diePos / 20 - 1));
			lastTrack.localRotation = Quaternion.identity;

			// Destroy is deferred until the end of the frame, so GetChild(i) still finds rows 0 to
			// 14 here. Only the last five rows and the trigger of that section stay in the scene.
			for (int i = 0; i < 15; i++)
			{
				Destroy(lastTrack.GetChild(i).gameObject);
			}
			int c = lastTrack.childCount;
			for (int i = 0; i < c - 1; i++)
			{
				lastTrack.GetChild(0).parent = raceTrack.GetChild(0);
			}
			lastTrack.GetChild(0).parent = raceTrack.GetChild(1);
		}

		curTrack = diePos / 20;
		List<JsonWorker.TrackData> curDifficList = JsonWorker.GetTracks(JsonWorker.levels[curLv].LvData[diePos / 20]);
		Transform currTrack = CreateTrack(curDifficList[curLvTrackIndex[diePos / 20]]);
		currTrack.SetParent(raceTrack);
		currTrack.position = new Vector3(0, 0, 20 * (diePos / 20));
		currTrack.localRotation = Quaternion.identity;
		Transform floor;
		trackLocation = diePos / 20 + 1;
		// Clears obstacles near the respawn point: rows from one before to seven after the death
		// row, within this section. For diePos 41, rows 0 to 8 of section 2 lose the first object
		// in each of their four side slots.
		for (int i = diePos % 20 - 1; i < diePos % 20 + 8; i++)
		{
			// Keeps i inside the floor rows; the last child is the trigger and has no side slots.
			if (i > -1 && i < currTrack.childCount - 1)
			{
				floor = currTrack.GetChild(i);
				for (int j = 0; j < 4; j++)
				{
					if (floor.GetChild(j).childCount > 0)
					{
						Destroy(floor.GetChild(j).GetChild(0).gameObject);
					}
				}
			}
		}
		// If this section is the last one in the level, its final floor row is tagged "over".
		if (diePos / 20 + 1 == curLvData.LvData.Length)
		{
			currTrack.GetChild(currTrack.childCount - 2).tag = "over";
		}
		int count = currTrack.childCount;
		for (int i = 0; i < count - 1; i++)
		{
			currTrack.GetChild(0).parent = raceTrack.GetChild(0);
		}
		currTrack.GetChild(0).parent = raceTrack.GetChild(1);
		if (diePos / 20 + 1 < curLvData.LvData.Length)
		{
			curTrack = diePos / 20 + 1;
			List<JsonWorker.TrackData> nextDifficList = JsonWorker.GetTracks(JsonWorker.levels[curLv].LvData[diePos / 20 + 1]);
			Transform nextTrack = CreateTrack(nextDifficList[curLvTrackIndex[diePos / 20 + 1]]);
			nextTrack.SetParent(raceTrack);
			nextTrack.position = new Vector3(0, 0, 20 * (diePos / 20 + 1));
			nextTrack.localRotation = Quaternion.identity;
			trackLocation = diePos / 20 + 2;
			if (diePos / 20 + 2 == curLvData.LvData.Length)
			{
				nextTrack.GetChild(nextTrack.childCount - 2).tag = "over";
			}
			// A death in the last three rows also clears rows 0 to 4 of the next section, since
			// the cleared band above cannot reach past row 19.
			if (diePos % 20 > 16)
			{
				for (int i = 0; i < 5; i++)
				{
					floor = nextTrack.GetChild(i);
					for (int j = 0; j < 4; j++)
					{
						if (floor.GetChild(j).childCount > 0)
						{
							Destroy(floor.GetChild(j).GetChild(0).gameObject);
						}
					}
				}
			}
			count = nextTrack.childCount;
			for (int i = 0; i < count - 1; i++)
			{
				nextTrack.GetChild(0).parent = raceTrack.GetChild(0);
			}
			nextTrack.GetChild(0).parent = raceTrack.GetChild(1);
		}
	}

	/// <summary>
	/// Builds one 20-row section from TrackData. Tracks holds 5 values per row: entries 0 to 3 set
	/// what stands on each of the four sides, and a positive entry 4 makes every side a trick wall
	/// with that count. The trigger is added last, so it is always the last child.
	/// </summary>
	private Transform CreateTrack(JsonWorker.TrackData data)
	{
		GameObject go = new GameObject("track" + data.Difficulty);
		for (int i = 0; i < 20; i++)
		{
			// The row is created at z = i and then moved with its parent. zPos keeps the row index
			// within the section.
			Transform floor = Instantiate(trackElement[0], new Vector3(0, 0, i), Quaternion.identity, go.transform);
			floor.GetComponent<FloorScript>().zPos = i;
			if (data.Tracks[i * 5 + 4] > 0)
			{
				for (int j = 0; j < 4; j++)
				{
					WallScript script = Instantiate<Transform>(walls[UnityEngine.Random.Range(0, walls.Length)], floor.GetChild(j)).gameObject.GetComponent<WallScript>();
					script.type = WallScript.WallType._Trick;
					script.trickNum = data.Tracks[i * 5 + 4];
					script.showTrickNum = Instantiate<GameObject>(Resources.Load<GameObject>("ShowTrickNum"), floor.GetChild(j));
					script.showTrickNum.transform.Translate(0, 4, 0, Space.Self);
					script.showTrickNum.transform.localScale = new Vector3(0.4f, 0.4f, 1);
					// numberSp is indexed by the trick count, so every count in the data must be a
					// valid index into it.
					script.showTrickNum.GetComponent<SpriteRenderer>().sprite = numberSp[script.trickNum];
					script.showTrickNum.SetActive(false);
				}
			}
			else
			{
				for (int j = 0; j < 4; j++)
				{
					// Value 1 places a treasure 20% of the time and trackElement[1] otherwise.
					// Value 2 places a random wall, 3 a door, and 4 a trap, but traps appear only
					// from level index 2. Any other value leaves the side empty.
					if (data.Tracks[i * 5 + j] == 1)
					{
						if (UnityEngine.Random.Range(0, 100) < 20)
						{
							Transform tresure = Instantiate(trackElement[5], floor.GetChild(j));
							tresure.GetComponent<Tresure>().SetBase(floor);
							tresure.GetComponent<Animation>().wrapMode = WrapMode.PingPong;
						}
						else
						{
							Instantiate(trackElement[1], floor.GetChild(j));
						}
					}
					else
					{
						if (data.Tracks[i * 5 + j] == 2)
						{
							Instantiate(walls[UnityEngine.Random.Range(0, walls.Length)], floor.GetChild(j));
						}
						else
						{
							if (data.Tracks[i * 5 + j] == 3)
							{
								Transform door = Instantiate(trackElement[3], floor.GetChild(j));
								door.GetComponent<DoorScript>().SetBase(floor);
							}
							else
							{
								if (data.Tracks[i * 5 + j] == 4 && curLv >= 2)
								{
									Transform trap = Instantiate(trackElement[4], floor.GetChild(j));
									// On rows with a trap, floor child 4 is hidden and child 6 is
									// shown if present.
									floor.GetChild(4).gameObject.SetActive(false);
									if (floor.childCount > 6)
									{
										floor.GetChild(6).gameObject.SetActive(true);
									}
									TrapScript script = trap.GetComponent<TrapScript>();
									// Trap type from one roll of 0 to 99: 10% forward, 10%
									// backward, then 20% each for dead, freeze, mist and speed.
									int rand = UnityEngine.Random.Range(0, 100);
									if (rand < 10)
									{
										script.type = TrapScript.TrapType._Forward;
									}
									else
									{
										if (rand < 20)
										{
											script.type = TrapScript.TrapType._Backward;
										}
										else
										{
											if (rand < 40)
											{
												script.type = TrapScript.TrapType._Dead;
											}
											else
											{
												if (rand < 60)
												{
													script.type = TrapScript.TrapType._Freeze;
												}
												else
												{
													if (rand < 80)
													{
														script.type = TrapScript.TrapType._Mist;
													}
													else
													{
														script.type = TrapScript.TrapType._Speed;
													}
												}
											}
										}
									}
									script.SetMatByType();
								}
							}
						}
					}
				}
			}
		}

		// The trigger is placed at z 9, the middle of the section. Because it is created last, the
		// reparenting loops can send it to "trigs".
		Instantiate(trackTrigger, new Vector3(0, 0, 9), Quaternion.identity, go.transform);

		return go.transform;
	}

	private void LoadLevel(int id)
	{
		// Levels are looked up by a 1-based id, so level index 0 loads id 1.
		curLvData = JsonWorker.GetLevelByID(id + 1);
	}

	/// <summary>
	/// Adds the next section of the level. Once the level's sections run out, it tags the newest
	/// floor row "over" instead.
	/// </summary>
	public void SetNextTrack()
	{
		curTrack++;
		if (curTrack < curLvData.LvData.Length)
		{
			SetRandTrack_new(curLvData.LvData[curTrack]);
		}
		else
		{
			raceTrack.GetChild(0).GetChild(raceTrack.GetChild(0).childCount - 1).tag = "over";
		}
	}

	/// <summary>
	/// Applies the current state to the scene by switching panels, lights, track visibility, music
	/// and time scale. _Setting and _Pause only open their own panels on top of what is already
	/// shown.
	/// </summary>
	public void SetGObyState()
	{
		switch (state)
		{
			case GameState._Preparing:
				Time.timeScale = 1;
				chooseLight.gameObject.SetActive(false);
				gamelight.gameObject.SetActive(true);
				gamelight.intensity = 0.8f;
				RenderSettings.ambientLight = new Color(0.6627451f, 0.6627451f, 0.7490196f);
				raceTrack.gameObject.SetActive(false);
				player.gameObject.SetActive(false);
				choosingBar.gameObject.SetActive(false);
				choosingBan.gameObject.SetActive(false);
				uiTitle.SetActive(true);
				uiPlay.SetActive(false);
				uiChoosing.SetActive(false);
				uiSetting.SetActive(false);
				uiDying.SetActive(false);
				uiIntro.SetActive(false);
				uiSettingNew.SetActive(false);
				// bFirstSign is consumed here, so the sign-in panel opens at most once per set of
				// the flag.
				if (bFirstSign)
                {
					bFirstSign = false;
					signmodule.gameObject.SetActive(true);
					signmodule.SignNew();
				}
				// NewSkinHint stores the index of the first model that can now be unlocked, or -1.
				// OnChooseClick later reads that index to scroll to it.
				if (NewSkinHint(out newskinNum))
				{
					titleNew.SetActive(true);
				}
				else
				{
					titleNew.SetActive(false);
				}
				// The menu music restarts only when another clip is loaded, so coming back from
				// settings does not restart it.
				if (bgmSource.clip != menuBgm)
				{
					bgmSource.clip = menuBgm;
					bgmSource.volume = music.value;
					bgmSource.Play();
				}
				HideTestbin();
				StopFireworksNew();
				break;
			case GameState._DyingPre:
				uiTitle.SetActive(false);
				uiPlay.SetActive(false);
				uiChoosing.SetActive(false);
				uiSetting.SetActive(false);
				uiDying.SetActive(false);
				uiIntro.SetActive(false);
				uiDyingPre.SetActive(true);
				// With bShowReju the revive button uses an item; otherwise it offers the video
				// revive with a countdown. The button's click callback is rebound to match its
				// label.
				if (bShowReju)
				{
					dieReju.SetActive(true);
					dieWatch.SetActive(false);
					dieCountdown.SetActive(false);
					dieSkip.SetActive(false);
					rejuBtnTxt.text = "道具复活";
					dieWatch.GetComponent<watchVideoScript>().OnClickReju = OnItemRejuClick;
				}
				else
				{
					dieReju.SetActive(false);
					dieWatch.SetActive(true);
					dieCountdown.SetActive(true);
					dieSkip.SetActive(false);
					rejuBtnTxt.text = "免费复活";
					dieWatch.GetComponent<watchVideoScript>().OnClickReju = OnRetryClick;
				}
				break;
			case GameState._Dying:
				uiTitle.SetActive(false);
				uiPlay.SetActive(false);
				uiChoosing.SetActive(false);
				uiSetting.SetActive(false);
				uiDying.SetActive(true);
				uiIntro.SetActive(false);
				uiDyingPre.SetActive(false);
				winWin.SetActive(false);
				winNext.SetActive(false);
				dieLost.SetActive(true);
				dieRecover.SetActive(true);
				// The base score is paid in coins as soon as the result screen opens. A later
				// video adds the same amount again, doubling the total.
				GetCoins(CalculateScore());
				break;
			case GameState._Wining:
				uiTitle.SetActive(false);
				uiPlay.SetActive(false);
				uiChoosing.SetActive(false);
				uiSetting.SetActive(false);
				uiDying.SetActive(true);
				uiIntro.SetActive(false);
				winWin.SetActive(true);
				winNext.SetActive(true);
				dieLost.SetActive(false);
				dieRecover.SetActive(false);
				GetCoins(CalculateScore());
				PlayFireworksNew();
				break;
			case GameState._Playing:
				uiPlay.SetActive(true);
				uiChoosing.SetActive(false);
				uiSetting.SetActive(false);
				uiDying.SetActive(false);
				uiTitle.SetActive(false);
				uiIntro.SetActive(false);
				uiSettingNew.SetActive(false);
				uiDyingPre.SetActive(false);
				raceTrack.gameObject.SetActive(true);
				player.gameObject.SetActive(true);
				choosingBar.gameObject.SetActive(false);
				choosingBan.gameObject.SetActive(false);
				// timeScale is reset here because the pause and tutorial paths leave it at 0.
				Time.timeScale = 1;
				coinTxt.text = coinNum.ToString();
				clock_new.text = timeCount.ToString();
				levelTxt.text = "Level " + (curLv + 1);
				bgmSource.clip = themeBgms[curTheme];
				bgmSource.volume = music.value;
				bgmSource.Play();
				StopFireworksNew();
				break;
			case GameState._Choosing:
				uiTitle.SetActive(false);
				uiPlay.SetActive(false);
				uiChoosing.SetActive(true);
				uiSetting.SetActive(false);
				uiDying.SetActive(false);
				uiIntro.SetActive(false);
				chooseLight.gameObject.SetActive(true);
				gamelight.gameObject.SetActive(true);
				gamelight.intensity = 1.4f;
				RenderSettings.ambientLight = new Color(0.05490196f, 0.05490196f, 0.06274510f);
				raceTrack.gameObject.SetActive(false);
				player.gameObject.SetActive(false);
				choosingBar.gameObject.SetActive(true);
				choosingBan.gameObject.SetActive(true);
				break;
			case GameState._Setting:
				uiSetting.SetActive(true);
				break;
			case GameState._Pause:
				Time.timeScale = 0;
				uiSettingNew.SetActive(true);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Rotates the floor one step on a tap, and counts down active trick walls. Taps are ignored
	/// unless the player is in the _Normal or _Stop state, carries none of the freeze, frame or
	/// burning buffs, and no floor rotation is already playing.
	/// </summary>
	public void OnGamingTouch()
	{
		if ((player.GetComponent<PlayerScript>().state != PlayerScript.PlayerState._Normal) && (player.GetComponent<PlayerScript>().state != PlayerScript.PlayerState._Stop))
		{
			return;
		}
		if ((player.GetComponent<PlayerScript>().buffState & PlayerScript.PlayerBuffState._Freeze) != 0 || (player.GetComponent<PlayerScript>().buffState & PlayerScript.PlayerBuffState._Frame) != 0 || (player.GetComponent<PlayerScript>().buffState & PlayerScript.PlayerBuffState._Burning) != 0)
		{
			return;
		}
		if (floorAnim.isPlaying)
		{
			return;
		}
		PlayRotateAu();
		rotCount++;
		rotTxt.text = rotCount.ToString();
		if (player.GetComponent<PlayerScript>().bStartPlayTrick)
		{
			List<WallScript> tnw = player.GetComponent<PlayerScript>().trickNumWalls;
			for (int i = 0; i < tnw.Count; i++)
			{
				// Each tap lowers the count on every active trick wall and updates its number
				// sprite.
				int trickNum = --tnw[i].trickNum;
				tnw[i].showTrickNum.GetComponent<SpriteRenderer>().sprite = numberSp[trickNum];
				if (trickNum == 0)
				{
					// Reaching zero shrinks the first four trick walls and ends the trick. This
					// relies on the list holding at least four entries, one per side, as
					// CreateTrack builds them.
					for (int j = 0; j < 4; j++)
					{
						WallScript elem = player.GetComponent<PlayerScript>().trickNumWalls[j];
						Destroy(elem.showTrickNum);
						elem.PlayShrink();
					}
					player.GetComponent<PlayerScript>().bStartPlayTrick = false;
					break;
				}
			}
		}
		// The same segment parity that places the turn markers picks the direction. CCW steps
		// rotateIndex up; from 3 it becomes 0 and plays "rotateCCW1".
		if (timeCount / rotChangeRate % 2 == 0)
		{
			rotateIndex++;
			rotateIndex %= 4;
			floorAnim.Play("rotateCCW" + (rotateIndex + 1));
		}
		else
		{
			// The CW clip is chosen before the step. Adding 3 mod 4 then lowers the index by one,
			// so from 3 it plays "rotateCW4" and leaves 2.
			floorAnim.Play("rotateCW" + (rotateIndex + 1));
			rotateIndex += 3;
			rotateIndex %= 4;
		}
	}

	/// <summary>
	/// ResetData must run before SetGObyState, because the play branch shows raceTrack and reads
	/// timeCount.
	/// </summary>
	public void OnBeginClick()
	{
		PlayButtonAu();
		state = GameState._Playing;
		ResetData();
		SetGObyState();
	}

	public void OnChooseClick(Transform btn)
	{
		PlayButtonAu();
		StartCoroutine(ButtonEffect(btn));
		state = GameState._Choosing;
		Camera.main.transform.position = new Vector3(10.77f, 8.37f, -7.34f);
		Camera.main.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Camera.main.transform.eulerAngles = new Vector3(30, -55, 0);
		// If a skin is ready to unlock, the banner and model slots scroll by the difference from
		// their current index. For example, a target set of 3 from index 1 gives a delta of 2.
		if (newskinNum != -1)
		{
			int set = JsonWorker.models[newskinNum].Sets;
			int id = JsonWorker.models[newskinNum].Id;
			int setind = bs.bannerNum[2];
			int idind = cs.modNum[2];
			if (set != setind || id != idind)
			{
				if (set != setind)
				{
					bs.deltaIndex = set - setind;
					bs.SetSlotsByDeltaIndex();
				}
				if (id != idind)
				{
					cs.deltaIndex = id - idind;
					cs.SetSlotsByDeltaIndex();
				}
				cs.AddMdByNum();
			}
		}
		SetGObyState();
	}

	public void OnSettingClick()
	{
		PlayButtonAu();
		state = GameState._Setting;
		SetGObyState();
	}

	public void OnPauseClick(Transform btn)
	{
		PlayButtonAu();
		StartCoroutine(ButtonEffect(btn));
		bgmSource.Pause();
		state = GameState._Pause;
		SetGObyState();
	}

	public void OnContinueClick()
	{
		PlayButtonAu();
		bgmSource.UnPause();
		state = GameState._Playing;
		SetGObyState();
	}

	public void OnExitClick()
	{
		PlayButtonAu();
		Process.GetCurrentProcess().Kill();
	}

	/// <summary>
	/// Leaving from pause also clears the player's buffs and equipment before returning to the
	/// title.
	/// </summary>
	public void OnBackClickSimple()
	{
		PlayButtonAu();
		if (state == GameState._Pause)
        {
			PlayerScript ps = player.GetComponent<PlayerScript>();
			ps.CleanBuff();
			ps.ResetEquipment();
		}
		BackToMenu();
	}

	/// <summary>
	/// When an interstitial is loaded, a win always shows it, and a death shows it on every second
	/// death. The return to the menu is stored in OnIaDismiss instead of being called. If neither
	/// _Wining nor _Dying is set, nothing happens.
	/// </summary>
	public void OnBackClick()
	{
		PlayButtonAu();
		if (iaLoaded)
		{
			if (state == GameState._Wining)
			{
				dieCount = 0;
				exampleAD.ShowInterAd();
				OnIaDismiss = BackToMenu;
			}
			else
			{
				if (state == GameState._Dying)
				{
					dieCount++;
					if (dieCount > 1)
					{
						dieCount = 0;
						exampleAD.ShowInterAd();
						OnIaDismiss = BackToMenu;
					}
					else
					{
						BackToMenu();
					}
				}
			}
		}
		else
		{
			BackToMenu();
		}
	}

	/// <summary>
	/// Returns to the title and resets the ad state, disposing the interstitial and loading a new
	/// one.
	/// </summary>
	public void BackToMenu()
	{
		state = GameState._Preparing;
		SetGObyState();
		player.GetComponent<PlayerScript>().anim.wrapMode = WrapMode.Default;
		bIaPlayedonNothing = false;
		exampleAD.DisposeInter();
		iaLoaded = false;
		exampleAD.LoadInterAd();
	}

	public void OnTouchBlank()
	{
		if (state == GameState._Setting)
		{
			state = GameState._Preparing;
			SetGObyState();
		}
	}

	/// <summary>
	/// Toggles sound effects between silent and full. Both effect sources are set directly because
	/// Update copies the slider to effectSource only on settings screens.
	/// </summary>
	public void OnEffectMute(Transform btn)
	{
		StartCoroutine(ButtonEffect(btn));
		if (effects.value > 0)
		{
			effects.value = 0;
			effectSource.volume = 0;
			coineffSource.volume = 0;
			settsound.text = "Off";
		}
		else
		{
			effects.value = 1;
			effectSource.volume = 1;
			coineffSource.volume = 1;
			settsound.text = "On";
		}
	}

	/// <summary>
	/// Unmuting restores music at 0.5, not at the last saved volume.
	/// </summary>
	public void OnMusicMute(Transform btn)
	{
		StartCoroutine(ButtonEffect(btn));
		if (music.value > 0)
		{
			music.value = 0;
			bgmSource.volume = 0;
			settmusic.text = "Off";
		}
		else
		{
			music.value = 0.5f;
			bgmSource.volume = 0.5f;
			settmusic.text = "On";
		}
	}

	public void OnSettLanClick(Transform btn)
	{
		StartCoroutine(ButtonEffect(btn));
		settLan.SetActive(true);
	}

	public void OnSettLanChineseClick()
	{
		// Sets the language and relocalizes everything, including the settings label, then closes
		// the language picker.
		LocalizationManager.lan = LocalizationManager.Language.cn;
		LocalizationManager.GetInstance.DoLocalization();
		settlan.GetComponent<IntroText>().LocalizeText();
		settLan.SetActive(false);
	}

	public void OnSettLanEnglishClick()
	{
		LocalizationManager.lan = LocalizationManager.Language.en;
		LocalizationManager.GetInstance.DoLocalization();
		settlan.GetComponent<IntroText>().LocalizeText();
		settLan.SetActive(false);
	}

	public void OnSettLanBlankClick()
	{
		settLan.SetActive(false);
	}

	/// <summary>
	/// Without a cached video, the tap only asks for one to load; the player must tap again.
	/// </summary>
	public void OnDoubleClick()
	{
		PlayButtonAu();
		if (vaCached)
		{
			OnVaClose = null;
			OnVaClose += GetDouble;
			exampleAD.ShowRewardAd_coin();
		}
		else
		{
			exampleAD.LoadRewardAd_coin();
		}
	}

	private void GetDouble()
	{
		watchCountTotal++;
		PlayerPrefs.SetInt("wctotal", watchCountTotal);

		// CalculateScore is called again for the same run, so the second GetCoins matches what the
		// result screen paid. The label shows the doubled total.
		int baseSco = CalculateScore();
		GetCoins(baseSco);
		score_new.text = (baseSco * 2).ToString();

		exampleAD.DisposeReward();
		vaCached = false;
		exampleAD.LoadRewardAd_coin();
		sumDouble.GetComponent<Button>().interactable = false;
	}

	/// <summary>
	/// The video revive is offered once per run and only with a video cached. GetRetry is stored to
	/// run when the video closes.
	/// </summary>
	public void OnRetryClick()
	{
		PlayButtonAu();
		if (retryCount < 1)
		{
			if (vaCached)
			{
				bRetryVideoPlaying = true;
				OnVaClose = null;
				OnVaClose += GetRetry;
				exampleAD.ShowRewardAd_coin();
			}
			else
			{
				exampleAD.LoadRewardAd_coin();
			}
		}
	}

	public void GetRetry()
	{
		bRetryVideoPlaying = false;
		retryCount++;

		watchCountTotal++;
		PlayerPrefs.SetInt("wctotal", watchCountTotal);
		exampleAD.DisposeReward();
		vaCached = false;
		exampleAD.LoadRewardAd_coin();

		RetryLevel();
	}

	/// <summary>
	/// Rebuilds the track around the death z and continues from there. As in ResetData, the holders
	/// are recreated first because SetFixedTrack reparents into children 0 and 1.
	/// </summary>
	public void RetryLevel()
	{
		int childcount = raceTrack.childCount;
		for (int i = 0; i < childcount; i++)
		{
			DestroyImmediate(raceTrack.GetChild(0).gameObject);
		}

		GameObject bases = new GameObject("bases");
		bases.transform.parent = raceTrack;
		bases.transform.localPosition = Vector3.zero;
		bases.transform.localRotation = Quaternion.identity;

		GameObject trigs = new GameObject("trigs");
		trigs.transform.parent = raceTrack;
		trigs.transform.localPosition = Vector3.zero;
		trigs.transform.localRotation = Quaternion.identity;

		SetFixedTrack();
		dropTimeCount = 0;

		timeCount = (int)player.GetComponent<PlayerScript>().diePosZ;
		// turnCount is set to the current segment, so UpdateTimeDisplay does not place a second
		// turn marker for the segment already reached.
		turnCount = timeCount / rotChangeRate;

		player.GetComponent<PlayerScript>().Reset();
		player.transform.position = new Vector3(0, 0.5f, timeCount);
		Camera.main.transform.position = cameraDiePos;
		Camera.main.transform.rotation = curCR;
		state = GameState._Playing;
		SetGObyState();
	}

	/// <summary>
	/// Uses the same interstitial rules as OnBackClick, with GotoNextLevel as the follow-up.
	/// </summary>
	public void OnNextLevelClick()
	{
		GC.Collect();
		PlayButtonAu();
		if (iaLoaded)
		{
			if (state == GameState._Wining)
			{
				dieCount = 0;
				exampleAD.ShowInterAd();
				OnIaDismiss = GotoNextLevel;
			}
			else
			{
				if (state == GameState._Dying)
				{
					dieCount++;
					if (dieCount > 1)
					{
						dieCount = 0;
						exampleAD.ShowInterAd();
						OnIaDismiss = GotoNextLevel;
					}
					else
					{
						GotoNextLevel();
					}
				}
			}
		}
		else
		{
			GotoNextLevel();
		}
	}

	/// <summary>
	/// Starts a run at whatever curLv holds now. This method does not change it.
	/// </summary>
	public void GotoNextLevel()
	{
		state = GameState._Playing;
		ResetData();
		SetGObyState();
		HideTestbin();
		player.GetComponent<PlayerScript>().anim.wrapMode = WrapMode.Default;
		bIaPlayedonNothing = false;
		exampleAD.DisposeInter();
		iaLoaded = false;
		exampleAD.LoadInterAd();
	}

	/// <summary>
	/// Limited to five rewarded videos a day. GetVideoCoin pays 50 coins and greys the icon at the
	/// fifth.
	/// </summary>
	public void OnMenuVideoClick(Transform btn)
    {
		StartCoroutine(ButtonEffect(btn));
		PlayButtonAu();
		if (watchCountToday < 5)
		{
			if (vaCached)
			{
				exampleAD.ShowRewardAd_coin();
				OnVaClose = null;
				OnVaClose += GetVideoCoin;
			}
		}
	}

	private void GetVideoCoin()
	{
		watchCountToday++;
		PlayerPrefs.SetInt("wctoday", watchCountToday);
		if (watchCountToday == 5)
		{
			menuVideoImg.color = new Color(0.3019608f, 0.3019608f, 0.3019608f);
		}

		watchCountTotal++;
		PlayerPrefs.SetInt("wctotal", watchCountTotal);
		GetCoins(50);
		exampleAD.DisposeReward();
		vaCached = false;
		exampleAD.LoadRewardAd_coin();
	}

	public void OnMenuNoAdsClick()
    {

    }

	/// <summary>
	/// New draw data is generated only when drawTimesToday has changed since the last build.
	/// Reopening the panel without drawing shows the same prizes.
	/// </summary>
	public void OnMenuDrawClick(Transform btn)
    {
		StartCoroutine(ButtonEffect(btn));
		if (drawModule.drawTimesToday < 5)
		{
			if (drawModule.drawTimesToday != lastDraw)
			{
				drawModule.RandData();
				drawModule.BuildGOByData();
				lastDraw = drawModule.drawTimesToday;
			}
			drawModule.panel.SetActive(true);
		}
	}

	/// <summary>
	/// Only state and the settings panel change here. OnTouchBlank later returns to _Preparing.
	/// </summary>
	public void OnMenuSettingClick(Transform btn)
    {
		StartCoroutine(ButtonEffect(btn));
		state = GameState._Setting;
		uiSetting.SetActive(true);
	}

	public void OnMenuShopClick(Transform btn)
    {
		StartCoroutine(ButtonEffect(btn));
		shop.ChooseTest();
		shop.ReFreshSlotShow();
		shop.gameObject.SetActive(true);
	}

	public void OnMenuInventroyClick(Transform btn)
    {
		StartCoroutine(ButtonEffect(btn));
		inventroy.ChooseTest();
		inventroy.ReFreshSlotShow();
		inventroy.gameObject.SetActive(true);
	}

	/// <summary>
	/// Starts the clip and leaves bFadein set for one second, while Update ramps the volume.
	/// </summary>
	public IEnumerator BgmFadeIn(AudioClip cl)
    {
		bgmSource.clip = cl;
		bgmSource.Play();

		fadeCount = 0;
		bFadein = true;

		yield return new WaitForSeconds(1);
		bFadein = false;
	}

	/// <summary>
	/// Fades out over one second, then fades the given clip in, starts it at once, or stops the
	/// music when no clip is given.
	/// </summary>
	public IEnumerator BgmFadeOut(AudioClip cl = null, bool fadein = true)
	{
		if (cl != null)
		{
			if (fadein)
			{
				fadeCount = 0;
				bFadeout = true;

				yield return new WaitForSeconds(1);
				bFadeout = false;
				StartCoroutine("BgmFadeIn", cl);
			}
			else
			{
				fadeCount = 0;
				bFadeout = true;

				yield return new WaitForSeconds(1);
				bFadeout = false;
				bgmSource.clip = cl;
				bgmSource.Play();
			}
		}
		else
		{
			fadeCount = 0;
			bFadeout = true;

			yield return new WaitForSeconds(1);
			bFadeout = false;
			bgmSource.Stop();
		}
	}

	/// <summary>
	/// Compares calendar dates only, so any two times on the same day match.
	/// </summary>
	private bool IsOneDay(DateTime t1, DateTime t2)
	{
		return ((t1.Year == t2.Year) && (t1.Month == t2.Month) && (t1.Day == t2.Day));
	}

	void OnApplicationQuit()
	{

	}

	public void PlayCoinAu()
	{
		coineffSource.clip = getCoin;
		coineffSource.Play();
	}

	public void PlayRotateAu()
	{
		effectSource.clip = clickRot;
		effectSource.Play();
	}

	public void PlayButtonAu()
	{
		effectSource.clip = clickBtn;
		effectSource.Play();
	}

	public void PlayVictoryAu()
	{
		effectSource.clip = victory;
		effectSource.Play();
	}

	public void PlayLoseAu()
	{
		effectSource.clip = lose;
		effectSource.Play();
	}

	public IEnumerator PlayFireworks()
    {
		fireworks[3].SetActive(true);

		yield return new WaitForSeconds(1);
		fireworks[3].SetActive(false);
	}

	private void PlayFireworksNew()
	{
		ps_fireworks.gameObject.SetActive(true);
		ps_fireworks.Play();
	}

	private void StopFireworksNew()
	{
		ps_fireworks.Stop();
		ps_fireworks.gameObject.SetActive(false);
	}

	/// <summary>
	/// Locks the draw button for 300 seconds, updating the text once a second. The button is
	/// enabled again only if the daily limit of 5 is not reached.
	/// </summary>
	public IEnumerator StartDrawCountdown()
	{
		drawCountdown = 300;
		SetCountdownTxt();
		drawCountdownTxt_draw.transform.parent.GetChild(0).GetComponent<Text>().color = Color.grey;
		drawModule.but.GetComponent<Button>().interactable = false;
		for (int i = 0; i < 300; i++)
		{
			yield return new WaitForSeconds(1);
			drawCountdown--;
			SetCountdownTxt();
		}
		drawCountdownTxt_menu.text = "";
		drawCountdownTxt_draw.text = "";
		drawCountdownTxt_draw.transform.parent.GetChild(0).GetComponent<Text>().color = Color.white;
		if (drawModule.drawTimesToday < 5)
		{
			drawModule.but.GetComponent<Button>().interactable = true;
		}
	}

	/// <summary>
	/// Formats minutes and two-digit seconds. For example, 300 gives "5:00" and 65 gives "1:05".
	/// </summary>
	public void SetCountdownTxt()
	{
		int minu = drawCountdown / 60;
		int seco = drawCountdown % 60;
		string txt = minu.ToString() + ':' + seco.ToString("d2");
		drawCountdownTxt_menu.text = txt;
		drawCountdownTxt_draw.text = txt;
	}

	/// <summary>
	/// The cooldown grows with each present claimed today: 60, 120, 180, 240, then 300 seconds. The
	/// counter is saved before the wait.
	/// </summary>
	public IEnumerator StartPresCountdown()
	{
		switch (presCountToday)
		{
			case 0:
				presCountdown = 60;
				break;
			case 1:
				presCountdown = 120;
				break;
			case 2:
				presCountdown = 180;
				break;
			case 3:
				presCountdown = 240;
				break;
			case 4:
				presCountdown = 300;
				break;
		}
		// StartCoroutine runs this up to the first yield, so OnPresClick reads the counter already
		// increased. The fifth present of the day reaches 5 and uses the second reward table.
		presCountToday++;
		PlayerPrefs.SetInt("prtoday", presCountToday);
		SetCountdownTxt_pres(presCountdown);
		presCountdownTxt_sum.transform.parent.GetComponent<Button>().interactable = false;
		presCountdownTxt_menu.transform.parent.GetComponent<Button>().interactable = false;
		for (int i = 1; i <= presCountdown; i++)
		{
			yield return new WaitForSeconds(1);
			SetCountdownTxt_pres(presCountdown - i);
		}
		presCountdownTxt_sum.text = "";
		presCountdownTxt_menu.text = "";
		// After the fifth present the buttons stay disabled until the next day's reset.
		if (presCountToday < 5)
		{
			presCountdownTxt_sum.transform.parent.GetComponent<Button>().interactable = true;
			presCountdownTxt_menu.transform.parent.GetComponent<Button>().interactable = true;
		}
	}

	public void SetCountdownTxt_pres(int num)
	{
		int minu = num / 60;
		int seco = num % 60;
		string txt = minu.ToString() + ':' + seco.ToString("d2");
		presCountdownTxt_menu.text = txt;
		presCountdownTxt_sum.text = txt;
	}

	/// <summary>
	/// Freezes time, sends a copy of the player model to bgCamera on layer 8, and hides the game,
	/// door and turn layers from the main camera. RotateToDisappear then animates the copy away.
	/// </summary>
	public void SetTransStageOn()
	{
		Time.timeScale = 0;
		Transform mod = Instantiate(player.GetChild(0));
		for (int i = 0; i < mod.GetChild(0).childCount; i++)
		{
			mod.GetChild(0).GetChild(i).gameObject.layer = 8;
		}
		mod.parent = bgCamera.transform;
		mod.localPosition = Vector3.zero;
		turnBG.SetActive(true);
		turnWP.SetActive(true);
		uiPlay.SetActive(false);
		// XOR hides these layers only if they were visible. SetTransStageOff uses OR, so it
		// restores them in any case.
		Camera.main.cullingMask ^= 1 << LayerMask.NameToLayer("game");
		Camera.main.cullingMask ^= 1 << LayerMask.NameToLayer("door");
		Camera.main.cullingMask ^= 1 << LayerMask.NameToLayer("turn");
		StartCoroutine(RotateToDisappear(mod));
	}

	public void SetTransStageOff()
	{
		turnBG.SetActive(false);
		turnWP.SetActive(false);
		uiPlay.SetActive(true);
		Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("game");
		Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("door");
		Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("turn");
		Time.timeScale = 1;
	}

	/// <summary>
	/// yield return null still advances with timeScale 0, so this runs for exactly 60 frames. Each
	/// frame moves the copy 30% of the way to turnWP and scales it by 0.95, ending near 0.95^60,
	/// about 0.046 of its size.
	/// </summary>
	private IEnumerator RotateToDisappear(Transform mod)
	{
		Vector3 end = turnWP.transform.position;
		for (int i = 0; i < 60; i++)
		{
			mod.position = Vector3.Lerp(mod.position, end, 0.3f);
			mod.localScale = new Vector3(mod.localScale.x * 0.95f, mod.localScale.y * 0.95f, mod.localScale.z * 0.95f);
			mod.Rotate(2, 4, 6, Space.Self);
			yield return null;
		}
		Destroy(mod.gameObject);
		SetTransStageOff();
	}

	/// <summary>
	/// Destroy is deferred, so the child count stays fixed during the loop and every turn marker is
	/// removed.
	/// </summary>
	public void HideTestbin()
	{
		for (int i = 0; i < testbin.transform.childCount; i++)
		{
			Destroy(testbin.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Finds the first model still waiting to be unlocked whose coin, level or video condition is
	/// met; index is -1 and the result false if there is none.
	/// </summary>
	private bool NewSkinHint(out int index)
	{
		// Models are checked in list order, and the first one that qualifies wins.
		for (int i = 0; i < JsonWorker.models.Count; i++)
		{
			if (JsonWorker.models[i].State == JsonWorker.ModState._ToUnlock)
			{
				switch (JsonWorker.models[i].Condition)
				{
					case JsonWorker.UlCondition._Coin:
						if (coinNum >= JsonWorker.models[i].ConCtrl)
						{
							index = i;
							return true;
						}
						break;
					case JsonWorker.UlCondition._Level:
						if (curLv >= JsonWorker.models[i].ConCtrl)
						{
							index = i;
							return true;
						}
						break;
					case JsonWorker.UlCondition._Video:
						if (watchCountTotal >= JsonWorker.models[i].ConCtrl)
						{
							index = i;
							return true;
						}
						break;
					default:
						break;
				}
			}
		}
		index = -1;
		return false;
	}

	/// <summary>
	/// Slides the mist panels toward the centre 15 units per frame; from -450 that takes 30 frames.
	/// The panels then snap exactly to 0.
	/// </summary>
	public IEnumerator MistOn()
	{
		while (mist_left.localPosition.x < 0)
		{
			mist_left.Translate(15, 0, 0, Space.Self);
			mist_right.Translate(-15, 0, 0, Space.Self);
			yield return null;
		}
		mist_left.localPosition = Vector3.zero;
		mist_right.localPosition = Vector3.zero;
	}

	public IEnumerator MistOff()
	{
		while (mist_left.localPosition.x > -450)
		{
			mist_left.Translate(-15, 0, 0, Space.Self);
			mist_right.Translate(15, 0, 0, Space.Self);
			yield return null;
		}
		mist_left.localPosition = new Vector3(-450, 0, 0);
		mist_right.localPosition = new Vector3(450, 0, 0);
	}

	/// <summary>
	/// Scales the button through 1, 0.9 and 0.8, then 0.7, 0.8 and 0.9, one frame each, and finally
	/// back to 1.
	/// </summary>
	public IEnumerator ButtonEffect(Transform btn)
	{
		for (int i = 0; i < 3; i++)
		{
			btn.localScale = new Vector3(1 - 0.1f * i, 1 - 0.1f * i, 1 - 0.1f * i);
			yield return null;
		}
		for (int i = 0; i < 3; i++)
		{
			btn.localScale = new Vector3(1 - 0.3f + 0.1f * i, 1 - 0.3f + 0.1f * i, 1 - 0.3f + 0.1f * i);
			yield return null;
		}
		btn.localScale = Vector3.one;

	}

	/// <summary>
	/// Adds 50 of item ids 1 to 6, sets the level index to 49 without saving it, and unlocks every
	/// model.
	/// </summary>
	public void OnCheatClick()
	{
		for (int i = 1; i < 7; i++)
		{
			inventroy.AddItem(i, 50);
		}
		curLv = 49;
		for (int i = 0; i < JsonWorker.models.Count; i++)
		{
			JsonWorker.models[i].State = JsonWorker.ModState._Unlocked;
			cs.UnlockModelSimple(JsonWorker.models[i]);
		}
	}

	public void TransPics()
    {
		// The language enum value is the index into every localized sprite array, so each array
		// needs one entry per language.
		int number = (int)LocalizationManager.lan;
		titleimg.sprite = titlesp[number];
		invimg.sprite = invsp[number];
		shopimg.sprite = shopsp[number];
		settimg.sprite = settsp[number];
		pauseimg.sprite = pausesp[number];
		menuAdimg.sprite = menuAdsp[number];
		bs.bannerTexes[0] = theme0sp[number];
		bs.bannerTexes[1] = theme1sp[number];
		bs.bannerTexes[2] = theme2sp[number];
		bs.bannerTexes[3] = theme3sp[number];
		bs.bannerTexes[4] = theme4sp[number];
		bs.SetSlotsLocalizing();
	}

	public void GetCoins(int num)
    {
		coinNum += num;
		PlayerPrefs.SetInt("coin", coinNum);
		coinTxt.text = coinNum.ToString();
		coinTxt_cho.text = coinNum.ToString();
	}

	private int CalculateScore()
    {
		distTxt.text = timeCount.ToString();
		rotatTxt.text = rotCount.ToString();

		// The score is distance divided by 1.75, truncated. For example, 70 gives 40 and 100 gives
		// 57.
		int baseSco = (int)(timeCount / 1.75f);
		score_new.text = baseSco.ToString();
		return baseSco;
	}

	/// <summary>
	/// Counts as the run's revive, spends item 1, and rebuilds the track at the death point.
	/// </summary>
	public void OnItemRejuClick()
    {
		UnityEngine.Debug.Log("11");
		retryCount++;
		inventroy.UseItem(1);
		RetryLevel();
	}

	public void OnDieSkipClick()
	{
		state = GameState._Dying;
		SetGObyState();
	}

    public void OnPresClick(Transform btn)
    {
		StartCoroutine(ButtonEffect(btn));
		// The countdown coroutine must start before GetPresentDetail, because it increases
		// presCountToday first (see StartPresCountdown).
		StartCoroutine(StartPresCountdown());
		uiPresent.SetActive(true);
		StartCoroutine(DelayShowSkip());
		if (vaCached)
        {
			uiPresent.GetComponent<PresentScript>().doubleBtn.interactable = true;
        }
        else
        {
			uiPresent.GetComponent<PresentScript>().doubleBtn.interactable = false;
		}
		GetPresentDetail(out presid, out presnum);
		uiPresent.GetComponent<PresentScript>().presItem.sprite = inventroy.itemimgs[presid];
		uiPresent.GetComponent<PresentScript>().presNum.text = "X" + presnum;
		uiPresent.GetComponent<Animation>().Play();
    }

	/// <summary>
	/// While fewer than five presents are claimed, one of six rewards is picked with equal chance.
	/// Otherwise one of three larger rewards is picked. presid 0 means coins. Random.Range excludes
	/// its upper bound, so each default case is never taken.
	/// </summary>
	public void GetPresentDetail(out int presid, out int presnum)
    {
		if (presCountToday < 5)
        {
			int rand = UnityEngine.Random.Range(0, 6);
			switch (rand)
            {
				case 0:
					presid = 2;
					presnum = 4;
					break;
				case 1:
					presid = 3;
					presnum = 1;
					break;
				case 2:
					presid = 4;
					presnum = 1;
					break;
				case 3:
					presid = 5;
					presnum = 1;
					break;
				case 4:
					presid = 6;
					presnum = 1;
					break;
				case 5:
					presid = 0;
					presnum = 100;
					break;
				default:
					presid = 0;
					presnum = 100;
					break;
			}
		}
        else
        {
			int rand = UnityEngine.Random.Range(0, 3);
			switch (rand)
			{
				case 0:
					presid = 6;
					presnum = 2;
					break;
				case 1:
					presid = 1;
					presnum = 1;
					break;
				case 2:
					presid = 0;
					presnum = 200;
					break;
				default:
					presid = 0;
					presnum = 200;
					break;
			}
		}
    }

	public void OnDoubleRewardClick()
    {
		if (vaCached)
		{
			exampleAD.ShowRewardAd_coin();
			OnVaClose = null;
			OnVaClose += GetDoublePresent;
		}
		else
		{
			exampleAD.LoadRewardAd_coin();
		}
		
	}

	/// <summary>
	/// Pays the present at its normal amount and resets presid to -1 so it cannot be paid again.
	/// </summary>
	public void OnPresSkip()
    {
		if (presid == 0)
		{
			GetCoins(presnum);
		}
		else
		{
			inventroy.AddItem(presid, presnum);
		}
		presid = -1;
		presnum = 0;
		uiPresent.SetActive(false);
	}

	/// <summary>
	/// Counts the video, reloads the reward ad, then pays the present at twice its amount.
	/// </summary>
	private void GetDoublePresent()
    {
		watchCountTotal++;
		PlayerPrefs.SetInt("wctotal", watchCountTotal);
		exampleAD.DisposeReward();
		vaCached = false;
		exampleAD.LoadRewardAd_coin();
		presnum *= 2;
		if (presid == 0)
		{
			GetCoins(presnum);
		}
		else
		{
			inventroy.AddItem(presid, presnum);
		}
		presid = -1;
		presnum = 0;
		uiPresent.SetActive(false);
	}

	/// <summary>
	/// Hides the skip button for five seconds after a present opens.
	/// </summary>
	public IEnumerator DelayShowSkip()
    {
		uiPresent.GetComponent<PresentScript>().skipBtn.SetActive(false);
		yield return new WaitForSeconds(5);
		uiPresent.GetComponent<PresentScript>().skipBtn.SetActive(true);
	}

	/// <summary>
	/// The values are set explicitly, so each state keeps its number if entries are reordered.
	/// </summary>
	public enum GameState
	{
		_Preparing = 0,
		_Playing = 1,
		_Pause = 2,
		_Setting = 3,
		_Dying = 4,
		_Wining = 5,
		_Choosing = 6,
		_DyingPre = 7,
	}
}
