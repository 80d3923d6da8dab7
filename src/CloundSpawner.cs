using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns a cloud every 8 seconds, forever, at the spawner's x and z, with a random height, sprite
/// and leftward push. The height band runs from 60% to 90% of the screen height, converted to world
/// space once when the coroutine starts, so only the y values of the two corner points are used.
/// </summary>
public class CloundSpawner : MonoBehaviour {
  public Sprite[] cloudSpriteArrays;
  public Camera cam;
  public GameObject cloundPrefabs;
  // Use this for initialization
  void Start () {
    StartCoroutine(SpawnClound());
  }

  IEnumerator SpawnClound()
  {
    Vector3 _topLeftPoint = cam.ScreenToWorldPoint(new Vector3(Screen.width*0.2f, Screen.height * 0.9f, 0));

    Vector3 _bottomRightPoint = cam.ScreenToWorldPoint(new Vector3(Screen.width * 0.9f, Screen.height * 0.6f, 0));
    while (true)
    {
      GameObject _go = Instantiate(cloundPrefabs);
      _go.transform.position = new Vector3(transform.position.x , Random.Range(_bottomRightPoint.y, _topLeftPoint.y), transform.position.z);
      _go.GetComponent<SpriteRenderer>().sprite = cloudSpriteArrays[Random.Range(0, cloudSpriteArrays.Length)];
      _go.GetComponent<SpriteRenderer>().enabled = true;
      // Clouds move only because of this single push, so their drift speed is fixed when they
      // spawn.
      _go.GetComponent<Rigidbody2D>().AddForce(new Vector2( Random.Range(-10, -20), 0));

      yield return new WaitForSeconds(8);
    }
  }
}
