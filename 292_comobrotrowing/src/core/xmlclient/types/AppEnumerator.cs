using System;
using System.Linq;
using System.Collections.Generic;

using com.obrotro.wing.util;

namespace com.obrotro.wing.core.xmlclient.types {
	/// <summary> Enumerator for applications.
	/// </summary>
	public class AppEnumerator
	{
		/// <summary>
		/// Root of the folder tree built once in the constructor; every lookup walks down from
		/// here.
		/// </summary>
		private readonly FolderNode rootFolder;

		// for app enuemration
		private int currentAppIndexForAppEnum;
		private string currentFolderNameForAppEnum;
		private FolderNode currentFolderNodeForAppEnum;

		// for flat app enumeration
		private App currentAppForFlatAppEnum;
		private string currentFolderNameForFlatAppEnum;
		private FolderNode currentFolderNodeForFlatAppEnum;

		// for folder enumeration
		private int currentSubfolderIndexForFolderEnum;
		private string currentFolderNameForFolderEnum;
		private FolderNode currentFolderNodeForFolderEnum;

		/// <summary>
		/// Sorts apps by display name in every folder, depth first; subfolder lists are already
		/// kept sorted as they are built.
		/// </summary>
		private static void SortFolders(FolderNode folder)
		{
			if (folder.folders != null) {
				foreach (FolderNode subfolder in folder.folders) {
					SortFolders(subfolder);
				}
			}
			if (folder.apps != null) {
				folder.apps.Sort(
					delegate (App a, App b) { return a.DisplayName.CompareTo(b.DisplayName); }
				);
			}
		}

		/// <summary>
		/// Builds the tree from folder paths split on backslashes, creating folders as needed; a
		/// null or empty Folder puts the app in the root.
		/// </summary>
		internal AppEnumerator(IEnumerable<App> apps)
		{
			rootFolder = new FolderNode() {isRoot = true};

			foreach (App app in apps) {
				// A null folder is treated as the root, so apps without a folder land directly in
				// rootFolder.apps.
				string folderPath = app.Folder == null ? "" : app.Folder;
				int folderPathLen = folderPath.Length;
				FolderNode folderNode = rootFolder;
				int index = 0;
				// A single leading backslash is skipped, so "\A\B" and "A\B" reach the same node.
				if (folderPathLen > 0 && folderPath[0] == '\\') {
					index = 1;
				}
				while (index < folderPathLen) {
					// Counts the app in every ancestor it passes through, so numContainedApps
					// includes apps in all subfolders.
					folderNode.numContainedApps++;

					int end = index;
					while (end < folderPathLen && folderPath[end] != '\\') {
						end++;
					}
					// Consecutive backslashes yield an empty folder name, which becomes its own
					// folder.
					string folderName = folderPath.Substring(index, end - index);
					index = end;
					// Skip the separator only if one was found; at the end of the string index
					// already equals the length.
					if (index < folderPathLen) {
						index++;
					}

					if (folderNode.folders == null) {
						folderNode.folders = new List<FolderNode>();
					} else {
						FolderNode existingFolder = null;
						foreach (FolderNode sub in folderNode.folders) {
							// Folder names match without regard to case, so "Office" and "office"
							// share one node whose name is the first spelling seen.
							if (Strings.EqualsIgnoreCase(folderName, sub.folderName)) {
								existingFolder = sub;
								break;
							}
						}
						if (existingFolder != null) {
							folderNode = existingFolder;
							// Descends into the existing folder without creating a duplicate.
							continue;
						}
					}
					FolderNode newFolder = new FolderNode() {folderName = folderName, parentFolder = folderNode};
					folderNode.folders.Add(newFolder);
					// The list is re-sorted after every insert so subfolders always stay in name
					// order.
					folderNode.folders.Sort(
						delegate (FolderNode a, FolderNode b) { return a.folderName.CompareTo(b.folderName); }
					);
					folderNode = newFolder;
				}

				// Counts the app in its own folder as well as every ancestor.
				folderNode.numContainedApps++;
				if (folderNode.apps == null) {
					folderNode.apps = new List<App>();
				}
				folderNode.apps.Add(app);
			}

			SortFolders(rootFolder);
		}

