/*
 * Holds the serialized monster list that CategoryView reads by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CategoryModel : MonoBehaviour {

    public List<MonsterData> monsterModelList = new List<MonsterData>();

}
