using System;
using System.Threading.Tasks;
using UnityEngine;

// Keeps the one unfinished game (ClientCrypto's unfinishedgame.dt). The snapshot is taken on the
// calling thread; the file is written in the background, one write after another, and every read
// or delete waits for the writes queued before it.
public static class SavedGameManager
{
	static readonly object lockWrite = new object();
	static Task lastWrite = Task.FromResult(true);

	// A write still queued when the process ends was lost (the last turn of a game quit at once).
	static SavedGameManager()
	{
		AppDomain.CurrentDomain.ProcessExit += delegate { WaitForWrites(); };
	}

	public static void SaveUnFinishedGameAsync(ISavedGame game)
	{
		string json = game.CaptureGame().ToJson();
		lock (lockWrite) {
			lastWrite = lastWrite.ContinueWith(t => {
				try {
					ClientCrypto.SaveGame(json);
				} catch (Exception e) {
					Debug.Log(e);
				}
			});
		}
	}

	public static bool LoadUnFinishedGame<T>(ISavedGame game) where T : SavedData
	{
		WaitForWrites();
		string json = ClientCrypto.LoadGame();
		if (string.IsNullOrEmpty(json)) {
			return false;
		}
		T data = SavedData.FromJson<T>(json);
		return data != null && game.RestoreGame(data);
	}

	public static void FinishGame()
	{
		WaitForWrites();
		ClientCrypto.DeleteGame();
	}

	public static bool IsExistRecentlyUnfinishedGame()
	{
		WaitForWrites();
		return ClientCrypto.IsExistGame();
	}

	static void WaitForWrites()
	{
		Task last;
		lock (lockWrite) {
			last = lastWrite;
		}
		last.Wait();
	}
}