		/// <summary>
		/// Resolves a backslash-separated path against the tree; returns null if any segment is
		/// missing, and the root for an empty string.
		/// </summary>
		private FolderNode FindFolder(String folderName)
		{
			int index = 0;
			FolderNode folderNode = rootFolder;
			if (folderName.Length > 0 && folderName[0] == '\\') {
				index = 1;
			}
			while (index < folderName.Length) {
				int end;
				for (end = index; end < folderName.Length && folderName[end] != '\\'; end++) {}
				string fname = folderName.Substring(index, end - index);
				index = end;
				if (index < folderName.Length) {
					index++;
				}

				if (folderNode.folders == null) {
					return null;
				}
				string name = fname;
				// The lambda captures a copy of the segment name in the local declared just above.
				FolderNode subFolder = folderNode.folders.FirstOrDefault(f => Strings.EqualsIgnoreCase(f.folderName, name));

				if (subFolder == null) {
					return null;
				}

				folderNode = subFolder;
			}
			return folderNode;
		}

		/// <summary>
		/// Shared by nextApp and hasMoreApps; when advance is false it peeks without moving the
		/// cursor. Switching folders resets the cursor to the start of the new folder.
		/// </summary>
		private App SearchNextApp(String folder, bool advance)
		{
			// A call for the folder already being walked continues from the stored index instead
			// of searching again.
			if (currentFolderNameForAppEnum != null && Strings.EqualsIgnoreCase(currentFolderNameForAppEnum, folder)) {
				if (currentFolderNodeForAppEnum.apps == null || currentFolderNodeForAppEnum.apps.Count <= currentAppIndexForAppEnum) {
					return null;
				}
				App app = currentFolderNodeForAppEnum.apps[currentAppIndexForAppEnum];
				if (advance) {
					currentAppIndexForAppEnum++;
				}
				return app;
			}

			currentFolderNodeForAppEnum = FindFolder(folder);
			if (currentFolderNodeForAppEnum == null) {
				currentFolderNameForAppEnum = null;
				return null;
			}

			currentFolderNameForAppEnum = folder;
			if (currentFolderNodeForAppEnum.apps == null || currentFolderNodeForAppEnum.apps.Count == 0) {
				return null;
			}

			// The first app is returned now, so after an advancing call the cursor already points
			// at index 1.
			currentAppIndexForAppEnum = advance ? 1 : 0;
			return currentFolderNodeForAppEnum.apps[0];
		}


		/// <summary> Gets the next application in the current folder.
		/// folder param must not be trailing slash
		/// </summary>
		/// <param name="folder">The current folder in which to get applications</param>
		/// <returns> The next application, or null if no more apps in this folder.</returns>
		public App nextApp(String folder)
		{
			return SearchNextApp(folder, true);
		}

		/// <summary> Check whether more applications are in the current folder.</summary>
		/// <param name="folder">The folder in which to search for applications</param>
		/// <returns> boolean true if more applications exist, false otherwise.</returns>
		public bool hasMoreApps(String folder)
		{
			return SearchNextApp(folder, false) != null;
		}

		/// <summary> Gets the number of applications in a folder, not counting applications in
		/// subfolders.
		/// </summary>
		/// <param name="folder">The folder to count apps in</param>
		/// <returns> The int number of applications.</returns>
		public int getNumApps(String folder)
		{
			int count = 0;
			FolderNode folderNode = FindFolder(folder);
			if (folderNode != null && folderNode.apps != null) {
				count = folderNode.apps.Count;
			}
			return count;
		}

