using UnityEngine;

/// <summary>
/// Runs the tavern hub: loads it at start and after every mission, turns won missions into unlocks
/// and reports a won tavern as the completed game.
/// </summary>
public class MissionsManager : Singleton<MissionsManager>
{
    [SerializeField]
    private MapObject Tavern;

    /// <summary>
    /// Set while a map opened from an NPC's dialog is played.
    /// </summary>
    public bool IsSpecialMap { get; set; }

    public bool IsTavern
    {
        get { return GM.Map == Tavern; }
    }

    private GameManager GM;

    private void Awake()
    {
        GM = Singleton<GameManager>.Instance;
    }

    private void OnEnable()
    {
        GM.OnGameFinished += GameFinished;
    }

    private void OnDisable()
    {
        GM.OnGameFinished -= GameFinished;
    }

    private void Start()
    {
        LoadTavern();
    }

    private void GameFinished(MissionProgress result)
    {
        if (IsSpecialMap)
        {
            if (result.Complete)
            {
                Singleton<Unlocks>.Instance.AddUnlock(GM.Map.name);
            }
            IsSpecialMap = false;
            LoadTavern();
        }
        else if (IsTavern && result.Complete)
        {
            GM.OnGameCompleted();
        }
        else
        {
            LoadTavern();
        }
    }

    private void LoadTavern()
    {
        GM.MapLoader.LoadMap(Tavern);
    }
}
