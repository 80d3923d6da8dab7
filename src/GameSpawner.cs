/*
 * Spawns copies of one enemy prefab at startPoint into monsterPool on a coroutine: first after
 * delayTimeAtStart, then once per Cooldown, registering each spawn with gameManager. Spawning
 * stops when maxNumberOfMonster have been created, when isGenEnemy is false or when the game is
 * finished. These conditions are checked only between spawns.
 */
using UnityEngine;
using System.Collections;

public class GameSpawner : MonoBehaviour
{
    private enum EnemyType
    {
        Melle,
        Archer,
        Fly,
        Magic
    }

    public GameObject enemy;

    public Transform monsterPool;

    public GameManager gameManager;

    public int maxNumberOfMonster = 1;

    public float delayTimeAtStart;

    public float Cooldown;

    [SerializeField]
    private Transform startPoint;

    [SerializeField]
    private EnemyType enemyType;

    [SerializeField]
    private bool isGenEnemy = true;

    private int currentNumberOfMonster = 0;

    void Start()
    {
        StartCoroutine(GenEnemy());
    }

    IEnumerator GenEnemy()
    {
        yield return new WaitForSeconds(delayTimeAtStart);
        while ((isGenEnemy == true) && (currentNumberOfMonster < maxNumberOfMonster) && (!gameManager.isFinishGame))
        {
            GameObject _en = Instantiate(enemy);
            _en.name = enemy.name;
            gameManager.SpawnMonster();
            _en.transform.parent = monsterPool;
            float _randomY = 0f;
            // Flying enemies get a random height between 1.5 and 3.8; a roll of 2.4 places the
            // enemy 2.4 units above startPoint.
            if(enemyType == EnemyType.Fly)
            {
                _randomY = Random.Range(1.5f, 3.8f);
            }
            // Non-melee enemies have their attack range shifted by up to half a unit either way.
            // The MonsterController is taken from the root, or from the first child when the root
            // has none.
            if(enemyType != EnemyType.Melle)
            {
                if(_en.GetComponent<MonsterController>() != null)
                {
                    _en.GetComponent<MonsterController>().range += Random.Range(-0.5f, 0.5f);
                }
                else
                {
                    _en.transform.GetChild(0).GetComponent<MonsterController>().range += Random.Range(-0.5f, 0.5f);
                }
            }
            _en.transform.position = startPoint.position + Vector3.up * _randomY;
            _en.SetActive(true);
            currentNumberOfMonster++;
            yield return new WaitForSeconds(Cooldown);
        }
        
    }

}
