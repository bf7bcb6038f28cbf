// Stands in for the Skyward Ray file browser (SkywardRay.FileBrowser): no dialog can be shown here, so no window opens and no file is ever chosen.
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

		// The callbacks run only on a selection, which never happens here.
		public void OpenFile(string startPath, Action<string[]> onDone, string extension)
		{
			Debug.Log("[SkywardFileBrowser] No file dialog available: open " + extension + " from " + startPath + " not shown.");
		}

		public void SaveFile(string startPath, Action<string[]> onDone, string extension)
		{
			Debug.Log("[SkywardFileBrowser] No file dialog available: save " + extension + " to " + startPath + " not shown.");
		}

		public void HideWindow()
		{
		}
	}
}
