/*
 * Per-mission save record; Combine keeps a mission complete if either record is complete.
 */
using System;

[Serializable]
public struct MissionProgress {
	public bool Complete;

	public static MissionProgress Combine(MissionProgress progress1, MissionProgress progress2) {
		return new MissionProgress {
			Complete = progress1.Complete || progress2.Complete,
		};
	}
}
