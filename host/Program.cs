// The console host: does Unity's part for the scripts in src/. It builds the prefabs and the two
// scenes in code, runs the frames in real time and takes the player's input as typed commands.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Stands in for Unity's editor and player: Build registers prefabs and scene builders, and Main
/// loads the menu and then alternates typed commands from Do with frames of Loop.
/// </summary>
public static class Host {
	/// <summary>
	/// The three zombie prefabs are built once in Build and handed to both scene managers, so the
	/// menu and the city share the same templates.
	/// </summary>
	static GameObject[] creatures;
	/// <summary>
	/// Holds the objects made by Panel in the current scene; Canvas empties it on every scene
	/// build, and Show lists the active ones.
	/// </summary>
	static readonly List<GameObject> panels = new List<GameObject> ();
	/// <summary>
	/// Show counts drawn health bars by reference to these exact instances, which Creature hands to
	/// every zombie's HPshow.
	/// </summary>
	static Texture2D bloodRed = Tex ("blood_red"), bloodGreen = Tex ("blood_green"), bloodBlack = Tex ("blood_black");

	static Texture2D Tex (string name) => new Texture2D (1, 1) { name = name };

	static GameObject Obj (string name, Transform parent = null, string tag = "Untagged", float x = 0, float z = 0) {
		var g = new GameObject (name) { tag = tag };
		g.transform.SetParent (parent);
		g.transform.position = new Vector3 (x, 0, z);
		return g;
	}

	static Text UI (string name, Transform parent, bool active = true) {
		var text = Obj (name, parent).AddComponent<Text> ();
		text.gameObject.SetActive (active);
		return text;
	}

	/// <summary>
	/// A panel starts hidden unless active is true, and each one is recorded in panels so Show can
	/// report whether it is visible.
	/// </summary>
	static GameObject Panel (string name, Transform parent, bool active = false) {
		var g = Obj (name, parent);
		g.SetActive (active);
		panels.Add (g);
		return g;
	}

	static Slider Bar (string name, Transform parent) => Obj (name, parent).AddComponent<Slider> ();

	/// <summary>
	/// Gives g a NavMeshAgent moving at speed and a ControllerPetZoo holding that agent; zombies
	/// and townspeople both walk this way.
	/// </summary>
	static void Walker (GameObject g, float speed) {
		var agent = g.AddComponent<NavMeshAgent> ();
		agent.speed = speed;
		g.AddComponent<ControllerPetZoo> ().agent = agent;
	}

	/// <summary>
	/// For example, Creature (1, 120, 14, 4) makes zombie1 with 120 life, 14 attack and speed 4;
	/// the body child carries the Renderer whose texture infect copies from zombie to zombie.
	/// </summary>
	static GameObject Creature (int n, float life, float atk, float speed) {
		var g = Obj ("zombie" + n, null, "zombie");
		var z = g.AddComponent<zombie> ();
		var hp = g.AddComponent<HPshow> ();
		hp.blood_red = bloodRed;
		hp.blood_green = bloodGreen;
		hp.blood_black = bloodBlack;
		Walker (g, speed);
		z.cpz = g.GetComponent<ControllerPetZoo> ();
		z.body = Obj ("body", g.transform).AddComponent<Renderer> ();
		z.zombieNum = n;
		z.life = life;
		z.atk = atk;
		z.atkCD = 1;
		z.atkDist = 1.5f;
		// Prefab takes the tree out of the scene after all its components are attached, so the
		// template itself never runs and only its Instantiate copies act.
		return g.Prefab ();
	}

	// Registers the prefabs and the scene builders, as Unity's project files would.
	public static void Build () {
		// The array index and zombieNum agree (0, 1, 2), which matters because zombie keys its
		// saved upgrade levels by zombieNum.
		creatures = new[] { Creature (0, 100, 10, 4), Creature (1, 120, 14, 4), Creature (2, 160, 18, 4) };
		var e = Obj ("enemyTarget").AddComponent<enemy> ();
		e.speed = 3;
		e.turnCD = 8;
		e.checkCD = 2;
		e.checkDist = 10;
		e.checkPlayerDist = 12;
		Resources.Add ("enemyTarget", e.gameObject);
		var label = Obj ("name").AddComponent<name> ();
		label.colorList.Add (new Color (1, 1, 1));
		Obj ("nameText", label.transform).AddComponent<TextMesh> ();
		Resources.Add ("name", label.gameObject);
		Resources.Add ("peoplePoint", Obj ("peoplePoint"));
		Resources.Add ("FX/Birth_fx", Obj ("Birth_fx").AddComponent<existTime> ().gameObject);
		Resources.Add ("sounds/scream", new AudioClip { name = "scream" });
		// LoadScene destroys every object of the current scene and then calls the builder
		// registered here under that name.
		SceneManager.Add ("main", Menu);
		SceneManager.Add ("gameCity", City);
	}

