/*
 * Plays sequences of dialogue lines through the application's dialogue UI, one coroutine at a
 * time. Callers pick a list by group and id from LocalData.Dialogue; PlayDialogues drops singular
 * lines the user already completed, then either queues the list while play is blocked or stops the
 * running sequence and starts Play. Play shows each line, waits for input or its duration,
 * animates it out, and when the whole list finished marks singular lines completed and saves.
 * Queued lists play only through PopQueue.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Collections;

using Malee;
using Malee.Hive.Linq;

public class DialogueManager : Singleton<DialogueManager> {
	
	public enum					DialogueType {
		Nate,
		Sully
	}
	
	public enum					DialogueInteraction {
		None,
		WaitForInput,
		BlockInput,
		Time
	}

	public static DialogueManager instance {
		get {
			return _instance;
		}
	}

	public bool					isPlaying {
		get { return _isPlaying; }
	}
	public bool					blockInput {
		get { return _blockInput; }
	}
	public bool					isPaused {
		get { return _isPaused; }
	}
	public bool					waitingForAction {
		get { return _waitingForAction; }
	}
	public bool					hasQueue {
		get { return _queue.Count > 0; }
	}

	private Queue< List< DialogueData > >	_queue = new Queue< List<DialogueData> >();
	private List< DialogueData >	_currentDialogueData = new List<DialogueData>();
	private bool					_blockInput;
	private bool					_blockPlay;
	private bool					_waitingForAction;
	private bool					_isPlaying;
	private Coroutine				_routine;
	private bool					_isPaused;
	/// <summary>
	/// Set by Skip to cut the current timed line short; reset at the start of every line.
	/// </summary>
	private bool					_skip;
	/// <summary>
	/// UI item returned by ShowDialogue for the current line; Pause, Unpause and the stop methods
	/// act on it.
	/// </summary>
	private DialogueItem			_current;

	


	public bool		HasDialogues (string group) {
		return HasDialogues(group, string.Empty);
	}

	public bool		HasDialogues (string group, string id) {
		DialogueGroup dialogue;
		if (LocalData.Dialogue.TryGetValue(group, out dialogue)) {
			return dialogue.HasList(id);
		}
		return false;
	}

	/// <summary>
	/// While blocked, PlayDialogues queues lists instead of playing them; UnblockDialogues does not
	/// start the queue.
	/// </summary>
	public void		BlockDialogues () {
		_blockPlay = true;
	}

	public void		UnblockDialogues () {
		_blockPlay = false;
	}

	/// <summary>
	/// Plays only the oldest list; if play is still blocked it goes back to the end of the queue.
	/// </summary>
	public void		PopQueue () {
		if (_queue.Count > 0) {
			PlayDialogues(_queue.Dequeue());
		}
	}

	public void		StartLevel (Level level) {
		if (level.chapter.IsTutorial) {
			PlayDialogues("Tutorial Chapter", "Level_" + level.index + "_Start");
		} else {
			PlayLevel(level, false, 21);
		}
	}

	public void		EndLevel (Level level) {
		if (level.chapter.IsTutorial) {
			PlayDialogues("Tutorial Chapter", "Level_" + level.index + "_End");
		} else {
			PlayLevel(level, true, 2);
		}
	}

	/// <summary>
	/// For level index 3 in chapter 2 at the end, it looks up group "Chapter 2", id "Level_3_End";
	/// if missing it tries "End_0" or "End_1", since integer Random.Range excludes its upper bound.
	/// </summary>
	public void		PlayLevel (Level level, bool isEnd, int randomRange) {
		string chapter_num = "Chapter " + level.chapter.index;
		string level_name = "Level_" + level.index + (isEnd ? "_End" : "_Start");
		
		if (HasDialogues(chapter_num, level_name)) {
			PlayDialogues(chapter_num, level_name);
		} else {
			// Play gameplay dialogue
			PlayGameplay((isEnd ? "End_" : "Start_") + UnityEngine.Random.Range(0, randomRange));
		}
	}

	public void		PlayGameplay (string id) {
		PlayGameplay(id, 0.5f);
	}

	/// <summary>
	/// Skipped while a sequence plays. With a chance of 0.5 it plays about half the time;
	/// Random.value can reach 1, so a chance of 1 always plays.
	/// </summary>
	public void		PlayGameplay (string id, float chance) {
		if (!_isPlaying && UnityEngine.Random.value <= chance) {
			PlayDialogues("Gameplay", id);
		}
	}

	public void		PlayDialogues (string group) {
		PlayDialogues(group, string.Empty);
	}

	public void		PlayDialogues (string group, string id) {
		PlayDialogues(GetDialogues(group, id));
	}

	public void		PlayDialogues (List< DialogueData > dialogueList) {
		// The filtered list replaces the argument; null, empty or fully completed lists are
		// dropped without effect.
		if (ValidateDialogueList(dialogueList, out dialogueList)) {
			if (_blockPlay) {
				QueueDialogues(dialogueList);
			} else {
				// Starting a new sequence stops the running one instantly, without recording its
				// lines as completed.
				StopDialogues();
				_currentDialogueData = dialogueList;
				_routine = StartCoroutine(Play(dialogueList));
			}
		}
	}

	public void		ResumeDialogues () {
		_waitingForAction = false;
	}

	public void		Pause () {
		_isPaused = true;
		if (_current != null) {
			_current.HideItem();
		}
	}

	public void		Unpause () {
		_isPaused = false;
		if (_current != null) {
			_current.ShowItem();
		}
	}

	public void		Skip () {
		// Only timed lines can be skipped; lines that wait for input or block input ignore it.
		if (_isPlaying && !_waitingForAction && !_blockInput) {
			_skip = true;
		}
	}

	/// <summary>
	/// Hides the dialogue UI and stops the coroutine. With instant false the item animates out
	/// first, and the UI is hidden only if nothing started playing in the meantime.
	/// </summary>
	public void		StopDialogues (bool instant = true) {

		if (_isPlaying) {
			_isPlaying = false;
			_blockInput = false;
			_isPaused = false;
			
			if (_current != null && !instant) {
				_current.AnimateOut(delegate {
					if (!_isPlaying) {
						ApplicationManager.instance.ui.dialogue.Hide();
					}
				});
			} else {
				ApplicationManager.instance.ui.dialogue.Hide();
			}
			_current = null;
		}

		if (_routine != null) {
			StopCoroutine(_routine);
			_routine = null;
		}
	}

	// Same as above but this one will record the current dialogues as completed
	public void	EndDialogues (bool instant = true) {

		if (_isPlaying) {
			_isPlaying = false;
			_blockInput = false;
			_isPaused = false;
			
			if (_current != null && !instant) {
				_current.AnimateOut(delegate {
					if (!_isPlaying) {
						ApplicationManager.instance.ui.dialogue.Hide();
					}
				});
			} else {
				ApplicationManager.instance.ui.dialogue.Hide();
			}

			// Unlike Play, every line of the current list is marked completed here, not only
			// singular ones, and User.Save is not called.
			foreach (DialogueData data in _currentDialogueData) {
				DialogueState state = User.Instance.CreateDialogueState(data);
				state.Complete();
			}

			_current = null;
		}

		if (_routine != null) {
			StopCoroutine(_routine);
			_routine = null;
		}
	}

	protected override void SetProperties () {
		_isPlaying = false;
		_blockInput = false;
		_blockPlay = false;
		_waitingForAction = false;
		_skip = false;
	}

	private void	QueueDialogues (List<DialogueData> dialogueList) {
		_queue.Enqueue(dialogueList);
	}

	private List<DialogueData>	GetDialogues (string group, string id) {
		DialogueGroup dialogue;
		if (LocalData.Dialogue.TryGetValue(group, out dialogue)) {
			return dialogue.GetList(id);
		}
		return null;
	}

	private bool	ValidateDialogueList (List<DialogueData> list, out List<DialogueData> result) {
		result = list;
		if (list != null && list.Count > 0) {
			// Removes only singular lines whose saved state is completed; non-singular lines
			// always pass.
			result = list.Where(delegate (DialogueData dialogue) {
				return dialogue.singular && User.Instance.HasDialogueState(dialogue) ?
					!User.Instance.GetDialogueState(dialogue).completed :
					true;
			});
		}
		return result != null && result.Count > 0;
	}

	private IEnumerator		Play (List<DialogueData> dialogueList) {
		
		_isPlaying = true;
		ApplicationManager.instance.ui.dialogue.Show();

		int index = 0;
		int count = dialogueList.Count;
		
		List<DialogueData> singular = new List<DialogueData>();

		DialogueType? lastType = null;

		// Tracks per character whether its previous item finished animating out, so consecutive
		// lines from the same character never overlap.
		Dictionary<DialogueType, bool> characterHidden = new Dictionary<DialogueType, bool>();
		characterHidden[ DialogueType.Nate ] = true;
		characterHidden[ DialogueType.Sully ] = true;

		while (index < count && _isPlaying) {
			DialogueData data = dialogueList[index];

			// Waits only when the same character speaks twice in a row; the other character's line
			// can start while the previous one is still animating out.
			if (lastType == data.type) {
				while (!characterHidden[ data.type ]) {
					yield return null;
				}
			}
			lastType = data.type;
			characterHidden[ data.type ] = false;
			
			// Create the dialogue text
			_current = ApplicationManager.instance.ui.dialogue.ShowDialogue(data);

			// Handle interactivity
			_blockInput = data.interaction == DialogueInteraction.BlockInput;
			_waitingForAction = data.interaction == DialogueInteraction.WaitForInput;
			_skip = false;

			// Wait for input
			if (_waitingForAction) {
				while (_waitingForAction) {
					yield return null;
				}
			} else {
				float t = 0f;
				// Paused time does not count, so a 3 second line paused for 2 seconds stays up for
				// about 5.
				while (t < data.duration && !_skip) {
					t += _isPaused ? 0f : Time.deltaTime;
					yield return null;
				}
			}
			
			// Track any singular dialogue
			if (data.singular) {
				singular.Add(data);
			}

			// Animate out the dialogue
			if (_current != null) {
				DialogueType outType = data.type;
				_current.AnimateOut(delegate {
					characterHidden[ outType ] = true;
				});
			}
			
			// This delay runs on scaled time and is not held by Pause.
			yield return new WaitForSeconds(data.delay);

			// Next!
			index++;
		}

		// index reaches count only if the loop was not cut short by a stop, so interrupted
		// sequences record nothing.
		if (index >= count && singular.Count > 0) {
			foreach (DialogueData data in singular) {
				DialogueState state = User.Instance.CreateDialogueState(data);
				state.Complete();
			}
			User.Save();
		}
		
		// Hides the UI and clears _routine; queued lists are not started from here.
		StopDialogues();
	}
}
