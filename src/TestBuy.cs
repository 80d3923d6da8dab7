/*
 * Holds an inspector-assigned button and a public click handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestBuy : MonoBehaviour
{
    [SerializeField] private Button button;

    public void OnTestBuyClick()
    {
    }
}