	/// <summary>
	/// Both scene builders run this first: it resets panels for the new scene and creates the
	/// MainCamera-tagged camera that City looks up by tag.
	/// </summary>
	static Transform Canvas () {
		panels.Clear ();
		Obj ("Main Camera", null, "MainCamera").AddComponent<Camera> ();
		return Obj ("Canvas").transform;
	}

	static void Menu () {
		var ui = Canvas ();
		var m = Obj ("mainManage").AddComponent<mainManage> ();
		m.coinText = UI ("coinText", ui);
		m.succesText = UI ("succesText", ui, false);
		m.skillText = UI ("skillText", ui);
		var property = m.propertyUI = Panel ("propertyUI", ui, true);
		m.pieceTextSpeed = UI ("priceSpeed", Obj ("btnUpgradeSpeed", property.transform).transform);
		m.pieceTextLife = UI ("priceLife", Obj ("btnUpgradeLife", property.transform).transform);
		m.pieceTextAtk = UI ("priceAtk", Obj ("btnUpgradeAtk", property.transform).transform);
		m.speedSlider = Bar ("speedSlider", property.transform);
		m.lifeSlider = Bar ("lifeSlider", property.transform);
		m.atkSlider = Bar ("atkSlider", property.transform);
		m.lockText = Panel ("lockText", ui);
		m.unlockText = UI ("unlockText", m.lockText.transform);
		m.noMoneyUI = Panel ("noMoneyUI", ui);
		m.warning = Panel ("warning", ui);
		m.Myname = Obj ("Myname", ui).AddComponent<InputField> ();
		m.createPoint = Obj ("createPoint").transform;
		m.target = Obj ("target", null, "Untagged", 0, -2).transform;
		m.zombieObj = creatures;
		// skillStr, zombieXS and zombieUnlockLevel each hold three entries, as many as creatures
		// has.
		m.skillStr = new[] { "Walker: a plain biter", "Runner: hits harder", "Brute: lives longer" };
		m.zombieXS = new[] { 1, 1.25f, 2 };
		m.zombieUnlockLevel = new[] { 1, 1, 3 };
	}

