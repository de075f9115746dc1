/*
 * Drives the game's menu ("main") and level ("gameCity") scenes through a host and checks what
 * they show and save. Each test seeds PlayerPrefs, loads a scene, sends commands with Host.Do,
 * advances frames or seconds with Loop, then reads the screen from Host.Show as lines of "label:
 * text" plus one "shown:" list of visible objects. PlayerPrefs, Time.timeScale and the loaded
 * scene are shared by every test, so the assembly attribute below runs them one at a time.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {
	/// <summary>
	/// Runs once, before the first test, so every test uses the same built host.
	/// </summary>
	static GameTests () => Host.Build ();

	/// <summary>
	/// xUnit creates a new instance for each test, so saved keys and a paused time scale from one
	/// test never reach the next.
	/// </summary>
	public GameTests () {
		PlayerPrefs.DeleteAll ();
		Time.timeScale = 1;
	}

	/// <summary>
	/// Saved ints are written before the scene loads, so its startup code reads them.
	/// </summary>
	static void Load (string scene, params (string key, int value)[] saved) {
		foreach (var (key, value) in saved) PlayerPrefs.SetInt (key, value);
		SceneManager.LoadScene (scene);
		// Two frames, so that those bitten in the first have started.
		Loop.Frame ();
		Loop.Frame ();
	}

	// As the host does: each command, then a frame.
	static void Do (params string[] commands) {
		// Commands run in order, each after the frame of the one before, so "type Bob" is in the
		// field when "click btnPlay" runs.
		foreach (var command in commands) {
			Host.Do (command);
			Loop.Frame ();
		}
	}

	static string[] Lines () => Host.Show ().Split ('\n');
	/// <summary>
	/// Takes the text after "shown:" and splits it on commas, so "shown: propertyUI" gives
	/// ["propertyUI"]; First throws if no such line exists.
	/// </summary>
	static string[] Shown () => Lines ().First (l => l.StartsWith ("shown:")).Substring (6).Split (',').Select (s => s.Trim ()).ToArray ();
	static T[] All<T> () => Object.FindObjectsOfType<T> ();
	/// <summary>
	/// Single throws unless exactly one player exists.
	/// </summary>
	static player Player => All<player> ().Single ();
	/// <summary>
	/// A horde is every zombie whose target is the leader's transform; player and enemy transforms
	/// both lead hordes.
	/// </summary>
	static zombie[] Horde (Transform leader) => All<zombie> ().Where (z => z.target == leader).ToArray ();
	/// <summary>
	/// Reads the number after the 10 characters of "coinText: ", so "coinText: 30" gives 30.
	/// </summary>
	static int Coins () => int.Parse (Lines ().First (l => l.StartsWith ("coinText: ")).Substring (10));

	// Again while any is left: one bitten this frame starts with full HP in the next.
	static void Kill (Transform leader) {
		while (Horde (leader).Length > 0) {
			// 10000 is far above any HP these tests set up, such as 100 or 200.
			foreach (var z in Horde (leader)) z.GetComponent<HPshow> ().hit (10000);
			Loop.Frame ();
		}
	}

	/// <summary>
	/// Removes every townsperson and enemy so nothing bites or fights the player's horde;
	/// Object.Destroy only takes effect after the current frame.
	/// </summary>
	static player Alone () {
		foreach (var o in All<people> ().Cast<Component> ().Concat (All<enemy> ())) Object.Destroy (o.gameObject);
		return Player;
	}

	[Fact]
	public void MenuOpensWithSavedStateAndAPreview () {
		PlayerPrefs.SetString ("PName", "Ann");
		Load ("main", ("coin", 30));
		// Loading the menu writes defaults: level 1 and the first zombie type unlocked.
		Assert.Equal (1, PlayerPrefs.GetInt ("level"));
		Assert.Equal (1, PlayerPrefs.GetInt ("zombie0"));
		var screen = Lines ();
		foreach (var line in new[] { "coinText: 30", "skillText: Walker: a plain biter", "priceSpeed: 50", "priceLife: 10", "priceAtk: 10", "lifeSlider: 0.0", "Myname: Ann", "shown: propertyUI" })
			Assert.Contains (line, screen);
		var preview = All<zombie> ().Single ();
		// The birth effect is parented to the one preview zombie.
		Assert.Same (preview.transform, All<existTime> ().Single ().transform.parent);
	}

	[Fact]
	public void BrowsingWrapsBothWaysWithPricesAndLocks () {
		Load ("main");
		// Previous from the first type wraps to the last, which stays locked until level 3.
		Do ("click btnPrevious");
		Assert.Contains ("unlockText: Unlock at the third level 3", Lines ());
		Assert.Equal (new[] { "lockText" }, Shown ());
		// Next wraps back to the first type, then the second, whose life price is 12 instead of
		// 10.
		Do ("click btnNext", "click btnNext");
		Assert.Contains ("skillText: Runner: hits harder", Lines ());
		Assert.Contains ("priceLife: 12", Lines ());
		// Browsing replaces the preview instead of adding zombies.
		Assert.Single (All<zombie> ());
	}

	[Fact]
	public void UpgradeSpeedPaysSavesAndStopsAtTen () {
		Load ("main", ("coin", 120));
		// 120 - 50 = 70; level 1 fills the slider to 0.1 and the next price is 100.
		Do ("click btnUpgradeSpeed");
		Assert.Equal (70, PlayerPrefs.GetInt ("coin"));
		Assert.Equal (1, PlayerPrefs.GetInt ("speedLevel"));
		foreach (var line in new[] { "coinText: 70", "speedSlider: 0.1", "priceSpeed: 100", "succesText: Upgrade Success！" })
			Assert.Contains (line, Lines ());
		// 70 is below 100, so nothing is paid and the no-money panel shows.
		Do ("click btnUpgradeSpeed");
		Assert.Equal (70, PlayerPrefs.GetInt ("coin"));
		Assert.Contains ("noMoneyUI", Shown ());

		Load ("main", ("coin", 1000), ("speedLevel", 9));
		// Level 10 is the top, so the slider is full and the speed price line disappears.
		Do ("click btnUpgradeSpeed");
		Assert.Contains ("speedSlider: 1.0", Lines ());
		Assert.DoesNotContain (Lines (), l => l.StartsWith ("priceSpeed"));
	}

	[Fact]
	public void UpgradeLifeIsSavedForThatTypeOnly () {
		Load ("main", ("coin", 100));
		// The second type's life costs 12, so 100 - 12 = 88, saved under that type's index only.
		Do ("click btnNext", "click btnUpgradeLife");
		Assert.Equal (88, PlayerPrefs.GetInt ("coin"));
		Assert.Equal (1, PlayerPrefs.GetInt ("zombieLifeLevel1"));
		Assert.Equal (0, PlayerPrefs.GetInt ("zombieLifeLevel0"));
		Assert.Contains ("priceLife: 25", Lines ());
	}

	[Fact]
	public void UpgradeAttackIsSavedForThatTypeOnly () {
		Load ("main", ("coin", 15));
		// Attack costs 10 for the first type: 15 - 10 = 5.
		Do ("click btnUpgradeAtk");
		Assert.Equal (5, PlayerPrefs.GetInt ("coin"));
		Assert.Equal (1, PlayerPrefs.GetInt ("zombieAtkLevel0"));
		Assert.Equal (0, PlayerPrefs.GetInt ("zombieAtkLevel1"));
		Assert.Contains ("atkSlider: 0.1", Lines ());
	}

	[Fact]
	public void PlayNeedsANameThenLoadsTheCity () {
		Load ("main");
		// A name of only spaces is rejected.
		Do ("type   ", "click btnPlay");
		Assert.Contains ("skillText: Enter Name...", Lines ());
		Assert.Contains ("warning", Shown ());
		Do ("type Bob", "click btnPlay");
		Assert.Equal ("Bob", PlayerPrefs.GetString ("PName"));
		Assert.Contains ("skillText: Connecting...", Lines ());
		// The status text changes after 4 seconds and the city scene is up 2 seconds later.
		Loop.Run (4);
		Assert.Contains ("skillText: Negotiating Speed...", Lines ());
		Loop.Run (2);
		Assert.Single (All<gameManage> ());
	}

	[Fact]
	public void DeleteWhileTypingTheNameKeepsTheSave () {
		Load ("main", ("coin", 5));
		// Delete, in the menu or in a level, must leave the save intact.
		Do ("type Ann", "key Delete");
		Assert.Equal (5, PlayerPrefs.GetInt ("coin"));
		Load ("gameCity", ("level", 2));
		Do ("key Delete");
		Assert.Equal (2, PlayerPrefs.GetInt ("level"));
	}

	[Fact]
	public void LevelStartsWithItsHordes () {
		Load ("gameCity", ("level", 3), ("coin", 7), ("speedLevel", 2));
		Assert.Contains ("levelText: Level  3 - Nagasaki", Lines ());
		Assert.DoesNotContain ("controlTis", Shown ());
		var enemies = All<enemy> ();
		// Level 3 places three enemy hordes on distinct points out of the eight walk points, each
		// with its own color.
		Assert.Equal (3, enemies.Length);
		var walkPoints = GameObject.FindGameObjectsWithTag ("enemyWalkPoint").Select (w => w.transform.position).ToArray ();
		Assert.Equal (8, walkPoints.Length);
		Assert.All (enemies, e => Assert.Contains (e.transform.position, walkPoints));
		Assert.Equal (3, enemies.Select (e => e.transform.position).Distinct ().Count ());
		Assert.Equal (3, enemies.Select (e => e.zombieColor).Distinct ().Count ());
		Assert.All (enemies, e => Assert.All (Horde (e.transform), z => Assert.Same (e.zombieColor, z.body.material.mainTexture)));
		// Each enemy horde starts with 4 to 7 zombies.
		Assert.All (enemies, e => Assert.InRange (e.zombieCount, 4, 7));
		Assert.Equal (3, All<name> ().Length);
		Assert.Equal (3, Lines ().Count (l => l.StartsWith ("nameInUI: ")));
		// Speed level 2 gives a speed of 7.2 to the player and every zombie in its horde.
		Assert.Equal (7.2f, Player.etc.tmSpeed);
		// The horde is 5 plus however many coins were earned since load, e.g. 7 saved and 9 shown
		// means 7 zombies.
		Assert.Equal (5 + Coins () - 7, Horde (Player.transform).Length);
		Assert.All (Horde (Player.transform), z => Assert.Equal (7.2f, z.cpz.agent.speed));

		Load ("gameCity", ("level", 1));
		Assert.Contains ("controlTis", Shown ());
		Assert.Contains ("playTis", Shown ());
		// Level 1 shows both tips and has one enemy with 2 zombies.
		Assert.Equal (2, All<enemy> ().Single ().zombieCount);
	}

	[Fact]
	public void SavedUpgradesRaiseOnlyThePlayersZombies () {
		// Life level 10 and attack level 5 give the player's zombies 200 HP and 15 attack; enemy
		// zombies stay at 100 HP.
		Load ("gameCity", ("level", 1), ("zombieLifeLevel0", 10), ("zombieAtkLevel0", 5));
		Assert.All (Horde (Player.transform), z => Assert.Equal ((200f, 15f), (z.GetComponent<HPshow> ().HP, z.atk)));
		Assert.All (Horde (All<enemy> ().Single ().transform), z => Assert.Equal (100, z.GetComponent<HPshow> ().HP));
	}

	[Fact]
	public void JoystickSteersTheHordeAndItsSizeShowsInItsScale () {
		Load ("gameCity", ("level", 1), ("speedLevel", 1));
		var p = Alone ();
		Do ("stick 1 0");
		// With speed level 1, one second of full stick to the right moves the player to x between
		// 5.3 and 5.5.
		Loop.Run (1);
		Assert.InRange (p.transform.position.x, 5.3f, 5.5f);
		Do ("stick 0 0");
		Loop.Run (2);
		// After release, every zombie gathers within 0.1 of the player.
		Assert.All (Horde (p.transform), z => Assert.True (Vector3.Distance (z.transform.position, p.transform.position) < 0.1f));
		// The target-point scale stays 1 up to 9 zombies and becomes 2 at 10.
		for (int n = Horde (p.transform).Length; n < 9; n++) p.zombieAdd ();
		Assert.Equal (1, p.targetPoints.localScale.x);
		p.zombieAdd ();
		Assert.Equal (2, p.targetPoints.localScale.x);
	}

	[Fact]
	public void EnemyWandersThenGoesForThePlayer () {
		Load ("gameCity", ("level", 1));
		var e = All<enemy> ().Single ();
		foreach (var person in All<people> ()) Object.Destroy (person.gameObject);
		var p = Player;
		// Puts the player far out of the enemy's reach, so it only wanders.
		p.transform.position = new Vector3 (300, 0, 300);
		var start = e.transform.position;
		float farthest = 0;
		for (int i = 0; i < 60; i++) {
			Loop.Run (1);
			farthest = System.Math.Max (farthest, Vector3.Distance (start, e.transform.position));
		}
		Assert.True (farthest > 10);
		// Within range for longer than the check interval, then left standing.
		for (int i = 0; i < 155; i++) {
			p.transform.position = e.transform.position + new Vector3 (8, 0, 0);
			Loop.Frame ();
		}
		// The player stays put and the enemy must close to within 3.
		Loop.Run (3.5f);
		Assert.True (Vector3.Distance (p.transform.position, e.transform.position) < 3);
	}

	[Fact]
	public void TownspeopleFleeAndCowerAndScream () {
		Load ("gameCity", ("level", 1));
		Assert.Contains ("sounds: scream", Host.Show ());
		// Picks a person more than 10 from every zombie, so nobody bites it at once.
		var person = All<people> ().First (q => All<zombie> ().All (z => Vector3.Distance (q.transform.position, z.transform.position) > 10));
		var p = Player;
		var at = p.transform.position = person.transform.position + new Vector3 (4, 0, 0);
		foreach (var z in Horde (p.transform)) z.transform.position = at;
		Loop.Run (8);
		// After 8 seconds the person has fled more than 6 from the player and plays an afraid
		// animation numbered 1 to 3.
		Assert.True (Vector3.Distance (person.transform.position, at) > 6);
		Assert.InRange (person.ani.integers ["afraid"], 1, 3);

		var error = new System.IO.StringWriter ();
		var console = System.Console.Error;
		// The error stream is swapped to capture what playing an unknown sound writes, and
		// restored before the assertion.
		System.Console.SetError (error);
		All<soundResources> ().Single ().play ("missing");
		System.Console.SetError (console);
		Assert.Equal ("1", error.ToString ().Trim ());
	}

	[Fact]
	public void BittenPeopleJoinTheBitersHorde () {
		Load ("gameCity", ("level", 1));
		var p = Player;
		var e = All<enemy> ().Single ();
		int before = Horde (p.transform).Length, coins = Coins ();
		// The person is kept away from the enemy horde, so only the player's horde can bite it.
		var person = All<people> ().First (q => Vector3.Distance (q.transform.position, e.transform.position) > 10);
		p.transform.position = Horde (p.transform) [0].transform.position = person.transform.position;
		Loop.Frame ();
		// A bite destroys the person in one frame and adds 1 to 5 red zombies, each worth one
		// coin.
		Assert.False (person);
		int gained = Horde (p.transform).Length - before;
		Assert.InRange (gained, 1, 5);
		Assert.Equal (coins + gained, Coins ());
		Assert.All (Horde (p.transform), z => Assert.True (z.isPlayer && z.body.material.mainTexture.name == "red"));

		var bitten = All<people> ().First ();
		Horde (e.transform) [0].transform.position = bitten.transform.position;
		Loop.Frame ();
		Assert.False (bitten);
		// The enemy's bite grows its horde past its 2 starting zombies in the enemy's color, and
		// earns the player nothing.
		Assert.True (Horde (e.transform).Length > 2);
		Assert.All (Horde (e.transform), z => Assert.Same (e.zombieColor, z.body.material.mainTexture));
		Assert.Equal (coins + gained, Coins ());
	}

	[Fact]
	public void HordesFightAndTheDeadLowerTheirHorde () {
		Load ("gameCity", ("level", 1));
		var p = Player;
		var e = All<enemy> ().Single ();
		foreach (var person in All<people> ()) Object.Destroy (person.gameObject);
		var hp = Horde (p.transform) [0].GetComponent<HPshow> ();
		hp.hit (1);
		// A hit shows red blood for under 3 seconds; it is gone by 3.1.
		Loop.Run (2.9f);
		Assert.Contains (GUI.drawn, d => d.texture.name == "blood_red");
		Loop.Run (0.2f);
		Assert.Empty (GUI.drawn);

		p.transform.position = e.transform.position;
		foreach (var z in Horde (p.transform)) z.transform.position = e.transform.position;
		// Half a second together is enough for both hordes to lose HP and for green blood to show.
		Loop.Run (0.5f);
		Assert.Contains (Horde (e.transform), z => z.GetComponent<HPshow> ().HP < z.life);
		Assert.Contains (Horde (p.transform), z => z.GetComponent<HPshow> ().HP < z.life);
		Assert.Contains (GUI.drawn, d => d.texture.name == "blood_green");
		while (Horde (p.transform).Length < 10) p.addZombie ();
		Assert.Equal (2, p.targetPoints.localScale.x);
		var victim = Horde (p.transform) [0];
		victim.GetComponent<HPshow> ().hit (1000);
		Loop.Frame ();
		Assert.False (victim);
		// One death drops the horde from 10 to 9, and the scale back from 2 to 1.
		Assert.Equal (9, Horde (p.transform).Length);
		Assert.Equal (1, p.targetPoints.localScale.x);
	}

	[Fact]
	public void DestroyingEveryEnemyHordeWinsTheLevel () {
		Load ("gameCity", ("level", 2), ("coin", 3));
		var enemies = All<enemy> ();
		Assert.Equal (2, enemies.Length);
		string first = enemies [0].nameText;
		Kill (enemies [0].transform);
		// The announcement uses the enemy's name up to its first '<'; only one name label remains.
		Assert.Contains ("showText: " + first.Substring (0, first.IndexOf ('<')) + "'s Zombie's Zombies Destroyed", Lines ());
		Assert.Single (All<name> ());
		Assert.Single (Lines (), l => l.StartsWith ("nameInUI: "));
		Loop.Run (2.1f);
		Assert.DoesNotContain ("gameWinUI", Shown ());

		Kill (enemies [1].transform);
		int coins = Coins ();
		// The win panel appears 2 seconds after the last enemy horde dies, pays 70 onto the coins
		// shown at that moment and saves level 3.
		Loop.Run (1.9f);
		Assert.DoesNotContain ("gameWinUI", Shown ());
		Loop.Run (0.2f);
		Assert.Contains ("gameWinUI", Shown ());
		Assert.Contains ("rewardText: +70", Lines ());
		Assert.Equal (coins + 70, PlayerPrefs.GetInt ("coin"));
		Assert.Equal (3, PlayerPrefs.GetInt ("level"));

		Do ("click btnNext");
		Assert.Contains ("winText: Congratulations on being King of Zombies", Lines ());
		// After the congratulation text, level 3 loads within 5 seconds.
		Loop.Run (5);
		Assert.Contains ("levelText: Level  3 - Nagasaki", Lines ());
	}

	[Fact]
	public void LosingTheLastZombieLosesAndRestartReloads () {
		Load ("gameCity", ("level", 1), ("coin", 4));
		var game = All<gameManage> ().Single ();
		Kill (Player.transform);
		// Losing hides the arrow and saves the coin count shown.
		Assert.DoesNotContain ("jiantou", Shown ());
		Assert.Equal (Coins (), PlayerPrefs.GetInt ("coin"));
		Loop.Run (1.9f);
		Assert.DoesNotContain ("gameLoseUI", Shown ());
		Loop.Run (0.2f);
		Assert.Contains ("buttonRestart", Shown ());

		// Restart hides its button, shows status texts 2 and 4 seconds later, and reloads level 1
		// by 5 seconds, destroying the old manager.
		Do ("click btnRestart");
		Assert.Contains ("failText: Your zombies were destroyed", Lines ());
		Assert.DoesNotContain ("buttonRestart", Shown ());
		Loop.Run (2);
		Assert.Contains ("failText: Connecting...", Lines ());
		Loop.Run (2);
		Assert.Contains ("failText: Negotiating Speed...", Lines ());
		Loop.Run (1);
		Assert.False (game);
		Assert.DoesNotContain ("gameLoseUI", Shown ());
		Assert.Contains ("levelText: Level  1 - walker", Lines ());
	}

	[Fact]
	public void SkillsWorkAgainAfterTheirCooldown () {
		Load ("gameCity", ("level", 1));
		var p = Alone ();
		var z = Horde (p.transform) [0];
		var hp = z.GetComponent<HPshow> ();
		hp.hit (50);
		Do ("click btnRecover");
		Assert.Equal (z.life, hp.HP);
		hp.hit (50);
		// Within the 15-second cooldown a second heal does nothing.
		Do ("click btnRecover");
		Assert.Equal (z.life - 50, hp.HP);
		Assert.Contains ("cd: 15", Lines ());
		Loop.Run (15);
		Do ("click btnRecover");
		Assert.Equal (z.life, hp.HP);

		int n = Horde (p.transform).Length;
		// The second add is ignored until 10 seconds have passed.
		Do ("click btnAddZombie", "click btnAddZombie");
		Assert.Equal (n + 1, Horde (p.transform).Length);
		Loop.Run (10);
		Do ("click btnAddZombie");
		Assert.Equal (n + 2, Horde (p.transform).Length);

		Do ("click btnSpeed");
		Assert.Equal (9, p.etc.tmSpeed);
		var clock = Stopwatch.StartNew ();
		// The boost is waited out in real time, with frames between sleeps, and must end between
		// 4.5 and 7 seconds.
		while (p.etc.tmSpeed != 4 && clock.Elapsed.TotalSeconds < 7) {
			Thread.Sleep (50);
			Loop.Frame ();
		}
		Assert.InRange (clock.Elapsed.TotalSeconds, 4.5, 7);
		// Still cooling down, so speed stays 4 until 20 more seconds pass.
		Do ("click btnSpeed");
		Assert.Equal (4, p.etc.tmSpeed);
		Loop.Run (20);
		Do ("click btnSpeed");
		Assert.Equal (9, p.etc.tmSpeed);
	}

	[Fact]
	public void PauseStopsTimeResumeGoesOnMainReturns () {
		Load ("gameCity", ("level", 1));
		var p = Player;
		Do ("stick 1 0", "click btnPause");
		var at = p.transform.position;
		float time = Time.time;
		Loop.Run (1);
		// While paused, neither the player nor Time.time moves.
		Assert.Equal ((at, time), (p.transform.position, Time.time));
		Do ("click btnResume");
		Loop.Run (1);
		Assert.True (p.transform.position.x > at.x + 3);
		Do ("click btnPause", "click btnMain");
		// Leaving to the menu from pause restores the time scale to 1.
		Assert.Equal (1, Time.timeScale);
		Assert.Single (All<mainManage> ());
	}

	[Fact]
	public void BirthEffectAndNameLabelsGoAway () {
		Load ("main");
		Loop.Run (1.9f);
		// The birth effect lasts 2 seconds.
		Assert.Single (All<existTime> ());
		Loop.Run (0.1f);
		Assert.Empty (All<existTime> ());

		Load ("gameCity", ("level", 1));
		var e = All<enemy> ().Single ();
		var label = All<name> ().Single ();
		e.transform.position = new Vector3 (5, 0, 5);
		Loop.Frame ();
		// The name label follows its enemy, 0.5 behind on z, and is destroyed with it.
		Assert.Equal (new Vector3 (5, 0, 4.5f), label.transform.position);
		Object.Destroy (e.gameObject);
		Loop.Frame ();
		Assert.False (label);
	}
}
