using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Works out and plays fights: the attacker's hit, then the defender's counter when it survives
/// and can reach back.
/// </summary>
public class FightManager : ModernBehaviour
{
    public class FightResult
    {
        public float AttackerDamage;
        public float DefenderDamage;
    }

    [SerializeField]
    private GameObject ExplosionPrefab;
    [SerializeField]
    [Tooltip("The main camera's CameraShake if null")]
    private CameraShake CameraShake;
    [SerializeField]
    [Tooltip("Pause after each hit (seconds)")]
    private float FightPause = 0.5f;

    private GameManager GM;

    private void Awake()
    {
        if (CameraShake == null)
        {
            CameraShake = Camera.main.GetComponent<CameraShake>();
        }
    }

    private void OnEnable()
    {
        GM = Singleton<GameManager>.Instance;
        GM.MapLoader.OnMapLoaded += MapLoaded;
    }

    private void OnDisable()
    {
        if (GM != null)
        {
            GM.MapLoader.OnMapLoaded -= MapLoaded;
        }
    }

    private void MapLoaded()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Damages are scaled by the tile each side stands on; there is no counter when the defender
    /// would not survive the rounded hit or stands out of its attack distance.
    /// </summary>
    public FightResult CalculateFight(Unit attacker, Unit defender)
    {
        FightResult result = new FightResult();
        result.AttackerDamage = attacker.GetDamage(defender.Parameters) * GM.MapManager.GetTile(defender.X, defender.Y).DamageFactor;

        int hit = Unit.RoundDamage(result.AttackerDamage);
        int distance = Mathf.Abs(attacker.X - defender.X) + Mathf.Abs(attacker.Y - defender.Y);
        if (defender.Health > hit &&
            defender.Parameters.AttackDistanceMin <= distance && distance <= defender.Parameters.AttackDistanceMax)
        {
            result.DefenderDamage = defender.GetDamage(attacker.Parameters, hit) * GM.MapManager.GetTile(attacker.X, attacker.Y).DamageFactor;
        }
        return result;
    }

    public void Attack(Unit attacker, Unit target, Action onFinish = null)
    {
        StartCoroutine(AttackRoutine(attacker, target, onFinish));
    }

    private IEnumerator AttackRoutine(Unit attacker, Unit target, Action onFinish)
    {
        attacker.Visual.LookAt(target);
        target.Visual.LookAt(attacker);

        FightResult fight = CalculateFight(attacker, target);
        WaitForSeconds pause = new WaitForSeconds(FightPause);

        Hit(target, fight.AttackerDamage);
        yield return pause;

        if (fight.DefenderDamage > 0)
        {
            Hit(attacker, fight.DefenderDamage);
            yield return pause;
        }

        attacker.FinishAttack();
        if (onFinish != null)
        {
            onFinish();
        }
    }

    private void Hit(Unit unit, float damage)
    {
        // Spawned beside the unit rather than under it, so a dying unit does not take it along.
        ExplosionPrefab.Spawn(unit.transform.parent, unit.transform.localPosition);
        CameraShake.Shake();
        unit.RecieveDamage(damage);
    }
}
