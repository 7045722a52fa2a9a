/*
 * Tests of the race scene and of the small scripts used in it. On the first call in a test, Race()
 * sets up the managers, two players with a challenge between them, and three levels built by
 * Build. Every call then saves the track, direction and sky choice and loads track1. Build makes
 * each scene object inactive through Go, wires the chooser, sky, wrong-way detector, timers, pause
 * screen and buttons together, and then activates everything except timeIn, timeout and pause,
 * with the track last. The fields point to the most recently built scene, so tests can fire
 * triggers and read its state. The later tests each add a single component and check its effect
 * frame by frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// the race: the levels track1..track3 hold the game scene as the race scripts find it; the managers come from the menus
public class RaceTests : GameTest
{
	/// <summary>
	/// Every object Go has made since the last Build, in order; its count gives each object its own
	/// x position, and the list decides what Build activates.
	/// </summary>
	readonly List<GameObject> made = new List<GameObject>();
	/// <summary>
	/// Reassigned by Build on every track load, so after a reload these point to the new scene's
	/// objects.
	/// </summary>
	GameObject car, track, middle, timeIn, timeout, pause;
	GameObject[] checks;
	/// <summary>
	/// The car's collider, passed as the other collider in every trigger to stand for the car
	/// reaching a checkpoint or detector.
	/// </summary>
	Collider wheels;
	RandomTrackChooser chooser;
	EndTrackDetector detector;
	WrongDirectionDetector wrongWay;

	// the managers, a match of pilot against rival as the list of challenges saves it, then the race on the saved track
	void Race(int track = 0, int verse = 1, int sky = 0)
	{
		// The setup below runs only while no PopupYesNo exists, so a later Race() in the same test
		// just changes the choices and reloads.
		if (PopupYesNo.Instance == null)
		{
			Messages();
			// The single trophy is the one LapTimingAndFinish expects to unlock after one finished
			// race.
			Add<TrophyManagement>("TROPHY_MANAGER", t => t.trophies = new[] { "Campione:finished:1" });
			Add<PopupYesNo>("POPUP_MANAGER", p =>
			{
				p.okStyle.normal.background = p.noStyle.normal.background = Tex(100, 50);
				p.boxwidth = 400;
				p.boxheight = 200;
				// The button offsets inside the box that Answer clicks.
				p.okPos = new Rect(20, 120, 100, 0);
				p.noPos = new Rect(280, 120, 100, 0);
				p.messagePos = new Rect(20, 20, 360, 80);
			});
			Register("pilot");
			Register("rival");
			LogIn("pilot");
			Send("challenge&u=pilot&r=0&f=rival");
			// The match session and pilot's challenge list are saved where the race reads them;
			// PauseAndQuitARace later deletes challenge to test forfeiting with the session alone.
			PlayerPrefs.SetString("session", server.matches[0].session);
			PlayerPrefs.SetString("challenge", Send("challengelist&u=pilot"));
			// Each level runs Build when it loads, so every load gives a fresh scene.
			foreach (string name in new[] { "track1", "track2", "track3" }) Driver.Scene(name, Build);
		}
		PlayerPrefs.SetInt("lastTrack", track);
		PlayerPrefs.SetInt("lastTrackVerse", verse);
		PlayerPrefs.SetInt("lastTrackSky", sky);
		Driver.Load("track1");
		// One frame lets the scene's scripts start before the test looks.
		Driver.Frame();
	}

	// a scene object, each at its own place, woken when the whole scene is built
	GameObject Go(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		// Objects start inactive so no script runs before its references are set; x = made.Count
		// puts the first at (0, 1, 2) and the next at (1, 1, 2), so tests can tell markers apart
		// by position.
		go.SetActive(false);
		go.transform.position = new Vector3(made.Count, 1, 2);
		if (parent != null) go.transform.parent = parent.transform;
		made.Add(go);
		return go;
	}

	/// <summary>
	/// Numbered objects, for example Gos("TRACK") gives TRACK0, TRACK1 and TRACK2, one per track
	/// variant.
	/// </summary>
	GameObject[] Gos(string name, int count = 3) { return Enumerable.Range(0, count).Select(i => Go(name + i)).ToArray(); }

	/// <summary>
	/// A 100-pixel GUITexture button at y 600 carrying T; PlayAgain at x 450 covers x 450–550 and
	/// ChangeTrack covers 600–700.
	/// </summary>
	GUITexture Button<T>(float x) where T : Component, new()
	{
		GameObject go = Go(typeof(T).Name);
		GUITexture g = go.AddComponent<GUITexture>();
		g.texture = Tex();
		g.pixelInset = new Rect(x, 600, 100, 100);
		go.AddComponent<T>();
		return g;
	}

	void Build()
	{
		// Clearing the list keeps the previous level's objects out of this scene's activation.
		made.Clear();
		car = Go("lorlelix");
		car.AddComponent<MobileCarController>();
		car.AddComponent<CarDynamics>();
		car.AddComponent<Axles>();
		car.AddComponent<Drivetrain>();
		car.AddComponent<Rigidbody>();
		// Pedometer starts disabled and counts among the controls that the countdown enables.
		car.AddComponent<Pedometer>().enabled = false;
		wheels = car.AddComponent<Collider>();
		// The body's Animation is what RestartOrChangeTrack expects to be stopped.
		Go("body", car).AddComponent<Animation>();
		GameObject replay = Go("REPLAY_CAR");
		replay.tag = "ReplayManager";
		replay.AddComponent<ReplayManager>();
		Go("SUN").AddComponent<Light>();
		GameObject cam = Go("MAIN_CAMERA");
		// The MainCamera tag is what makes Camera.main return this camera.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<CarCameras>();
		cam.AddComponent<AudioListener>();
		// Three cameras, through which ChangeCamera cycles 0, 1, 2 and back to 0.
		cam.AddComponent<CarCamerasController>().cameras = Gos("CAMERA");
		// A finished race removes this object, which LapTimingAndFinish checks.
		Go("GUI_CAMERA");

		middle = Go("MIDDLE");
		GameObject end = Go("END");
		track = Go("TRACK");
		chooser = track.AddComponent<RandomTrackChooser>();
		ChangeSky sky = track.AddComponent<ChangeSky>();
		wrongWay = track.AddComponent<WrongDirectionDetector>();
		track.AddComponent<AudioSource>();
		// Each array has one entry per track, and the saved lastTrack index picks one from each.
		chooser.trackVariants = Gos("TRACK");
		chooser.startingPositionsNormal = Gos("START_N");
		chooser.startingPositionsReversed = Gos("START_R");
		chooser.directionalArrowsNormal = Gos("ARROWS_N");
		chooser.directionalArrowsReversed = Gos("ARROWS_R");
		chooser.middleAreaDetector = middle;
		chooser.endingAreaDetector = end;
		chooser.middleAreasPositions = Gos("MIDDLE_AT");
		chooser.endingAreasPositions = Gos("END_AT");
		chooser.backgroundMusicName = new[] { "music1", "music2", "music3" };
		chooser.semaphorAnimations = new[] { Tex(), Tex(), Tex(), Tex(), Tex() };
		chooser.semaphorAnimation = Tex(128, 256);
		// Two entries each, picked by lastTrackSky, so sky 1 gives black fog at density 0.03 and
		// an orange sun at 0.4.
		sky.skyboxes = new[] { new Material(), new Material() };
		sky.fogColors = new[] { Color.white, Color.black };
		sky.fogDensities = new[] { 0.01f, 0.03f };
		sky.sunColors = new[] { Color.white, new Color(1, 0.5f, 0) };
		sky.sunIntensity = new[] { 1f, 0.4f };
		// checks keeps the four verse-0 checkpoints that Lap triggers, while the other sets have
		// three.
		wrongWay.verse0CheckPointsNormal = checks = Gos("CHECK", 4);
		wrongWay.verse1CheckPointsNormal = Gos("CHECK_B");
		wrongWay.verse2CheckPointsNormal = Gos("CHECK_C");
		wrongWay.wrongTexture2D = Tex();

		timeIn = Go("GAME_TIME_IN");
		GameTimeIn lap = timeIn.AddComponent<GameTimeIn>();
		lap.chooser = chooser;
		lap.background = lap.timeout = Tex();
		lap.levelToLoad = "MenuPlayScene";
		timeout = Go("GAME_TIMEOUT");
		GameTimeout late = timeout.AddComponent<GameTimeout>();
		late.background = late.timeout = Tex();
		// Levels are named without the device suffix; LapTimeSent expects FinePartitaiPad.
		late.levelToLoad = "FinePartita";
		pause = Go("PAUSE");
		GamePauseScreen screen = pause.AddComponent<GamePauseScreen>();
		screen.continueSkin.normal.background = screen.exitSkin.normal.background = Tex(200, 80);
		screen.pauseTitle = screen.background = Tex();
		// The end detector serves as the pause screen's timer manager, so pausing stops the race
		// clock.
		screen.timerManager = end;
		screen.levelToLoadOnForfeit = "MenuPlayScene";
		foreach (GameObject go in new[] { timeIn, timeout, pause }) go.AddComponent<AudioSource>();
		detector = end.AddComponent<EndTrackDetector>();
		detector.timeInObject = lap;
		detector.pauseObject = pause;
		detector.timeoutObject = timeout;
		detector.wrongDetector = wrongWay;
		// The clock is drawn at y 7, which is how Clock() picks it out of the drawn items.
		detector.timerPositioniPad = new Vector2(500, 7);
		MiddleTrackDetector half = middle.AddComponent<MiddleTrackDetector>();
		half.td = detector;
		half.wrong = wrongWay;
		GameTopArea top = Go("TOP_AREA").AddComponent<GameTopArea>();
		top.leftBar = top.rightBar = Tex();
		top.pauseMenu = pause;
		// Both bars share one rectangle, and the pause tests click (50, 50) inside it.
		top.leftButtonRect = top.rightButtonRect = new Rect(0, 0, 100, 100);
		Button<PlayAgain>(450);
		Button<ChangeTrack>(600);
		// OrderBy sorts false before true, so the track is activated after every object it sets
		// up.
		foreach (GameObject go in made.Except(new[] { timeIn, timeout, pause }).OrderBy(g => g == track).ToArray()) go.SetActive(true);	// the chooser wakes in a scene up
	}

	// the race clock on screen
	string Clock()
	{
		// One frame so the clock is drawn, and the first item at y 7 is taken.
		Driver.Frame();
		return Driver.drawn.Find(d => d.rect.y == 7).text;
	}

	Behaviour[] Controls()
	{
		// The behaviours that stay off during the countdown and are switched off again at the
		// finish or timeout.
		return new Behaviour[] { car.GetComponent<MobileCarController>(), car.GetComponent<CarDynamics>(), car.GetComponent<Axles>(), car.GetComponent<Pedometer>() };
	}

	[Fact]
	public void RaceSetUpAndCountdown()
	{
		PlayerPrefs.SetFloat("music", 0.4f);
		// Track 1, verse 0, sky 1: the second entry of every track array and the second sky.
		Race(1, 0, 1);
		Assert.Equal(new[] { false, true, false }, chooser.trackVariants.Select(t => t.activeSelf));
		// In the joined list the fifth entry is directionalArrowsReversed[1], so verse 0 lights
		// the reversed arrows of track 1 even though it starts at the Normal position.
		Assert.Equal(new[] { false, false, false, false, true, false }, chooser.directionalArrowsNormal.Concat(chooser.directionalArrowsReversed).Select(a => a.activeSelf));
		Assert.Equal(chooser.middleAreasPositions[1].transform.position, middle.transform.position);
		Assert.Equal(chooser.endingAreasPositions[1].transform.position, detector.transform.position);
		Assert.Equal(chooser.startingPositionsNormal[1].transform.position, car.transform.position);	// verse 0 takes the positions named Normal
		ChangeSky sky = track.GetComponent<ChangeSky>();
		Assert.Same(sky.skyboxes[1], RenderSettings.skybox);
		Assert.Equal(Color.black, RenderSettings.fogColor);
		Assert.Equal(0.03f, RenderSettings.fogDensity);
		Assert.Equal(new Color(1, 0.5f, 0), GameObject.Find("SUN").light.color);
		Assert.Equal(0.4f, GameObject.Find("SUN").light.intensity);
		Assert.True(track.audio.isPlaying);
		// The race music takes its volume from the saved 0.4.
		Assert.Equal(0.4f, track.audio.volume);
		Assert.True(Driver.Shows("T2R"));
		Assert.Equal(1, PlayerPrefs.GetInt("played"));
		// The countdown shows the first semaphore frame, and the car controls stay off meanwhile.
		Assert.Contains(Driver.drawn, d => d.texture == chooser.semaphorAnimations[0]);
		Assert.DoesNotContain(Controls(), c => c.enabled);

		// After four seconds the countdown is over, the controls are on and the semaphore is no
		// longer drawn.
		Driver.Run(4);
		Assert.All(Controls(), c => Assert.True(c.enabled));
		Assert.Equal(1, Camera.main.GetComponent<CarCameras>().rotationAnimation);
		Assert.DoesNotContain(Driver.drawn, d => chooser.semaphorAnimations.Contains(d.texture));

		// nothing saved: the first track, normal direction, first sky
		PlayerPrefs.DeleteAll();
		Driver.Load("track1");
		Driver.Frame();
		Assert.Equal(new[] { true, false, false }, chooser.trackVariants.Select(t => t.activeSelf));
		Assert.True(chooser.directionalArrowsNormal[0].activeSelf);
		Assert.Same(track.GetComponent<ChangeSky>().skyboxes[0], RenderSettings.skybox);
		Assert.True(Driver.Shows("T1"));
		Assert.Empty(Driver.errors);
	}

	// the steps of a lap: on, one back, on, over the line (last to first) and back over it
	void Lap(bool normal)
	{
		// steps are checkpoint indexes and wrong gives the expected warning after each one; going
		// back from 1 to 0 warns, crossing from 3 to 0 doesn't, and going back from 0 to 3 does.
		int[] steps = { 0, 1, 0, 1, 2, 3, 0, 3 };
		bool[] wrong = { false, false, true, false, false, false, false, true };
		for (int i = 0; i < steps.Length; i++)
		{
			// For normal the index is 3 - step, so the checkpoints run 3, 2, 3, 2, 1, 0, 3, 0.
			Driver.TriggerEnter(checks[normal ? 3 - steps[i] : steps[i]], wheels);	// normal: the steps count down the checkpoints
			Driver.Frame();
			Assert.Equal(wrong[i], wrongWay.wrongDirection);
			// The warning flag and the drawn warning texture must agree at every step.
			Assert.Equal(wrong[i], Driver.drawn.Any(d => d.texture == wrongWay.wrongTexture2D));
		}
	}

	[Fact]
	public void WrongWayWarning()
	{
		// The same four checkpoints serve both directions: verse 1 expects them in descending
		// order and verse 0 in ascending.
		Race();
		Lap(true);
		Race(0, 0);
		Lap(false);
	}

	[Fact]
	public void LapTimingAndFinish()
	{
		Race();
		Driver.TriggerExit(detector.gameObject, wheels);	// off the start: the clock runs
		Driver.Run(1);
		Driver.TriggerExit(detector.gameObject, wheels);	// the end without the middle: not finished
		Assert.False(PlayerPrefs.HasKey("finishedTrack"));
		Assert.False(timeIn.activeSelf);
		// Crossing the middle and then the end finishes the lap; two one-second runs give about 2
		// s, hence the 2–2.5 range.
		Driver.TriggerExit(middle, wheels);
		Driver.Run(1);
		car.GetComponent<Pedometer>().distance = 42.7f;
		Driver.TriggerExit(detector.gameObject, wheels);
		float time = PlayerPrefs.GetFloat("lastTrackTimer");
		Assert.InRange(time, 2f, 2.5f);
		// The saved meters are the distance truncated, so 42.7 becomes 42.
		Assert.Equal(42, PlayerPrefs.GetInt("meters"));
		Assert.Equal("1", PlayerPrefs.GetString("finishedTrack"));
		Assert.Equal(1, PlayerPrefs.GetInt("finished"));
		Assert.DoesNotContain(Controls().Append(car.GetComponent<Drivetrain>()), c => c.enabled);
		Assert.False(GameObject.Find("REPLAY_CAR").GetComponent<ReplayManager>().recording);
		Assert.True(timeIn.activeSelf);
		Assert.Null(GameObject.Find("GUI_CAMERA"));
		Assert.Equal("Complimenti hai sbloccato il trofeo: Campione", Message());
		// The saved time is also sent to the server as the match's first time.
		Assert.Equal(time, server.matches[0].t1[0]);

		// the next lap: 120 s without reaching the end
		Driver.Load("track1");
		Driver.TriggerExit(detector.gameObject, wheels);
		Driver.Run(120);
		// A timeout saves -1 as the lap time but sends the full 120 s to the server.
		Assert.Equal(-1f, PlayerPrefs.GetFloat("lastTrackTimer"));
		Assert.True(timeout.activeSelf);
		Assert.DoesNotContain(Controls(), c => c.enabled);
		Assert.Equal(120f, server.matches[0].t1[1]);
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void LapTimeSent()
	{
		Race();
		// Activating timeIn directly with a saved time makes it send and show that time; 65.0625 s
		// is 1 min 5 s and 62.5 ms, shown as 01:05:062.
		PlayerPrefs.SetFloat("lastTrackTimer", 65.0625f);
		timeIn.SetActive(true);
		Driver.Frame();
		Assert.Equal(65.0625f, server.matches[0].t1[0]);
		Assert.True(Driver.Shows("01:05:062"));
		Driver.Click(512, 384);
		Assert.Equal("MenuPlaySceneiPad", Application.loadedLevelName);

		Driver.Load("track1");
		// With the server down, the timeout screen reports the failure and still goes on to its
		// level.
		server.Stop();
		timeout.SetActive(true);
		Assert.Equal("Impossibile stabilire una connessione con il server", Message());
		Assert.Equal("FinePartitaiPad", Application.loadedLevelName);
	}

	void Exit()
	{
		// Opens the confirmation popup from the pause screen's exit button.
		Driver.Click(512, 390);
		Driver.Frame();
		Assert.True(Driver.Shows("Sei sicuro di voler abbandonare la partita?"));
	}

	static void Answer(bool yes)
	{
		PopupYesNo p = PopupYesNo.Instance;
		Rect r = yes ? p.okPos : p.noPos;
		// Clicks the chosen button's centre; with zero height that is its top edge, so Yes is at
		// (boxRect.x + 70, boxRect.y + 120).
		Driver.Click(p.boxRect.x + r.x + r.width / 2, p.boxRect.y + r.y + r.height / 2);
	}

	[Fact]
	public void PauseAndQuitARace()
	{
		Race();
		Driver.TriggerExit(detector.gameObject, wheels);
		Driver.Click(50, 50);
		Assert.True(pause.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		// With the game paused, the clock text must not change over 20 frames.
		string clock = Clock();
		Driver.Frames(20);
		Assert.Equal(clock, Clock());
		Driver.Click(512, 340);	// Continue
		Assert.False(pause.activeSelf);
		Assert.False(AudioListener.pause);
		Driver.Run(1);
		Assert.NotEqual(clock, Clock());

		Driver.Click(50, 50);
		Exit();
		// Saying no keeps the pause screen open and sends no forfeit to the server.
		Answer(false);
		Assert.True(pause.activeSelf);
		Assert.DoesNotContain(server.requests, r => r.Contains("o=forfeit"));
		PlayerPrefs.DeleteKey("challenge");	// the session alone
		Exit();
		// Confirming forfeits the match, which the server records as a win for rival, and returns
		// to the play menu.
		Answer(true);
		Driver.Frame();
		Assert.Equal("rival", server.matches[0].winner);
		Assert.Equal("MenuPlaySceneiPad", Application.loadedLevelName);
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void AppPausedDuringARace()
	{
		Race();
		Driver.TriggerExit(detector.gameObject, wheels);
		// An application pause opens the pause screen just as the pause button does.
		Driver.ApplicationPause(true);
		Assert.True(pause.activeSelf);
		Assert.True(AudioListener.pause);
		string clock = Clock();
		Driver.Frames(20);
		Assert.Equal(clock, Clock());

		Driver.Click(512, 340);
		Driver.Run(120);
		Assert.True(timeout.activeInHierarchy);
		// Once the race has timed out, an application pause must open nothing and leave the
		// detector unpaused.
		Driver.ApplicationPause(true);
		Assert.False(pause.activeSelf);
		Assert.False(detector.paused);
	}

	[Fact]
	public void ChangeCamera()
	{
		Race();
		CarCamerasController cameras = Camera.main.GetComponent<CarCamerasController>();
		// A click at (974, 50) moves from camera 0 to 1.
		Driver.Click(974, 50);
		Assert.Equal(1, cameras.currentCamera);
		// This button is made after Build's activation, so it is switched on by hand; a touch
		// ending inside x 0–100, y 600–700 moves to camera 2.
		Button<ChangeCamera>(0).gameObject.SetActive(true);
		Driver.Touch(new Vector2(50, 650), TouchPhase.Ended, Vector2.zero);
		Assert.Equal(2, cameras.currentCamera);
		Driver.Click(512, 700);	// away from the button
		Assert.Equal(2, cameras.currentCamera);
		// A click at (50, 118) wraps from the last camera back to 0.
		Driver.Click(50, 118);
		Assert.Equal(0, cameras.currentCamera);
	}

	[Fact]
	public void RestartOrChangeTrack()
	{
		Race();
		GameObject first = car;
		// The touch at x 500 falls on PlayAgain, which stops recording and the body animation at
		// once.
		Driver.Touch(new Vector2(500, 650), TouchPhase.Began, Vector2.zero);
		Assert.False(GameObject.Find("REPLAY_CAR").GetComponent<ReplayManager>().recording);
		Assert.False(car.GetComponentInChildren<Animation>().enabled);
		// Half a second later the old car has been destroyed and track1 has reloaded.
		Driver.Run(0.5f);
		Assert.True(first == null);
		Assert.Equal("track1", Application.loadedLevelName);

		// The touch at x 650 falls on ChangeTrack, which loads the next level; the M key then
		// keeps cycling and wraps back to track1.
		Driver.Touch(new Vector2(650, 650), TouchPhase.Began, Vector2.zero);
		Assert.Equal("track2", Application.loadedLevelName);
		foreach (string next in new[] { "track3", "track1" })
		{
			Driver.Key(KeyCode.M);
			Assert.Equal(next, Application.loadedLevelName);
		}
	}

	[Fact]
	public void DistanceDriven()
	{
		Pedometer meter = Add<Pedometer>("lorlelix", p => p.gameObject.AddComponent<Rigidbody>());
		meter.rigidbody.velocity = new Vector3(5, 0, 0);
		// The moves of 3 and then 4 are counted, which gives 7.
		foreach (float x in new[] { 10f, 13f, 17f })	// the first move, to the start, is not counted
		{
			meter.transform.position = new Vector3(x, 0, 0);
			Driver.Frame();
		}
		Assert.Equal(7f, meter.distance);
		// At a velocity of 0.05 the 13-unit jump to x 30 adds nothing.
		meter.rigidbody.velocity = new Vector3(0.05f, 0, 0);
		meter.transform.position = new Vector3(30, 0, 0);
		Driver.Frame();
		Assert.Equal(7f, meter.distance);
	}

	[Fact]
	public void CarShakingBySpeed()
	{
		Drivetrain car = Add<Drivetrain>("lorlelix", d =>
		{
			GameObject body = new GameObject("body");
			body.AddComponent<Animation>();
			body.transform.parent = d.transform;
		});
		car.gameObject.AddComponent<DriveShaking>();
		Animation shake = car.GetComponentInChildren<Animation>();
		float[] kmh = { 20, -45, 90, 10 }, speeds = { 1.3f, 1.2f, 1f, 1f };
		for (int i = 0; i < kmh.Length; i++)
		{
			// velo is in metres per second, so 90 km/h gives 25; two seconds per step let the
			// animation settle, and at 10 km/h it stops while keeping speed 1.
			car.velo = kmh[i] / 3.6f;
			Driver.Run(2);
			Assert.Equal(i < 3, shake.IsPlaying("CarShakingAnimation"));
			Assert.Equal(speeds[i], shake["CarShakingAnimation"].speed);
		}
	}

	[Fact]
	public void ArrowsBlink()
	{
		Renderer arrow = Add<Renderer>("ARROW", r => r.material.color = new Color(1, 0.8f, 0));
		arrow.gameObject.AddComponent<ArrowsAnimation>();
		Driver.Frame();
		// The colour keeps its RGB while alpha goes 0.5, 1, 0.5 in one-second steps.
		foreach (float alpha in new[] { 0.5f, 1f, 0.5f })
		{
			Driver.Run(1);
			Assert.Equal(new Color(1, 0.8f, 0, alpha), arrow.material.color);
		}
	}

	[Fact]
	public void OrbitingSceneryAndIntroCamera()
	{
		Transform target = new GameObject("TARGET").transform;
		ZeppelinAnimation zeppelin = Add<ZeppelinAnimation>("ZEPPELIN", z => { z.target = target; z.transform.position = new Vector3(10, 0, 0); });
		// the intro camera far out, and one already closer than its closest distance
		CameraPivotRotation[] cameras = new[] { 20f, 3f }.Select(x => Add<CameraPivotRotation>("CAMERA", c =>
		{
			c.transform.position = new Vector3(x, 0, 0);
			c.target = target;
			// At 90 per second, the 20 frames of 0.05 s make a quarter turn; cameras[1] starts
			// inside closestDistance and stays at 3.
			c.speed = 90;
			c.closeSpeed = 10;
			c.closestDistance = 5;
			c.initialized = true;
		})).ToArray();
		Driver.Frames(20);	// 1 s
		Assert.Equal(10f, Vector3.Distance(zeppelin.transform.position, target.position), 3);
		// The zeppelin keeps its radius of 10 and turns 3.6 degrees in that second.
		Assert.Equal((float)(10 * Math.Cos(3.6 * Math.PI / 180)), zeppelin.transform.position.x, 3);
		float near = Vector3.Distance(cameras[0].transform.position, target.position);
		Assert.InRange(near, 1f, 5f);
		Assert.Equal(3f, Vector3.Distance(cameras[1].transform.position, target.position), 3);
		Assert.Equal(0f, cameras[1].transform.position.x, 3);	// a quarter turn
		Driver.Frames(20);
		// Once cameras[0] has closed in, it holds its distance from then on.
		Assert.Equal(near, Vector3.Distance(cameras[0].transform.position, target.position), 3);
	}

	[Fact]
	public void PlaneAndShadowFollowTheCar()
	{
		Transform shadow = new GameObject("SHADOW").transform;
		shadow.position = new Vector3(0, -1, 0);
		InverseYMovement car = Add<InverseYMovement>("lorlelix", c => c.shadow = shadow);
		PlaneFollowingObject plane = Add<PlaneFollowingObject>("PLANE", p => p.car = car.gameObject);
		car.transform.position = new Vector3(3, 4, 5);
		car.transform.rotation = Quaternion.AngleAxis(30, Vector3.up);
		Driver.Frame();
		Assert.Equal(car.transform.position, plane.transform.position);
		Assert.Equal(car.transform.rotation, plane.transform.rotation);
		// Raising the car 4 from the origin lowers the shadow by 4, from -1 to -5, while x and z
		// follow the car.
		Assert.Equal(new Vector3(3, -5, 5), shadow.position);
		Assert.Equal(car.transform.rotation, shadow.rotation);
	}

	[Fact]
	public void CarDarkensInTunnels()
	{
		Material body = new Material();
		DarkenCarOnEnter tunnel = Add<DarkenCarOnEnter>("TUNNEL", t => { t.scoccaMaterial = body; t.destColor = new Color(0.1f, 0.1f, 0.1f); });
		Collider car = Add<Collider>("lorlelix");
		Driver.TriggerEnter(tunnel.gameObject, car);
		Assert.Equal(new Color(0.1f, 0.1f, 0.1f), body.GetColor("_Color"));
		Driver.TriggerExit(tunnel.gameObject, car);
		Assert.Equal(new Color(0.49411765f, 0.49411765f, 0.49411765f), body.GetColor("_Color"));
	}

	[Theory]
	[InlineData(RuntimePlatform.Android, 1280, 800, 300)]	// tablet: over 1000 pixels
	[InlineData(RuntimePlatform.Android, 800, 480, 200)]
	[InlineData(RuntimePlatform.IPhonePlayer, 1024, 768, 100)]	// not Android: the size of its CurrentDevice (iPad)
	public void GuiTexturesSizedForTheDevice(RuntimePlatform platform, int width, int height, float size)
	{
		Application.platform = platform;
		Screen.width = width;
		Screen.height = height;
		ScaleTexture scale = Add<ScaleTexture>("BUTTON", s =>
		{
			s.gameObject.AddComponent<GUITexture>().pixelInset = new Rect(5, 6, 1, 1);
			s.CurrentDevice = ScaleTexture.Device.ipad;
			s.textureDimensionsiPad = new Rect(0, 0, 100, 100);
			s.textureDimensionsAndroid = new Rect(0, 0, 200, 200);
			s.textureDimensionsAndroidTablet = new Rect(0, 0, 300, 300);
		});
		Rect inset = scale.guiTexture.pixelInset;
		// The inset keeps its x and y of 5 and 6 and takes the chosen size for both width and
		// height.
		Assert.Equal(new[] { 5, 6, size, size }, new[] { inset.x, inset.y, inset.width, inset.height });
	}
}
