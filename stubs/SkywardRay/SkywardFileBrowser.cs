// Stands in for the Skyward Ray file browser (SkywardRay.FileBrowser): no dialog; FILE_BROWSER_PATH is the chosen path, else it counts as cancelled.
using System;
using UnityEngine;

namespace SkywardRay.FileBrowser
{
	public class FileBrowserSettings
	{
		public bool RequireFileExtensionInSaveMode;
	}

	public class SkywardFileBrowser : MonoBehaviour
	{
		readonly FileBrowserSettings _settings = new FileBrowserSettings();

		public GameObject prefabCanvas;

		public FileBrowserSettings Settings { get { return _settings; } }
		public bool IsWindowOpen { get { return false; } }

		public void OpenFile(string startPath, Action<string[]> onDone, string extension) { Choose("open", onDone); }

		public void SaveFile(string startPath, Action<string[]> onDone, string extension) { Choose("save", onDone); }

		static void Choose(string mode, Action<string[]> onDone)
		{
			string path = Environment.GetEnvironmentVariable("FILE_BROWSER_PATH");
			Debug.Log("[SkywardFileBrowser] " + mode + ": " + (string.IsNullOrEmpty(path) ? "cancelled" : path));
			if (!string.IsNullOrEmpty(path)) onDone(new[] { path });
		}

		public void HideWindow()
		{
		}
	}
}
