using System;
using System.Linq;
using System.Threading;
using System.IO;
using System.Collections.Concurrent;

namespace SpriteEngine
{
	public class AssetList<T> : ObjectList<T> where T : Asset
	{
		FileSystemWatcher m_watcher = new FileSystemWatcher();
		/// <summary>
		/// Watcher events arrive on thread pool threads, so ids are queued here and only consumed
		/// from ReloadAssets.
		/// </summary>
		ConcurrentStack<int> m_modified_assets = new ConcurrentStack<int>(); // Thread safe stack for setting the modified flag from the filesystem consumer

		public AssetList(string directory)
		{
			// Without the folder no watcher runs and its assets never hot-reload.
			if (Directory.Exists(Environment.CurrentDirectory + "\\" + directory))
			{
				m_watcher.Path = (Environment.CurrentDirectory + "\\" + directory).Replace('\\', Path.DirectorySeparatorChar);
				m_watcher.NotifyFilter = NotifyFilters.LastWrite;
				m_watcher.Changed += new FileSystemEventHandler(AssetFileChanged);
				m_watcher.Filter = "*.*";
				m_watcher.EnableRaisingEvents = true;
			}
		}

		public int FindAsset(int asset_id)
		{
			int count = m_list.Count;
			for (int i = 0; i < count; ++i)
			{
				T asset = m_list[i];
				if (asset.AssetId == asset_id)
					return i;
			}
			return -1;
		}

		public void PrintAssets()
		{
			int count = m_list.Count;
			for (int i = 0; i < count; ++i)
			{
				T asset = m_list[i];
				Console.WriteLine(asset.AssetId.ToString() + ":  " + (asset = m_list[i]).AssetPath);
			}
		}

		public void AssetFileChanged(object sender, FileSystemEventArgs e)
		{
			// The path relative to the working directory, in the stored backslash form, must hash
			// the same as the asset's own path for the id to match.
			String relative_path = e.FullPath.Substring(Environment.CurrentDirectory.Length + 1).Replace(Path.DirectorySeparatorChar, '\\');
			if (e.ChangeType == WatcherChangeTypes.Changed)
			{
				int asset_id = Sprite.SpriteHash.FileNameHash(relative_path);
				// Warning: This is a consumer running on some background thread, we'll handle the asset modify in the main loop so as to not affect READ/WRITE thread safety
				m_modified_assets.Push(asset_id);
			}
		}

		/// <summary>
		/// Several change events for one file reload that asset several times.
		/// </summary>
		public void ReloadAssets(Platform platform)
		{
			int modified_asset_id = 0;
			while (m_modified_assets.TryPop(out modified_asset_id))
			{
				int count = Count;
				for (int i = 0; i < count; ++i)
				{
					int modified_id = modified_asset_id;
					if (modified_id == this[i].AssetId)
						this[i].Reload(platform);
				}
			}
		}
	}
}
