/*
 * Destroys any object that leaves the map's trigger area, and first reports monsters among them to
 * GameManager as killed.
 */
using UnityEngine;

public class BounderMap : MonoBehaviour {
  [SerializeField]
  GameManager _gameManager;

	void Start () {
  }
	
	void Update () {
	
	}

  void OnTriggerExit2D(Collider2D other)
  {
    if (other.gameObject != null)
    {
      MonsterController _monster = other.gameObject.GetComponent<MonsterController>();

      if (_monster != null)
      {
        _gameManager.KillMonster();
      }
      Destroy(other.gameObject); 
    }

  }
}
