using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Malee;
using PathologicalGames;

public class MainManager : BaseManager {

	public const string NEWS_URL = "http://news.example/feed.json";

	public event System.Action<List<NewsData>> OnNewsLoaded;

	public static MainManager instance {
		get {
			return _instance as MainManager;
		}
	}

	private MainUI _mainUI;
	public MainUI mainUI {
		get {
			return _mainUI;
		}
	}

	private SpawnPool _pool;
	public SpawnPool pool {
		get {
			return _pool;
		}
	}

	public Camera artifactCamera;

	public void LoadNews() {
		
		StartCoroutine(LoadNewsInternal());
	}

	/// <summary>
	/// Components are looked up first, and registration comes last, so ApplicationManager gets a
	/// manager that is already set up.
	/// </summary>
	protected override void SetProperties() {
		base.SetProperties();


		// Set Components

		_mainUI = this.GetUI<MainUI>();
		// A pool named "Main" has to exist when this runs.
		_pool = PoolManager.Pools["Main"];


		// Handle UI

		artifactCamera.gameObject.SetActive(false);


		// Set volumes

		AudioManager.UpdateAudioVolume(); // Set mixer volumes


		// Set global flags

		HintManager.SetReveal(false); 	// Force Hint Reveal to false (for when ExitLevel is called)
		HintManager.SetResolve(false); 	// Force Hint Resolve to false (for when ExitLevel is called)
		// Any state carried over from a level is dropped on entering this screen.
		User.Instance.gameState.Clear();// Clear Game State

		// Register with application

		ApplicationManager.instance.SetCurrentManager(this);
	}

	IEnumerator LoadNewsInternal() {
	
		WWW form = new WWW(NEWS_URL);
		yield return form;

		ParseData(form.text);
	}

	/// <summary>
	/// Splits a JSON array of objects into one string per top-level object by counting braces, then
	/// builds a NewsData from each string.
	/// </summary>
	private void ParseData(string data) {
	
		List<NewsData> dataList = new List<NewsData>();

		// Curly bracket is opening   {
		int curlyBracketOpenCount = 0;

		// Curly bracket is closing   }
		int curlyBracketCloseCount = 0;

		List<string> stringList = new List<string>();
		int index = 0;

		// Add empty string on the start
		stringList.Add(string.Empty);

		// Starting at 1 and stopping one short of the end skips the outer [ and ].
		for (int i = 1; i < data.Length - 1; i++) {

			// Correction of the start of the string
			if (stringList[index] == string.Empty) {

				// The comma between objects is skipped, so each chunk starts at its '{'. Example:
				// "[{a},{b}]" gives "{a}" and "{b}".
				if (data[i] != ',') {
					stringList[index] += data[i];
				}
				else {
					continue;
				}
			}
			else {
				stringList[index] += data[i];	
			}
				
			if (data[i] == '{') {
				curlyBracketOpenCount++;
			}

			if (data[i] == '}') {
				curlyBracketCloseCount++;

				// Equal counts mark the end of a top-level object; braces of nested objects keep
				// both counts rising.
				if (curlyBracketOpenCount == curlyBracketCloseCount) {

					curlyBracketOpenCount = 0;
					curlyBracketCloseCount = 0;

					// Add empty string for next value
					stringList.Add(string.Empty);
					index++;
				}
			}
		}

		// Remove last element
		if (stringList[stringList.Count-1] == string.Empty) {
			stringList.RemoveAt(stringList.Count - 1);
		}
			
		foreach (string s in stringList) {
			NewsData data2 = new NewsData(s);
			dataList.Add(data2);
		}

		if (OnNewsLoaded != null)
			OnNewsLoaded(dataList);
	}
}