		/// <summary>
		/// Works like SearchNextApp but over subfolder names, with its own cursor fields.
		/// </summary>
		private String searchNextFolder(String folder, bool advance)
		{
			if (currentFolderNameForFolderEnum != null && Strings.EqualsIgnoreCase(currentFolderNameForFolderEnum, folder)) {
				if (currentFolderNodeForFolderEnum.folders == null ||
				    currentFolderNodeForFolderEnum.folders.Count <= currentSubfolderIndexForFolderEnum) {
					return null;
				}
				String folderName = currentFolderNodeForFolderEnum.folders[currentSubfolderIndexForFolderEnum].folderName;
				if (advance) {
					currentSubfolderIndexForFolderEnum++;
				}
				return folderName;
			}

			currentFolderNodeForFolderEnum = FindFolder(folder);
			if (currentFolderNodeForFolderEnum == null) {
				currentFolderNameForFolderEnum = null;
				return null;
			}

			currentFolderNameForFolderEnum = folder;
			if (currentFolderNodeForFolderEnum.folders == null || currentFolderNodeForFolderEnum.folders.Count == 0) {
				return null;
			}

			currentSubfolderIndexForFolderEnum = advance ? 1 : 0;
			return currentFolderNodeForFolderEnum.folders[0].folderName;
		}


		/// <summary> Gets the next subfolder of the provided folder.
		/// folder must not have leading or trailing slashes.
		/// </summary>
		/// <param name="folder">The current folder</param>
		/// <returns> The next subfolder, or null if no more.</returns>
		public String nextFolder(String folder)
		{
			return searchNextFolder(folder, true);
		}

		/// <summary> Check whether more subfolders exis in the current folder.</summary>
		/// <param name="folder">The folder in which to search for applications</param>
		/// <returns> boolean true if more subfolders exist, false otherwise.</returns>
		public bool hasMoreFolders(String folder)
		{
			return searchNextFolder(folder, false) != null;
		}

		/// <summary> Gets the number of subfolder in a folder.
		/// 
		/// </summary>
		/// <param name="folder">The folder to find subfolder in</param>
		/// <returns> The int number of subfolders.</returns>
		public int getNumFolders(String folder)
		{
			int count = 0;
			FolderNode folderNode = FindFolder(folder);
			if (folderNode != null && folderNode.folders != null) {
				count = folderNode.folders.Count;
			}
			return count;
		}

		/// <summary>
		/// Depth-first step that sets currentAppForFlatAppEnum to the next app; apps of a folder
		/// come before its subfolders. Cursors live on the nodes, so only one flat walk over a tree
		/// can run at a time.
		/// </summary>
		private bool advanceAppFlat()
		{
			while (true) {
				if (currentFolderNodeForFlatAppEnum.apps != null &&
				    currentFolderNodeForFlatAppEnum.currentApp < currentFolderNodeForFlatAppEnum.apps.Count) {
					currentAppForFlatAppEnum = currentFolderNodeForFlatAppEnum.apps[currentFolderNodeForFlatAppEnum.currentApp];
					currentFolderNodeForFlatAppEnum.currentApp++;
					return true;
				}

				if (currentFolderNodeForFlatAppEnum.folders != null &&
				    currentFolderNodeForFlatAppEnum.currentFolder < currentFolderNodeForFlatAppEnum.folders.Count) {
					// The node's currentFolder is advanced before descending, so on return to this
					// parent the walk resumes at the next sibling.
					currentFolderNodeForFlatAppEnum.currentFolder++;
					currentFolderNodeForFlatAppEnum =
						currentFolderNodeForFlatAppEnum.folders[currentFolderNodeForFlatAppEnum.currentFolder - 1];
					currentFolderNodeForFlatAppEnum.currentApp = 0;
					currentFolderNodeForFlatAppEnum.currentFolder = 0;
					currentFolderNodeForFlatAppEnum.isFlatEnumStart = false;
				}
				else {
					// Stops at the folder the walk started from, so its parent and siblings are
					// never visited.
					if (currentFolderNodeForFlatAppEnum.isFlatEnumStart) {
						currentAppForFlatAppEnum = null;
						currentFolderNodeForFlatAppEnum.isFlatEnumStart = false;
						return false;
					}
					if (currentFolderNodeForFlatAppEnum.isRoot) {
						currentAppForFlatAppEnum = null;
						return false;
					}
					currentFolderNodeForFlatAppEnum = currentFolderNodeForFlatAppEnum.parentFolder;
				}
			}
		}

