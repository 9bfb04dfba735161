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
		Assert.Equal(0, Nods(listener, 100));
		head.rotation = ahead;
		Assert.Equal(0, Nods(listener, 40));
	}

	[Fact]
	public void A_loosened_chandelier_sways_until_its_waggler_is_turned_off ()
	{
		var chandelier = Program.game.chanObj.transform;
		var rest = chandelier.rotation;
		Program.game.DoTriggerAction("loosenChandelier2");
		Application.RunFrame();
		var swung = chandelier.rotation;
		Application.RunFrame();
		Assert.NotEqual(rest, swung);
		Assert.NotEqual(swung, chandelier.rotation);
		Get<PropWaggler>(Program.game.chanObj).WaggleTrigger(false);
		swung = chandelier.rotation;
		Application.RunFrame();
		Assert.Equal(swung, chandelier.rotation);
	}

	[Fact]
	public void A_step_with_another_animation_plays_it_through_the_scheduler ()
	{
		Get<MyCharacterController>(Program.game.adaObj).RealTrigger();
		Assert.True(Get<Animation>(Program.game.adaObj).IsPlaying("idle"));
		Application.RunFrame();
		Assert.True(Get<Animation>(Program.game.adaObj).IsPlaying("walk"));
	}

	[Fact]
	public void Ada_bill_delilah_chuck_drop_the_chandelier_on_the_host_and_the_menu_starts_afresh ()
	{
		foreach(var name in new[] { "menu", "ada", "bill", "delilah", "chuck" })
			Program.Nod(name);
		Assert.Equal("gameWon", Program.menu.renderer.material.mainTexture.name);
		Assert.Equal(-10, Program.game.hostObj.transform.position.y);
		Program.Nod("menu");
		Assert.Equal("intro", Program.menu.renderer.material.mainTexture.name);
		Assert.All(Program.game.flags.Values.Cast<bool>(), Assert.False);
	}
}
