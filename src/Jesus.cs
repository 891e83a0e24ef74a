/*
 * Reads and writes save slots as JSON files named slot_N.sav in a SaveGames folder under
 * Application.persistentDataPath. GetAllSlots returns slots 1 to 3 at list indexes 0 to 2, with
 * null for any slot that has no file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Jesus {
	const int SLOTS = 3;

	static string SlotDirectoryPath() {
		return Path.Combine(Application.persistentDataPath, "SaveGames");
	}
	
	static string SlotPath(int slot) {
		string dir = SlotDirectoryPath();
		string file = "slot_" + slot + ".sav";
		return Path.Combine(dir, file);
	}

	static GameProgress GetSlot(int slot) {
		string path = SlotPath(slot);
		if (File.Exists(path)) {
			return JsonUtility.FromJson<GameProgress>(File.ReadAllText(path));
		}
		return null;
	}

	public static List<GameProgress> GetAllSlots() {
		var slots = new List<GameProgress>();
		for (int i = 1; i <= SLOTS; i++) {
			slots.Add(GetSlot(i));
		}
		return slots;
	}

	public static void SaveInSlot(int slot, GameProgress progress) {
		var path = SlotPath(slot);
		// A null progress deletes an existing slot file; a write first creates the folder if it is
		// missing.
		if (File.Exists(path) && progress == null) {
			File.Delete(path);
		} else if (progress != null) {
			Directory.CreateDirectory(SlotDirectoryPath());
			File.WriteAllText(path, JsonUtility.ToJson(progress));
			Debug.Log("Saved game to " + path);
		}
	}
}