		/// <summary> Gets the next app in the folder and its subfolder, recursively, all the way down..</summary>
		/// <param name="folder">the root folder to recurse down from</param>
		/// <returns> the next app or null, if no more apps.</returns>
		public App nextAppFlat(String folder)
		{
			// if we are requesting the next app on the same folder, use our stored values.
			App app;
			// currentAppForFlatAppEnum is kept one step ahead: return it, then prefetch the
			// following app.
			if (currentFolderNameForFlatAppEnum != null && Strings.EqualsIgnoreCase(currentFolderNameForFlatAppEnum, folder)) {
				app = currentAppForFlatAppEnum;
				if (app != null) {
					advanceAppFlat();
				}
				return app;
			}

			// search for the new folder, and reset for it.
			currentFolderNodeForFlatAppEnum = FindFolder(folder);
			if (currentFolderNodeForFlatAppEnum == null) {
				currentFolderNameForFlatAppEnum = null;
				return null;
			}

			// reset the folder.
			currentFolderNameForFlatAppEnum = folder;
			// Resetting the start node's cursors restarts the walk even if an earlier walk left
			// them part-way.
			currentFolderNodeForFlatAppEnum.currentApp = 0;
			currentFolderNodeForFlatAppEnum.currentFolder = 0;
			currentFolderNodeForFlatAppEnum.isFlatEnumStart = true;

			// then, advance to the next node (the first one).
			advanceAppFlat();
			// The first advance finds the app to return; the second below prefetches the next one.
			app = currentAppForFlatAppEnum;

			// now, advance it again for later calls.
			advanceAppFlat();

			return app;
		}

		public bool hasMoreAppsFlat(String folder)
		{
			// if we are requesting the next app on the same folder, use our stored values.
			if (currentFolderNameForFlatAppEnum != null && Strings.EqualsIgnoreCase(currentFolderNameForFlatAppEnum, folder)) {
				return currentAppForFlatAppEnum != null;
			}

			// search for the new folder, and reset for it.
			currentFolderNodeForFlatAppEnum = FindFolder(folder);
			if (currentFolderNodeForFlatAppEnum == null) {
				currentFolderNameForFlatAppEnum = null;
				return false;
			}

			// reset the folder.
			currentFolderNodeForFlatAppEnum.currentApp = 0;
			currentFolderNodeForFlatAppEnum.currentFolder = 0;
			currentFolderNameForFlatAppEnum = folder;
			currentFolderNodeForFlatAppEnum.isFlatEnumStart = true;

			// Leaves the first app prefetched, so a following nextAppFlat for the same folder
			// returns it without skipping.
			return advanceAppFlat();
		}

		/// <summary> Gets the number of applications in a folder, counting applications in
		/// subfolders.
		/// </summary>
		/// <param name="folder">The folder to count apps in</param>
		/// <returns> The int number of applications.</returns>
		public int getNumAppsFlat(String folder)
		{
			FolderNode folderNode = FindFolder(folder);
			if (folderNode == null) {
				return 0;
			}
			// Relies on the counts built in the constructor; the tree does not change after
			// construction.
			return folderNode.numContainedApps;
		}
	}

	/// <summary>
	/// Tree node; currentApp, currentFolder and isFlatEnumStart hold the state of the flat walk.
	/// </summary>
	internal class FolderNode
	{
		public String folderName;
		/// <summary>
		/// Number of apps in this folder and all of its subfolders.
		/// </summary>
		public int numContainedApps;
		public List<App> apps = null;
		public List<FolderNode> folders = null;
		public FolderNode parentFolder;
		public bool isRoot = false;
		public int currentApp = 0;
		public int currentFolder = 0;
		public bool isFlatEnumStart = false;
	}
}
