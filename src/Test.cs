using UnityEngine;
using Spine;

public class Test : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Button hooks that show Context.InappBox and Context.Waiting.
    /// </summary>
    public void Onclick()
    {
        Context.InappBox.Show();
    }

    public void Onclick2()
    {
        Context.Waiting.ShowWaiting();
    }
}
