/*
 * Runs xUnit tests against the scene that Program.Build makes. xUnit creates a new instance for
 * each test, so the constructor reloads level 0 and runs two frames before every test. Parallel
 * runs are turned off for the assembly because all tests share Program's static head, menu and
 * game. Tests advance frames directly or through Program.Run and Nod, fire controllers or game
 * actions, then check flags, renderers, positions and the menu's texture.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The scripts as the example's scene joins them; each test starts on a fresh level 0.</summary>
public class ScriptTests
{
	public ScriptTests ()
	{
		Application.levels[0] = Program.Build;
		Application.LoadLevel(0);
		Program.Run(2);
	}

	static T Get<T> (GameObject o) where T : Component
	{
		return o.GetComponent(typeof(T)) as T;
	}

	static GameStatusController game { get { return Program.game; } }

	static bool Flag (string name)
	{
		return (bool)game.flags[name];
	}

	/// <summary>
	/// Gives up quietly after 5000 frames, so a condition that never holds shows up only in the
	/// assertions that follow.
	/// </summary>
	static void RunUntil (System.Func<bool> done)
	{
		for(int i = 0; i < 5000 && !done(); i++)
			Application.RunFrame();
	}

	/// <summary>Bill takes the lock and Eric queues behind him; returns where Eric waits.</summary>
	static Vector3 EricQueuedBehindBill ()
	{
		var eric = game.ericObj.transform.position;
		// The frame between the two triggers puts Bill's trigger a frame ahead of Eric's.
		Get<MyCharacterController>(game.billObj).Trigger();
		Application.RunFrame();
		Get<MyCharacterController>(game.ericObj).Trigger();
		return eric;
	}

	/// <summary>
	/// NodListener sets nodding for a single frame per nod, so counting those frames counts the
	/// nods.
	/// </summary>
	static int Nods (NodListener listener, int frames)
	{
		int nods = 0;
		for(int i = 0; i < frames; i++)
		{
			Application.RunFrame();
			if(listener.nodding)
				nods++;
		}
		return nods;
	}

	[Fact]
	public void A_dip_that_comes_back_up_is_one_nod_and_a_head_that_stays_down_none ()
	{
		var head = Program.head.transform;
		var listener = Get<NodListener>(Program.head);
		var ahead = head.rotation;
		var down = ahead * Quaternion.AngleAxis(30, new Vector3(1, 0, 0));
		head.rotation = down;
		Assert.Equal(0, Nods(listener, 10));
		head.rotation = ahead;
		Assert.Equal(1, Nods(listener, 40));
		head.rotation = down;
		// The test expects a 100-frame hold to outlast maxTime, so the lowered pose becomes the
		// rest pose and coming back up is no nod.
		Assert.Equal(0, Nods(listener, 100));
		head.rotation = ahead;
		Assert.Equal(0, Nods(listener, 40));
	}

	[Fact]
	public void A_loosened_chandelier_sways_until_its_waggler_is_turned_off ()
	{
		var chandelier = game.chanObj.transform;
		var rest = chandelier.rotation;
		game.DoTriggerAction("loosenChandelier2");
		Application.RunFrame();
		var swung = chandelier.rotation;
		Application.RunFrame();
		Assert.NotEqual(rest, swung);
		// Two frames give two different angles, since the sway follows a sine of the time.
		Assert.NotEqual(swung, chandelier.rotation);
		Get<PropWaggler>(game.chanObj).WaggleTrigger(false);
		swung = chandelier.rotation;
		Application.RunFrame();
		// Once turned off, the object keeps whatever angle it had rather than going back to rest.
		Assert.Equal(swung, chandelier.rotation);
	}

	[Fact]
	public void A_step_with_another_animation_plays_it_through_the_scheduler ()
	{
		Get<MyCharacterController>(game.adaObj).RealTrigger();
		// Right after RealTrigger the first step's idle plays, and one frame later the test
		// expects walk.
		Assert.True(Get<Animation>(game.adaObj).IsPlaying("idle"));
		Application.RunFrame();
		Assert.True(Get<Animation>(game.adaObj).IsPlaying("walk"));
	}

	[Fact]
	public void Ada_bill_delilah_chuck_drop_the_chandelier_on_the_host_and_the_menu_starts_afresh ()
	{
		// The menu is nodded at before the guests, and each Nod runs 3000 frames after its dip.
		foreach(var name in new[] { "menu", "ada", "bill", "delilah", "chuck" })
			Program.Nod(name);
		Assert.Equal("gameWon", Program.menu.renderer.material.mainTexture.name);
		Assert.Equal(-10, game.hostObj.transform.position.y);
		Program.Nod("menu");
		Assert.Equal("intro", Program.menu.renderer.material.mainTexture.name);
		// A second nod at the menu is expected to bring back the intro and set every flag to
		// false.
		Assert.All(game.flags.Values.Cast<bool>(), Assert.False);
	}

	[Theory]
	[InlineData("shootChandelier", "gunLoaded gunSabotaged chandelierLoose", "gameLostInnocent", "colonel")]
	[InlineData("shootChandelier", "gunLoaded wineSpilled", "gameLostMood", "")]
	[InlineData("shootChandelier", "gunLoaded chandelierLoose wineSpilled", "gameWon", "host")]
	[InlineData("shootChandelier", "gunLoaded chandelierLoose", "gameLostInnocent", "wife")]
	[InlineData("shootChandelier", "gunSabotaged chandelierLoose wineSpilled", "gameWon", "host")]
	[InlineData("argument", "gunSabotaged", "gameLostMood", "")]
	[InlineData("argument", "intervened gunSabotaged", "gameWon", "host")]
	[InlineData("argument", "intervened", "gameLostInnocent", "eric")]
	public void Each_ending_shows_its_screen_and_moves_its_victim_below_the_scene (string action, string flagsSet, string screen, string victim)
	{
		// Flags are set directly, without running the guests' sequences. For the row with
		// intervened alone, an argument is expected to end on gameLostInnocent with Eric below the
		// scene.
		foreach(var flag in flagsSet.Split(' '))
			game.flags[flag] = true;
		game.DoTriggerAction(action);
		Program.Run(600);
		Assert.Equal(screen, Program.menu.renderer.material.mainTexture.name);
		var bodies = new[] { game.colonelObj, game.hostObj, game.hostWifeObj, game.ericObj };
		// Victims are those at a y of exactly -10, joined in array order, so no victim gives the
		// empty string.
		Assert.Equal(victim, string.Join(" ", bodies.Where(b => b.transform.position.y == -10).Select(b => b.name)));
	}

	[Fact]
	public void A_taken_gun_follows_the_colonel_and_can_be_neither_loaded_nor_sabotaged ()
	{
		game.DoTriggerAction("takeGun");
		game.DoTriggerAction("loadGun");
		game.DoTriggerAction("sabotageGun");
		Program.Run(20);
		// Once the gun is taken, both later actions are expected to leave their flags false.
		Assert.False(Flag("gunLoaded") || Flag("gunSabotaged"));
		Assert.True(Get<MeshRenderer>(game.gunObj).enabled);
		Assert.True(Vector3.Distance(game.gunObj.transform.position, game.colonelObj.transform.position) < 0.01f);
	}

	[Fact]
	public void Sabotage_swaps_the_gun_meshes_and_an_unknown_action_changes_no_flag ()
	{
		game.DoTriggerAction("sabotageGun");
		Assert.False(Get<MeshRenderer>(game.gunObj).enabled);
		Assert.True(Get<MeshRenderer>(game.sabotagedGunObj).enabled);
		game.flags["gunSabotaged"] = false;
		// Passing a flag's name as the action is expected to set nothing.
		game.DoTriggerAction("gunSabotaged");
		Assert.All(game.flags.Values.Cast<bool>(), Assert.False);
	}

	[Fact]
	public void No_guest_is_chosen_while_a_menu_shows_or_when_disabled_and_a_second_nod_replaces_the_choice ()
	{
		Program.Nod("ada");
		Program.Nod("menu");
		Get<NodActivatee>(game.delilahObj).disabled = true;
		Program.Nod("delilah");
		Assert.False(Flag("chandelierLoose") || Flag("wineSpilled"));
		// Ada's nod runs only 10 frames before Bill's, and the test expects Bill's choice to
		// replace hers.
		Program.Nod("ada", 10);
		Program.Nod("bill");
		Assert.True(Flag("gunLoaded"));
		Assert.False(Flag("chandelierLoose"));
	}

	[Fact]
	public void A_queued_sequence_waits_for_the_lock_and_a_high_priority_one_goes_first ()
	{
		var eric = EricQueuedBehindBill();
		// Delilah's high-priority trigger is expected to run ahead of Eric's queued one, so the
		// wine spills before any sabotage.
		Get<MyCharacterController>(game.delilahObj).TriggerHighPriority();
		RunUntil(() => Flag("gunLoaded"));
		Assert.Equal(eric, game.ericObj.transform.position);
		RunUntil(() => Flag("wineSpilled") || Flag("gunSabotaged"));
		Assert.False(Flag("gunSabotaged"));
	}

	[Fact]
	public void A_sequence_started_silently_through_synchWith_keeps_the_lock_held ()
	{
		var eric = EricQueuedBehindBill();
		var o = new GameObject("leader");
		var leader = Program.Steps(o, o.transform, null, -1, "", o.transform, null, 5000, "");
		// The test expects the screw's sequence to run alongside the leader's and set
		// chandelierLoose while Eric still waits.
		leader.synchWith = game.screwObj;
		Application.RunFrame();
		leader.RealTrigger();
		Program.Run(60);
		Assert.True(Flag("chandelierLoose"));
		Assert.Equal(eric, game.ericObj.transform.position);
	}

	[Fact]
	public void A_repeated_looping_sound_plays_on_until_its_controller_goes_inactive ()
	{
		var o = new GameObject("singer");
		var song = new AudioClip { name = "song" };
		var singer = Program.Steps(o, o.transform, null, 5, "", o.transform, null, 5, "", o.transform, null, -1, "");
		// Every step gets the same clip. After 8 frames it is expected to be playing, and after
		// 16, once the controller is inactive, to be silent.
		singer.sounds = new[] { song, song, song };
		singer.becomeInactiveWhenFinished = true;
		Program.Run(8);
		Assert.True(Get<AudioSource>(o).isPlaying);
		Program.Run(8);
		Assert.False(Get<AudioSource>(o).isPlaying);
	}

	[Fact]
	public void The_gunshot_plays_the_colonels_clip ()
	{
		game.PlayGunshot();
		var gun = Get<AudioSource>(game.colonelObj);
		Assert.True(gun.isPlaying);
		Assert.Equal("gunshot", gun.clip.name);
	}
}