	static void City () {
		var ui = Canvas ();
		var g = Obj ("gameManage", null, "gameManage");
		g.AddComponent<soundResources> ();
		var gm = g.AddComponent<gameManage> ();
		gm.cam = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Camera> ();
		gm.zombieColor = new Texture[] { Tex ("green"), Tex ("purple"), Tex ("blue"), Tex ("yellow") };
		gm.zombieCountLevel = new[] { 2, 2, 4, 6, 8, 10 };
		gm.zombieObj = creatures;
		gm.levelText = UI ("levelText", ui);
		gm.coinText = UI ("coinText", ui);
		gm.showText = UI ("showText", ui, false);
		gm.gameWinUI = Panel ("gameWinUI", ui);
		gm.rewardText = UI ("rewardText", gm.gameWinUI.transform);
		gm.winText = UI ("winText", gm.gameWinUI.transform);
		gm.gameLoseUI = Panel ("gameLoseUI", ui);
		gm.failText = UI ("failText", gm.gameLoseUI.transform);
		// Created active but inside the hidden gameLoseUI, so Show lists it only once gameLoseUI
		// is activated.
		gm.buttonRestart = Panel ("buttonRestart", gm.gameLoseUI.transform, true);
		gm.controlTis = Panel ("controlTis", ui);
		gm.playTis = Panel ("playTis", ui);
		gm.nameInUI = UI ("nameInUI", Obj ("nameList", ui).transform, false).gameObject;
		gm.btnRecoverCD = 15;
		gm.btnSpeedCD = 20;
		gm.btnAddZombieCD = 10;
		// Each lock object is named after a gameManage button method, because the click command
		// finds the btnLock to pass by that name.
		foreach (var button in new[] { "btnRecover", "btnSpeed", "btnAddZombie" }) {
			var l = Obj (button, ui).AddComponent<btnLock> ();
			l.cdText = UI ("cd", l.transform, false);
		}
		// Eight walk points lie on a circle of radius 25, about 45 degrees apart: i = 2 gives
		// angle 1.57 and so a point near (0, 25).
		for (int i = 0; i < 8; i++) {
			float angle = i * 0.785f;
			Obj ("walkPoint" + i, null, "enemyWalkPoint", 25 * (float)System.Math.Cos (angle), 25 * (float)System.Math.Sin (angle));
		}
		// One sound instance is shared by the run state of all 30 townspeople's animators.
		var scream = new sound { str = "scream", gl = 30 };
		for (int i = 0; i < 30; i++) {
			var p = Obj ("person" + i, null, "people", Random.Range (-28f, 28f), Random.Range (-28f, 28f));
			var person = p.AddComponent<people> ();
			person.ani = p.AddComponent<Animator> ();
			person.ani.states ["run"] = new List<StateMachineBehaviour> { scream };
			person.afraidDist = 6;
			person.runDist = 10;
			person.turnCD = 10;
			Walker (p, 2.5f);
		}
		// The joystick moves the player object itself, and Do's stick command reaches it as the
		// scene's only ETCJoystick.
		var pl = Obj ("playerTarget", null, "Player").AddComponent<player> ();
		pl.zombieCount = 5;
		pl.zombieColor = Tex ("red");
		pl.targetPoints = Obj ("targetPoints", pl.transform).transform;
		pl.jiantou = Panel ("jiantou", pl.transform, true);
		pl.etc = pl.gameObject.AddComponent<ETCJoystick> ();
		pl.etc.controlled = pl.transform;
		gm.playerScript = pl;
	}

	static string Plain (string text) => Regex.Replace (text, "<[^>]*>", string.Empty);

	// What the screen shows.
	public static string Show () {
		var s = new StringBuilder ();
		foreach (var t in Object.FindObjectsOfType<Text> ()) s.AppendLine (t.name + ": " + Plain (t.text));
		foreach (var f in Object.FindObjectsOfType<InputField> ()) s.AppendLine (f.name + ": " + f.text);
		foreach (var b in Object.FindObjectsOfType<Slider> ()) s.AppendLine (b.name + ": " + b.value.ToString ("0.0", CultureInfo.InvariantCulture));
		s.AppendLine ("shown: " + string.Join (", ", panels.Where (p => p.activeInHierarchy).Select (p => p.name)));
		foreach (var n in Object.FindObjectsOfType<name> ()) s.AppendLine ("label: " + Plain (n.nameText) + " at " + n.transform.position);
		// GUI.drawn holds only the last frame's OnGUI draws, and black textures are left out of
		// the count.
		var bars = GUI.drawn.Where (d => d.texture != bloodBlack).ToList ();
		s.AppendLine ($"health bars: {bars.Count (d => d.texture == bloodRed)} red, {bars.Count (d => d.texture == bloodGreen)} green");
		s.AppendLine ("sounds: " + string.Join (", ", AudioSource.played));
		// Clearing after printing makes each show list only the sounds played since the previous
		// show.
		AudioSource.played.Clear ();
		var zombies = Object.FindObjectsOfType<zombie> ();
		foreach (var p in Object.FindObjectsOfType<player> ())
			s.AppendLine ($"your horde: {zombies.Count (z => z.target == p.transform)} zombies, scale {p.targetPoints.localScale.x}, at {p.transform.position}");
		foreach (var e in Object.FindObjectsOfType<enemy> ())
			s.AppendLine ($"{Plain (e.nameText)}: {zombies.Count (z => z.target == e.transform)} zombies, scale {e.transform.localScale.x}, at {e.transform.position}");
		s.AppendLine ("townspeople: " + Object.FindObjectsOfType<people> ().Length);
		return s.ToString ();
	}

