using UnityEngine;
using Frictionless;

public class FirstScreenController : MonoBehaviour {
  // Use this for initialization
  void Start () {
  }

  // Update is called once per frame
  void Update()
  {
  }
      public void OnClickPlay()
      {
        // The scene named SelectLevel must be included in the build for this to load.
        Application.LoadLevel("SelectLevel");
      }
}
