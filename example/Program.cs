// The host's part, in place of the engine's scene and the headset: builds the dinner party in code as
// level 0, runs the frames, and for each line read turns the player's head to the object of that name
// and nods it.
using System;
using UnityEngine;

/// <summary>
/// Build fills these static fields, and Main, Run, Nod and the tests reach the scene only through
/// them.
/// </summary>
public static class Program
{
	public static GameObject head;
	public static Menu menu;
	public static GameStatusController game;
	/// <summary>
	/// Holds the name of the last texture Run printed. It starts null, so the first named texture
	/// shown gets printed.
	/// </summary>
	static string screen;

	public static void Main ()
	{
		// Build is stored under index 0 before LoadLevel(0), which is given only the index.
		Application.levels[0] = Build;
		Application.LoadLevel(0);
		// One frame runs before any input is read, so the menu's first screen prints without
		// waiting for a line.
		Run(1);
		// Reading stops at end of input, and trimming keeps stray spaces out of the lookup by
		// name.
		for(string line; (line = Console.ReadLine()) != null;)
			Nod(line.Trim());
	}

	public static void Run (int frames)
	{
		for(int i = 0; i < frames; i++)
		{
			Application.RunFrame();
			var shown = menu.renderer.material.mainTexture;
			// The texture's implicit bool check skips frames with no texture, and the assignment
			// inside the message records the name just printed.
			if(shown && shown.name != screen)
				Console.WriteLine("screen: " + (screen = shown.name));
		}
	}

	/// <summary>Faces the object, dips the head and brings it back up, then lets every sequence run out.</summary>
	public static void Nod (string name, int after = 3000)
	{
		var target = GameObject.Find(name);
		if(!target)
		{
			Console.WriteLine("nothing here is called " + name);
			return;
		}
		// Looks along the vector from head to target. For the menu at (0, 1.6, 2), seen from the
		// head at (0, 1.6, 0), that vector is (0, 0, 2), straight ahead.
		var face = Quaternion.LookRotation(target.transform.position - head.transform.position);
		head.transform.rotation = face;
		Run(40);
		// Tilts 30 degrees about the local x axis. When facing level, this drops the forward y
		// from 0 to about -0.5, a larger dip than NodListener's default dipAmount of 0.2.
		head.transform.rotation = face * Quaternion.AngleAxis(30, new Vector3(1, 0, 0));
		// The head stays down for only 10 frames before coming back, which the tests show counts
		// as one nod.
		Run(10);
		head.transform.rotation = face;
		// Runs 3000 frames after the nod by default, and tests pass fewer to act again sooner.
		Run(after);
	}

	static GameObject Make (string name, float x, float y, float z)
	{
		var o = new GameObject(name);
		o.transform.position = new Vector3(x, y, z);
		return o;
	}

	static GameObject Person (string name, float x, float z)
	{
		var o = Make(name, x, 1, z);
		o.AddComponent<Animation>();
		// Steps reads this scheduler from the object, so objects built with Make alone get a null
		// animScheduler.
		o.AddComponent<CharacterAnimScheduler>();
		return o;
	}

	static void Sound (GameObject o, string clip)
	{
		o.AddComponent<AudioSource>().clip = new AudioClip { name = clip };
	}

	/// <summary>A controller of steps, each a waypoint, a look point or null, a time in frames and a trigger action.</summary>
	public static MyCharacterController Steps (GameObject o, params object[] steps)
	{
		var c = o.AddComponent<MyCharacterController>();
		// Every four arguments form one step, and any remainder is dropped, so Guest's twelve
		// arguments give three steps.
		int n = steps.Length / 4;
		c.controller = game;
		c.label = o.name;
		c.speed = 2;
		c.animScheduler = o.GetComponent(typeof(CharacterAnimScheduler)) as CharacterAnimScheduler;
		c.waypoints = new Transform[n];
		c.lookpoints = new Transform[n];
		c.times = new int[n];
		c.anims = new string[n];
		c.sounds = new AudioClip[n];
		c.soundsDontLoop = new bool[n];
		c.randomTalkSound = new bool[n];
		c.triggers = new string[n];
		for(int i = 0; i < n; i++)
		{
			c.waypoints[i] = steps[4 * i] as Transform;
			c.lookpoints[i] = steps[4 * i + 1] as Transform;
			// The time must be a boxed int, because unboxing any other type, such as a float,
			// throws InvalidCastException.
			c.times[i] = (int)steps[4 * i + 2];
			c.triggers[i] = steps[4 * i + 3] as string;
			// Every step starts as idle, and the sound and flag arrays keep their default nulls
			// and false.
			c.anims[i] = "idle";
		}
		return c;
	}

	static GameObject Guest (string name, float x, float z, Transform spot, string action)
	{
		var o = Person(name, x, z);
		o.tag = "AI";
		o.AddComponent<Collider>();
		var home = Make(name + "Home", x, 1, z).transform;
		var c = Steps(o, home, null, -1, "", spot, null, 30, action, home, null, -1, "");
		c.walkSound = new AudioClip { name = "footsteps" };
		c.activator = o.AddComponent<NodActivatee>();
		c.activator.myParent = c;
		return o;
	}

