/*
 * Forwards move and attack commands to UnitsManager and FightManager, caching both from the
 * GameManager singleton on enable. MoveAndAttack chains them, so the attack starts only from the
 * move's finish callback.
 */
using UnityEngine;

public class UnitsControl : ModernBehaviour
{
  private GameManager GameManager;
  private FightManager FightManager;
  private UnitsManager UnitsManager;

  private void OnEnable()
  {
    GameManager = Singleton<GameManager>.Instance;
    FightManager = GameManager.FightManager;
    UnitsManager = GameManager.UnitsManager;
  }

  public void MoveUnit(Unit unit, Unit.WalkableTile tile, System.Action onMoveFinished = null)
  {
    UnitsManager.MoveUnit(unit, tile, onMoveFinished);
  }

  public void AttackUnit(Unit attacker, Unit target, System.Action onAttackFinish = null)
  {
    FightManager.Attack(attacker, target, onAttackFinish);
  }

  public void MoveAndAttack(Unit attacker, Unit.WalkableTile moveTile, Unit target, System.Action onAttackFinish = null)
  {
    MoveUnit(attacker, moveTile, () => AttackUnit(attacker, target, onAttackFinish));
  }

}
