/*
 * Keeps one object alive across scene loads and drives movement between scenes. On each load it
 * branches on the scene build index and subscribes a handler that calls the next LoadScene to that
 * scene's view or manager. It shares three fields between loads: the chosen save slot, the loaded
 * GameProgress and the selected mission. The slot case resets all three, then picks or creates
 * progress, and the mission-list case autosaves that progress before offering missions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BigDaddy : MonoBehaviour {
	[SerializeField] List<Mission> missionList;
	GameProgress gameProgress;
	int currentSaveSlot;
	Mission currentMission;

	/// <summary>
	/// The object survives scene loads; when a later scene brings in a second copy, that copy sees
	/// two instances in its own Awake and destroys itself, so the first one stays.
	/// </summary>
	void Awake () {
		DontDestroyOnLoad(gameObject);
		var bigDaddies = FindObjectsOfType<BigDaddy>();
		if (bigDaddies.Length >= 2) {
			DestroyImmediate(gameObject);
		}
	}

	/// <summary>
	/// Unity sends no OnLevelWasLoaded for the scene the game starts in, so the first scene is
	/// handled here by its build index.
	/// </summary>
	void Start () {
		OnLevelWasLoaded(SceneManager.GetActiveScene().buildIndex);
	}

	void OnLevelWasLoaded(int sceneIndex) {
		switch (sceneIndex) {
		case -1:
			currentMission = null;
			gameProgress = null;
			currentSaveSlot = 0;
			var slots = Jesus.GetAllSlots();
			foreach (var slot in slots) {
				if (slot != null) {
					slot.Reanimate(missionList);
				}
			}
			var slotListView = FindObjectOfType<SaveSlotListView>();
			slotListView.Init(slots);
			// Declared null first so the lambda can unsubscribe itself and run only once. A null
			// entry in the slot list means an empty slot, which starts a new game through
			// GameProgress.NewGame.
			Action<int, GameProgress> selectSaveSlot = null;
			selectSaveSlot = (slotNumber, slot) => {
				slotListView.OnSlotSelected -= selectSaveSlot;
				currentSaveSlot = slotNumber;
				gameProgress = slot ?? GameProgress.NewGame(missionList);
				SceneManager.LoadScene(-2);
			};
			slotListView.OnSlotSelected += selectSaveSlot;
			break;
		case -2:
			AutoSave();
			currentMission = null;
			var missionListView = FindObjectOfType<MissionListView>();
			missionListView.Init(missionList);
			Action<Mission> selectMission = null;
			selectMission = (selectedMission) => {
				missionListView.OnMissionSelected -= selectMission;
				currentMission = selectedMission;
				SceneManager.LoadScene(1);
			};
			missionListView.OnMissionSelected += selectMission;
			break;
		case 0:
			DemoMissionsManager.Instance.OnStartGame += () => {
				Debug.Log("Loading game scene");
				SceneManager.LoadScene(1);
			};
			break;
		case 1:
			GameManager.Instance.OnGameCompleted += () => {
				Debug.Log("Loading outro scene");
				SceneManager.LoadScene(2);
			};
			break;
		case 2:
			DemoMissionsManager.Instance.OnRestartGame += () => {
				Debug.Log("Loading intro scene");
				SceneManager.LoadScene(0);
			};
			break;
		}
	}

	void AutoSave() {
		Jesus.SaveInSlot(currentSaveSlot, gameProgress);
	}
}
