using UnityEngine;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

/// <summary>
/// Downloads the chapters JSON from the game's bucket at start and reads the server's time when
/// asked. The SDK answers on other threads; Update hands the results to the game on the main
/// thread. The bucket's address is the GAME_S3_ENDPOINT environment variable.
/// </summary>
public class AWSManager : MonoBehaviour {

	public const string DEFAULT_ENDPOINT = "http://127.0.0.1:9130";
	public const string BUCKET = "game-data";
	public const string CHAPTERS_KEY = "Chapters.json";
	public const string CHAPTERS_DEV_KEY = "ChaptersDev.json";
	public const string SERVER_TIME_KEY = "server-time";

	private static AWSManager _instance;
	public static AWSManager instance { get { return _instance; } }

	private AmazonS3Client _client;
	private Task<string> _chaptersRequest;
	private Task<string> _serverTimeRequest;

	private string _chaptersJson;
	public string chaptersJson { get { return _chaptersJson; } }

	private bool _hasGotResponse;
	public bool hasGotResponse { get { return _hasGotResponse; } }

	private void Awake() {

		_instance = this;
		DontDestroyOnLoad(gameObject);

		string endpoint = Environment.GetEnvironmentVariable("GAME_S3_ENDPOINT");

		AmazonS3Config config = new AmazonS3Config();
		config.ServiceURL = string.IsNullOrEmpty(endpoint) ? DEFAULT_ENDPOINT : endpoint;
		config.ForcePathStyle = true;
		// One attempt per request: the game waits at most 5 seconds, then uses its bundled data.
		config.MaxErrorRetry = 0;

		_client = new AmazonS3Client(new AnonymousAWSCredentials(), config);
	}

	private void Start() {

		// The dev chapters are a separate object, chosen from the debug menu.
		_chaptersRequest = GetObjectText(User.Instance.loadChaptersFromDev ? CHAPTERS_DEV_KEY : CHAPTERS_KEY);
	}

	/// <summary>
	/// Asks the server for its time (Unix seconds). A request already under way is not repeated.
	/// </summary>
	public void GetServerTime() {

		if (_serverTimeRequest == null) {
			_serverTimeRequest = GetObjectText(SERVER_TIME_KEY);
		}
	}

	private void Update() {

		// On failure chaptersJson stays null and LocalData falls back to the cached or bundled data.
		if (_chaptersRequest != null && _chaptersRequest.IsCompleted) {
			if (_chaptersRequest.IsCompletedSuccessfully) {
				_chaptersJson = _chaptersRequest.Result;
			} else {
				Debug.LogWarning("[AWSManager] Chapters download failed: " + (_chaptersRequest.Exception != null ? _chaptersRequest.Exception.GetBaseException().Message : "cancelled"));
			}
			_chaptersRequest = null;
			_hasGotResponse = true;
		}

		// On failure the server time stays as it was, so the Sully chest screen keeps asking.
		if (_serverTimeRequest != null && _serverTimeRequest.IsCompleted) {
			double seconds;
			if (_serverTimeRequest.IsCompletedSuccessfully && double.TryParse(_serverTimeRequest.Result.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
				SullyDropBehavior.serverTimeSeconds = seconds;
				SullyDropBehavior.localTimeAtServerPullSeconds = new TimeSpan(DateTime.Now.Ticks).TotalSeconds;
			} else {
				Debug.LogWarning("[AWSManager] Server time request failed.");
			}
			_serverTimeRequest = null;
		}
	}

	private async Task<string> GetObjectText(string key) {

		using (GetObjectResponse response = await _client.GetObjectAsync(BUCKET, key).ConfigureAwait(false))
		using (StreamReader reader = new StreamReader(response.ResponseStream)) {
			return await reader.ReadToEndAsync().ConfigureAwait(false);
		}
	}
}
