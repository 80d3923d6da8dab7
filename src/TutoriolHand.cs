/*
 * A one-time tutorial pointer. It shows only while the PlayerPrefs value under key is 0, and marks
 * it 1 as soon as it appears. While active it follows one unit above focusTrans, and a click
 * destroys it.
 */
using UnityEngine;

public class TutoriolHand : MonoBehaviour {

    public Transform focusTrans;
    public string key = string.Empty;

    void Start()
    {
        int shownTut = PlayerPrefs.GetInt(key , 0);
        if(shownTut == 0)
        {
            gameObject.SetActive(true);
            PlayerPrefs.SetInt(key, 1);
            
        }
        else{
            gameObject.SetActive(false);
        }
        
    }

    void Update()
    {
        if (focusTrans != null)
        {
            transform.position = focusTrans.position + Vector3.up;
        }
    }

    public void OnClickTut()
    {
        if(gameObject.activeSelf)
            Destroy(gameObject);
    }
}