	/// <summary>
	/// Each call adds another controller to the colonel's single object, all sharing one home
	/// marker.
	/// </summary>
	static MyCharacterController ColonelSteps (Transform home, Transform spot, Transform look, string action)
	{
		var c = Steps(game.colonelObj, home, null, -1, "", spot, look, 30, action, home, null, -1, "");
		c.suppressInitialStuff = c.becomeInactiveWhenFinished = true;
		return c;
	}

	static GameObject Prop (string name, Transform holder)
	{
		var o = Make(name, holder.position.x, holder.position.y, holder.position.z);
		o.AddComponent<MeshRenderer>();
		return o;
	}

	public static void Build ()
	{
		head = Make("head", 0, 1.6f, 0);
		var selector = head.AddComponent<NPCSelector>();
		head.AddComponent<NodListener>();

		var menuObj = Make("menu", 0, 1.6f, 2);
		menuObj.tag = "Menu";
		menuObj.AddComponent<MeshRenderer>();
		menuObj.AddComponent<Collider>();
		menu = menuObj.AddComponent<Menu>();
		menu.selector = selector;
		selector.menu = menu;
		menu.p1 = Make("p1", 0, 1.6f, 2).transform;
		menu.p2 = Make("p2", 0, 50, 2).transform;
		menu.intro = new Texture { name = "intro" };
		menu.gameWon = new Texture { name = "gameWon" };
		menu.gameLostInnocent = new Texture { name = "gameLostInnocent" };
		menu.gameLostMood = new Texture { name = "gameLostMood" };

		game = Make("game", 0, 0, 0).AddComponent<GameStatusController>();
		game.menu = menu;
		game.lightningAudioClip = new AudioClip { name = "thunder" };
		var mantle = Make("mantle", 4, 1, 0).transform;
		var table = Make("table", 2, 1, 1).transform;
		var underChandelier = Make("underChandelier", -3, 1, 3).transform;

		game.colonelObj = Person("colonel", 3, 2);
		Sound(game.colonelObj, "gunshot");
		game.hostObj = Person("host", -1, 3);
		game.hostWifeObj = Person("wife", -3, 3);
		Steps(game.hostWifeObj, underChandelier, null, -1, "");

		game.screwObj = Make("screw", -4, 1, 2);
		var screw = game.screwObj.transform;
		// The screw stays put across its three steps, and the middle step fires loosenChandelier2
		// with time 10.
		Steps(game.screwObj, screw, null, -1, "", screw, null, 10, "loosenChandelier2", screw, null, -1, "");
		game.chanObj = Make("chandelier", -3, 3, 3);
		game.chanObj.AddComponent<PropWaggler>();
		Sound(game.chanObj, "crash");
		// Speed is raised to 5 on the returned controller after Steps set it to 2.
		Steps(game.chanObj, Make("ceiling", -3, 3, 3).transform, null, -1, "", Make("floor", -3, 0.5f, 3).transform, null, -1, "").speed = 5;

		game.adaObj = Guest("ada", -2, -1, screw, "loosenChandelier");
		game.billObj = Guest("bill", -1, -2, mantle, "loadGun");
		game.ericObj = Guest("eric", 0, -3, mantle, "sabotageGun");
		game.chuckObj = Guest("chuck", 1, -2, game.colonelObj.transform, "serveBrandy");
		game.delilahObj = Guest("delilah", 2, -1, table, "spillWine");

		var colonel = Make("colonelHome", 3, 1, 2).transform;
		ColonelSteps(colonel, mantle, null, "takeGun");
		ColonelSteps(colonel, colonel, null, "drinkBrandy");
		ColonelSteps(colonel, colonel, game.chanObj.transform, "shootChandelier");
		ColonelSteps(colonel, colonel, null, "startArgument");

		var host = Make("hostHome", -1, 1, 3).transform;
		var byColonel = Make("byColonel", 2, 1, 2).transform;
		Steps(game.hostObj, host, null, -1, "", underChandelier, null, -1, "");
		// The last two host controllers end by the colonel, where their intervention and argument
		// steps fire.
		Steps(game.hostObj, host, null, -1, "", byColonel, null, 30, "intervention", byColonel, null, -1, "");
		Steps(game.hostObj, byColonel, null, -1, "", byColonel, null, 30, "argument", byColonel, null, -1, "");

		game.colonelGHand = game.colonelBHand = game.colonelObj.transform;
		game.chuckHand = game.chuckObj.transform;
		game.delilahHand = game.delilahObj.transform;
		game.hostHand = game.hostObj.transform;
		game.mantleHand = mantle;
		game.tableHandD = game.tableHandC = table;
		game.wineObj = Prop("wine", game.delilahHand);
		game.gunObj = Prop("gun", mantle);
		game.sabotagedGunObj = Prop("sabotagedGun", mantle);
		(game.sabotagedGunObj.GetComponent(typeof(MeshRenderer)) as MeshRenderer).enabled = false;
		game.brandyObj = Prop("brandy", game.chuckHand);
	}
}