	/// <summary>
	/// Written as !(f &gt;= min &amp;&amp; f &lt;= max) so that NaN, which fails every comparison,
	/// is rejected too; text that is not a number makes float.Parse throw instead.
	/// </summary>
	static float Number (string s, float min, float max) {
		float f = float.Parse (s, CultureInfo.InvariantCulture);
		if (!(f >= min && f <= max)) throw new System.ArgumentException (s + " is not from " + min + " to " + max);
		return f;
	}

	// Carries out one typed command; a bad one throws.
	public static void Do (string line) {
		// Splits at the first space: "stick 0.5 -1" gives command stick and arg "0.5 -1", while a
		// line without spaces is trimmed and used whole.
		int space = line.IndexOf (' ');
		string command = space < 0 ? line.Trim () : line.Substring (0, space), arg = space < 0 ? string.Empty : line.Substring (space + 1);
		switch (command) {
		case "click":
			// The menu scene's mainManage is taken first, otherwise the city's gameManage; with
			// neither, manager is null and the next line throws.
			MonoBehaviour manager = Object.FindObjectsOfType<mainManage> ().FirstOrDefault () as MonoBehaviour ?? Object.FindObjectsOfType<gameManage> ().FirstOrDefault ();
			// Only public instance methods declared on the manager's own class count, matched by
			// exact, case-sensitive name.
			MethodInfo button = manager.GetType ().GetMethod (arg.Trim (), BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
				?? throw new System.ArgumentException ("no button " + arg);
			// A method with parameters gets the active btnLock named like the method; First throws
			// when there is none.
			object[] lockArg = button.GetParameters ().Length == 0 ? null : new object[] { Object.FindObjectsOfType<btnLock> ().First (b => b.name == button.Name) };
			// DoNotWrapExceptions lets the button's own exception reach Main's error message
			// instead of a TargetInvocationException.
			button.Invoke (manager, BindingFlags.DoNotWrapExceptions, null, lockArg, null);
			break;
		case "type":
			// Single throws unless exactly one active InputField exists, and only the menu scene's
			// Myname is one.
			Object.FindObjectsOfType<InputField> ().Single ().text = arg;
			break;
		case "key":
			// TryParse ignores case but also accepts numbers, so IsDefined is needed to reject a
			// value such as 7 that names no key.
			if (!System.Enum.TryParse (arg.Trim (), true, out KeyCode key) || !System.Enum.IsDefined (key)) throw new System.ArgumentException ("no key " + arg);
			Input.Press (key);
			break;
		case "stick":
			var xz = arg.Split (' ', System.StringSplitOptions.RemoveEmptyEntries);
			if (xz.Length != 2) throw new System.ArgumentException ("stick takes X and Z");
			var stick = new Vector2 (Number (xz [0], -1, 1), Number (xz [1], -1, 1));
			Object.FindObjectsOfType<ETCJoystick> ().Single ().stick = stick;
			break;
		case "wait":
			// Runs frames paced to real time: "wait 2" runs Math.Round (2 / 0.02) = 100 frames,
			// and lines typed meanwhile wait in the queue.
			Loop.Run (Number (arg, 0, 3600), true);
			break;
		case "show":
			System.Console.Write (Show ());
			break;
		case "":
			break;
		default:
			throw new System.ArgumentException ("unknown command " + command);
		}
	}

	static void Main () {
		// Build must come first, since LoadScene calls the scene builder that Build registers; the
		// first Frame then starts the menu's behaviours.
		Build ();
		SceneManager.LoadScene ("main");
		Loop.Frame ();
		var lines = new BlockingCollection<string> ();
		// Console input is read on a background thread so that frames keep running while nobody
		// types; end of input completes the collection.
		new Thread (() => {
			for (string l; (l = System.Console.ReadLine ()) != null;) lines.Add (l);
			lines.CompleteAdding ();
		}) { IsBackground = true }.Start ();
		while (!lines.IsCompleted) {
			try {
				// Waits at most one frame step (20 ms) for a command, then runs one frame whether
				// or not a command came, so idle time advances roughly in real time.
				if (lines.TryTake (out var line, (int)(Loop.step * 1000))) Do (line);
				Loop.Frame ();
			} catch (System.Exception ex) {
				System.Console.WriteLine ("error: " + ex.Message);
			}
		}
		PlayerPrefs.Save ();
	}
}
