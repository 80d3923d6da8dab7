using UnityEngine;

/// <summary>
/// Destroys its own object on the first 2D collision with anything.
/// </summary>
public class DeleBullet : MonoBehaviour {

  void OnCollisionEnter2D(Collision2D col)
  {
    Destroy(this.gameObject);
  }
}
