/*
 * Runs an unattended demo. It loads a random map from MapsList and, if RandomizeAI is set, gives
 * every team AI control with random settings. Each time the game reports a finished match, it
 * loads another random map. Demo scene buttons call into it to raise OnStartGame and
 * OnRestartGame, which the scene flow code subscribes to, and to open promo links.
 */
using UnityEngine;
using System;

public class DemoMissionsManager : Singleton<DemoMissionsManager>
{
    public Action OnRestartGame = () => { };
    public Action OnStartGame = () => { };

    [SerializeField] private bool RandomizeAI = true;
    [SerializeField] private MapsList MapsList;

    [SerializeField, Range(0f, 1f)]
    private float MusicVolume = 1;

    [SerializeField]
    private string KanobuURL = string.Empty;

    [SerializeField]
    private string VkURL = string.Empty;

    [SerializeField]
    private AudioClip Music;

    public int CurrentIndex { get; private set; }
    GameManager GM;
    MapLoader ML;
    SBAnalytics SBAnalytics;

    private void Awake()
    {
        GM = GameManager.Instance;
        ML = GM.MapLoader;
        CurrentIndex = -1;
        SBAnalytics = FindObjectOfType<SBAnalytics>();
    }

    private void Start()
    {
        StartNext();

        // Uses the configured clip when one is set, otherwise the background music of GM.Map.
        SoundKit.Instance.PlayBackgroundMusic(Music != null ? Music : GM.Map.BackgroundMusic, MusicVolume);
    }

    private void OnEnable()
    {
        // Each finished match starts the next random demo map.
        GM.OnGameFinished += GameFinished;
    }

    private void OnDisable()
    {
        if (GM != null)
        {
            GM.OnGameFinished -= GameFinished;
        }
    }

    public void StartGamePressed()
    {
        OnStartGame();
    }

    public void RestartPressed()
    {
        OnRestartGame();
    }

    // On KANOBU promo button
    public void KanobuPressed()
    {
        Application.OpenURL(KanobuURL);
        // Analytics is optional: the link still opens when no SBAnalytics object was found in
        // Awake.
        if (SBAnalytics != null)
            SBAnalytics.LinkPressed("Kanobu");
    }

    // On VK promo button
    public void VKPressed()
    {
        Application.OpenURL(VkURL);
        if (SBAnalytics != null)
            SBAnalytics.LinkPressed("VK");
    }

    private void GameFinished(MissionProgress result)
    {
        StartNext();
    }

    private void StartNext()
    {
        bool isRandomNearestEnemyTargeted = false;
        bool isAttackIfPossible = false;

        MapObject mapObject = Utils.Random(MapsList.Maps);
        // AI settings are written to this instance, not to the map asset listed in MapsList.
        MapObject map = Instantiate(mapObject);

        if (RandomizeAI)
        {
            // Randomize map AI parameters
            foreach (var team in map.Teams)
            {
                team.Control = MapObject.TeamParameters.ControlType.AI;
                var ai = team.AI;
                ai.AttackFromTile = Utils.Random<MapObject.AISettings.AttackPosition>();
                ai.AttackIfPossible = Utils.Random(90f);
                ai.MoveIfCannotAttack = Utils.Random<MapObject.AISettings.Move>();

                isAttackIfPossible = isAttackIfPossible || ai.AttackIfPossible;

                isRandomNearestEnemyTargeted = isRandomNearestEnemyTargeted || ai.MoveIfCannotAttack == MapObject.AISettings.Move.NearestEnemy;
            }
        }

        // Ensures at least one team has AttackIfPossible and at least one moves toward the nearest
        // enemy. With RandomizeAI off, both flags stay false, so a random team is changed each
        // time whatever its existing settings.
        if (!isAttackIfPossible)
        {
            Utils.Random(map.Teams).AI.AttackIfPossible = true;
        }

        if (!isRandomNearestEnemyTargeted)
        {
            Utils.Random(map.Teams).AI.MoveIfCannotAttack = MapObject.AISettings.Move.NearestEnemy;
        }
        ML.LoadMap(map);
    }
}
