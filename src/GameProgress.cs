/*
 * Holds a save's per-mission progress, keyed by each mission's SaveCode, and the time it was last
 * changed. JsonUtility cannot store a Dictionary or a DateTime, so the serialization callbacks
 * copy the dictionary into two parallel lists and the time into a binary long, then rebuild both
 * after loading. The mission list is not saved, so loaded objects need Reanimate before
 * AvailableMissions can run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class GameProgress : ISerializationCallbackReceiver {
	[SerializeField] List<string> missionProgressKeys;
	[SerializeField] List<MissionProgress> missionProgressValues;
	[NonSerialized] Dictionary<string, MissionProgress> missionProgress = new Dictionary<string, MissionProgress>();

	[NonSerialized] List<Mission> missionList;
	[SerializeField] long saveTimeBinary;
	[NonSerialized] DateTime saveTime;

	GameProgress() { }

	public DateTime SaveTime {
		get { return saveTime; }
	}

	public static GameProgress NewGame(List<Mission> missionList) {
		return new GameProgress {
			missionList = missionList,
			saveTime = DateTime.Now
		};
	}

	public void Reanimate(List<Mission> missionList) {
		this.missionList = missionList;
	}

	public IEnumerable<Tuple<Mission, MissionProgress>> AvailableMissions() {
		return missionList.Where(IsAvailable).Select(m => new Tuple<Mission, MissionProgress>(m, GetProgressFor(m)));
	}

	/// <summary>
	/// A mission is available once all its Dependencies are complete; one with no dependencies is
	/// always available, since TrueForAll on an empty list returns true.
	/// </summary>
	bool IsAvailable(Mission mission) {
		return mission.Dependencies.TrueForAll(IsComplete);
	}

	bool IsComplete(Mission mission) {
		return GetProgressFor(mission).Complete;
	}

	public MissionProgress GetProgressFor(Mission mission) {
		if (mission == null) {
			throw new ArgumentException("mission can't be null");
		}
		// An unknown code yields a fresh MissionProgress with Complete false, which is not stored;
		// missions that share a SaveCode share one entry.
		return missionProgress.ContainsKey(mission.SaveCode) ? missionProgress[mission.SaveCode] : new MissionProgress();
	}

	public void SetProgressFor(Mission mission, MissionProgress progress) {
		missionProgress[mission.SaveCode] = progress;
		saveTime = DateTime.Now;
	}
	
	public void OnBeforeSerialize() {
		missionProgressKeys = missionProgressKeys ?? new List<string>();
		missionProgressValues = missionProgressValues ?? new List<MissionProgress>();
		missionProgressKeys.Clear();
		missionProgressValues.Clear();
		if (missionProgress != null) {
			foreach (var kvp in missionProgress) {
				missionProgressKeys.Add(kvp.Key);
				missionProgressValues.Add(kvp.Value);
			}
		}

		saveTimeBinary = saveTime.ToBinary();
	}

	public void OnAfterDeserialize() {
		missionProgress = missionProgress ?? new Dictionary<string, MissionProgress>();
		missionProgress.Clear();
		// Keys and values are read at the same index, so the values list must be at least as long
		// as the keys list.
		for (var i = 0; i < missionProgressKeys.Count; ++i) {
			var key = missionProgressKeys[i];
			var value = missionProgressValues[i];
			missionProgress[key] = value;
		}

		saveTime = DateTime.FromBinary(saveTimeBinary);
	}
}
