/*
 * Checks the confirm dialog, script error handling and the in-game console, all driven through the
 * Engine and Host test drivers. BuildConfirm resets the engine and builds a hidden dialog and an
 * Owner object whose state machine records every message it receives, so a test can compare the
 * recorded list with the answers it gave. Each test ends by asserting on owner.got, on the
 * dialog's active state or on the console text. The static owner field is set again on each build,
 * so tests can run in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Drakkar;
using Example;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	/// <summary>A controller whose machine keeps the messages it gets.</summary>
	class Owner : StateMachine
	{
		public List<string> got = new List<string>();
		void Awake() { Init_StateMachine(1, 0); }
		/// <summary>
		/// Each STATE_MSG event appends the machine's current msg to got, so the list keeps the
		/// received messages in the order they came.
		/// </summary>
		protected override void Setup_States() { Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(() => got.Add(msg))); }
	}

	static Owner owner;

	/// <summary>A script whose Update, and a coroutine, throw.</summary>
	class Thrower : MonoBehaviour
	{
		void Start() { StartCoroutine(Later()); }
		/// <summary>
		/// Throws on every frame it runs, so its log line is counted once per frame in the error
		/// test.
		/// </summary>
		void Update() { throw new Exception("update"); }
		IEnumerator Later() { yield return null; throw new Exception("coroutine"); }
	}

	static void BuildConfirm()
	{
		// The reset comes before the build so that the static confirmGUI and owner refer to this
		// test's objects; the closing Frame gives the new scripts their first frame before any
		// assert.
		Engine.Reset();
		Engine.Build(delegate
		{
			GameObject go = new GameObject("Confirm");
			go.AddComponent<Camera>();
			// StartVisible is false, so the dialog starts inactive, which the first assert of the
			// confirm test requires.
			Blank.Gui(go, 0, "Dialog", "No", "Yes").StartVisible = false;
			go.AddComponent<Confirm_SC>();
			go.AddComponent<Confirm_SM>();
			GameObject o = new GameObject("Owner");
			o.AddComponent<State_Controller>();
			owner = o.AddComponent<Owner>();
		});
		Engine.Frame();
	}

	[Fact]
	public void ConfirmSendsTheOwnersMessageOnYesAndNoOnNoOrBackAndOutlivesTheLastFade()
	{
		BuildConfirm();
		State_Controller sc = owner.GetComponent<State_Controller>();
		Assert.False(Confirm_SC.confirmGUI.gameObject.activeSelf);

		Confirm_SC.Show("Sure?", sc, "go");
		Engine.Frame();
		Assert.Equal("Sure?", Host.FindSprite("Dialog").Text);
		Host.Touch("Yes", 0.5f);
		// Twenty frames are enough for the answer's fade to finish; after that the dialog must be
		// inactive.
		Engine.Frames(20);
		Assert.Equal(new[] { "go" }, owner.got);
		Assert.False(Confirm_SC.confirmGUI.gameObject.activeSelf);

		Confirm_SC.Show("Sure?", sc, "go");
		Host.Touch("No", 0.5f);
		// Show is called again right after No, with no frame between, so a new question must be
		// accepted while the previous one is still closing.
		Confirm_SC.Show("Sure?", sc, "go");
		Host.Run("key escape");
		Assert.Equal(new[] { "go", "NO", "NO" }, owner.got);

		// Asked again during the last answer's fade-out, it stays shown past that fade's end.
		Confirm_SC.Show("Sure?", sc, "go");
		// These frames run past the end of the fade started by the last answer; Yes must still
		// reach the dialog afterwards.
		Engine.Frames(20);
		Host.Touch("Yes", 0.5f);
		Assert.Equal(new[] { "go", "NO", "NO", "go" }, owner.got);
	}

	[Fact]
	public void AScriptsExceptionIsLoggedAndTheOtherScriptsAndFramesGoOn()
	{
		BuildConfirm();
		// A build whose delegate throws passes the exception on, and the object it had created
		// must not be left in the scene.
		Assert.Throws<Exception>(delegate { Engine.Build(delegate { new GameObject("Half").AddComponent<Thrower>(); throw new Exception("build"); }); });
		Assert.Null(GameObject.Find("Half"));
		List<string> log = new List<string>();
		// The log goes to the list only while the Thrower runs; the console sink is put back
		// before the asserts, so a failing assert does not leave the list in place.
		Debug.Output = log.Add;
		Engine.Build(delegate { new GameObject("Thrower").AddComponent<Thrower>(); });
		Confirm_SC.Show("Sure?", owner.GetComponent<State_Controller>(), "go");
		Host.Touch("Yes", 0.5f);
		Engine.Frames(20);
		Debug.Output = Console.WriteLine;
		Assert.Equal(new[] { "go" }, owner.got);
		// Update's error is logged once for each of the 22 frames run here, the coroutine's only
		// once after its first yield, and the confirm reply still arrives.
		Assert.Equal(22, log.FindAll(delegate(string l) { return l.Contains("update"); }).Count);
		Assert.Single(log, delegate(string l) { return l.Contains("coroutine"); });
	}

	[Fact]
	public void AnAlertTakesBackAsYesAndOffersNoNo()
	{
		BuildConfirm();
		Confirm_SC.ShowAlert("New tracks!", owner.GetComponent<State_Controller>(), "close");
		Engine.Frame();
		// For an alert the Yes sprite is in state 2; touching No then sends nothing, and only Back
		// answers, with the alert's own message.
		Assert.Equal(2, Confirm_SC.s_Yes.CurrentState);
		Host.Touch("No", 0.5f);
		Assert.Empty(owner.got);
		Host.Run("key escape");
		Assert.Equal(new[] { "close" }, owner.got);
	}

	[Fact]
	public void ConsoleNumbersAlternatesAndKeepsTheLastLines()
	{
		Engine.Reset();
		DrakkarConsole.Clear();
		DrakkarConsole.visibleLine = 0;
		DrakkarConsole.Show();
		DrakkarConsole.Log("a");
		DrakkarConsole.Log("b");
		string[] lines = DrakkarConsole.console.Split('\n');
		Assert.EndsWith("Console creata</color>", lines[1]);
		Assert.StartsWith("1 - <color=", lines[2]);
		Assert.EndsWith(">a</color>", lines[2]);
		// Characters 4 to 23 hold the colour tag, and two consecutive lines must differ there.
		Assert.NotEqual(lines[2].Substring(4, 20), lines[3].Substring(4, 20));
		for (int i = 0; i < 20; i++) DrakkarConsole.Log("line " + i);
		lines = DrakkarConsole.console.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		// After "b", the twenty new lines take numbers 3 to 22; at most ten lines are kept, with
		// the newest last.
		Assert.True(lines.Length <= 10);
		Assert.Contains("line 19", lines[lines.Length - 1]);
		Assert.StartsWith("22 - ", lines[lines.Length - 1]);

		DrakkarConsole.Expose("speed", 12);
		// Exposing the same name twice keeps a single entry that shows the latest value, and it is
		// drawn as a label on the next frame.
		DrakkarConsole.Expose("speed", 13);
		Engine.Frame();
		Assert.Contains(GUI.labels, l => l.Value.Contains("speed: </color><color=#FFFFFFFF>13"));
		Assert.Single(DrakkarConsole.exposed);

		DrakkarConsole.Clear();
		// After Clear, one frame must remove both the text and every drawn label.
		Engine.Frame();
		Assert.Equal(string.Empty, DrakkarConsole.console);
		Assert.Empty(GUI.labels);
	}
}
