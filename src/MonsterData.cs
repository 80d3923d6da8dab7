/*
 * Display data for a monster entry: images, name, description, stats held as text, and a boss
 * flag.
 */
using UnityEngine;

public class MonsterData : ScriptableObject
{
    public Sprite presentImage;
    public Sprite iconImage;
    public string dataName;
    public string decription;
    public string health;
    public string attack;
    public string armor;
    public string resist;
    public string speed;

    public bool isBoss = false;
}
