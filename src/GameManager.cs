/*
 * Runs one battle level from loading its wave script to showing the win or lose result. Start
 * reads the level text into one string per wave and builds an inactive spawner for every monster
 * group. StartGame activates the first wave, places supporters and the default cannon, and opens
 * play. Spawn and kill counters are then compared against a running milestone: each time the dead
 * count reaches it, GenMonsterByWave either opens the next wave or ends the level through an
 * unlock, Win or Lose. Tower health, gold, cannon ammo, pausing and the result panel share state
 * here, and isFinishGame stops most of them once the level has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Expects a Camera and an AudioSource on the same GameObject; Start, GetNearestMonster, the pause
/// flow and the end-of-level music all read them with GetComponent.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Number of aim dots; setTrajectoryPoints and HideGuideLines index trajectoryPoints from 0 up
    /// to this count.
    /// </summary>
    private int numOfTrajectoryPoints = 30;
    /// <summary>
    /// Created only in StartGame and only when Level is 5 or lower, so the aim-guide methods need
    /// that to have happened first.
    /// </summary>
    private List<GameObject> trajectoryPoints;
    /// <summary>
    /// Each instance must carry a SpriteRenderer, because the guide shows and hides dots by
    /// toggling it.
    /// </summary>
    public  GameObject  TrajectoryPointPrefeb;
    public  GameObject  gate;
    public  Transform   summonPoint;
    public  Transform   projectilePool;
    public  GameObject  hpLabel;
    public  GameObject[] boundersForFlyMonster;
    public  GameObject  healthFx;
    public  Animator    towerAnimator;
    /// <summary>
    /// Besides the pause menu, its parent is where the tutorial hands are attached.
    /// </summary>
    public  GameObject  pausePanel;
    public  GameObject  shootButton;
    public  GameObject  outOfAmmoLabel;
    /// <summary>
    /// Shows the fraction of waves still to come, set in GenMonsterByWave.
    /// </summary>
    public  Slider      waveBarSlider;
    public  ParticleSystem smokeParticle;

    /*Inside Game*/
    public int[] canonBulletArrays = new int[3];
    /// <summary>
    /// Names of the cannons whose ammo is kept in the three slots; SetItemList keeps only item
    /// prefabs whose itemName appears here, plus HP and Gold.
    /// </summary>
    public List<string> canonBulletName = new List<string> {string.Empty, string.Empty, string.Empty};
    /// <summary>
    /// One label per cannon slot. The label's grandparent is the slot button, which serves as the
    /// fly-to target for collected ammo, the highlight in ChangeCanon and a tutorial focus.
    /// </summary>
    public Text[] cannonBulletLabel = new Text[0];
    /// <summary>
    /// Item prefabs that GenItem picks from; SetItemList replaces this list with a filtered one.
    /// </summary>
    public List<Item> itemList = new List<Item>();
    [SerializeField]
    private float myHealth = 100;
    /// <summary>
    /// Player's total gold, seeded from GameUtils.Gold in Start and written back on every AddPoint.
    /// </summary>
    private int point = 0;
    /// <summary>
    /// Shows goldRewarded, the gold earned in this level, not the total in point.
    /// </summary>
    public Text pointLabel;

    /*Numbers*/
    public GameObject numberPrefab;
    public Transform CountdownPanel;
    public Transform supButtons;

    /*Angle Controller*/
    public Animator angleAnim;
    /// <summary>
    /// Both sliders take their starting values from MusicManager in Start and write back through
    /// OnChangeMusic and OnChangeSFX.
    /// </summary>
    public Slider musicSliderBar;
    public Slider soundEffectSliderBar;
    /*ResultPanel*/
    public GameObject resultPanel;
    public SkeletonAnimation skeletonResultAnim;
    public GameObject unlockedPanel;
    public Text levelLabel;
    /// <summary>
    /// Set in Start from the FirstKilled preference: false only while that key is unset or 0.
    /// </summary>
    public bool firstMonsterGened = true;
    /************************************************************/
    public static int Level = 0;
    /// <summary>
    /// Filled in Start with one string per entry; each holds segments split by '|', and each
    /// segment is read as name/delay/cooldown/count.
    /// </summary>
    private List<string> _waveData = new List<string>();

    public GameObject   background;
    /// <summary>
    /// Parent of the current cannon instance created in ChangeCanon.
    /// </summary>
    public Transform    canonKeeper;
    /// <summary>
    /// Given to every monster as its target, and GetNearestMonster ignores monsters whose x is not
    /// to the right of it.
    /// </summary>
    public Transform    towerTargetPoint;
    /// <summary>
    /// Holds one spawner per monster group, each named "wave" plus its wave index; GenMonsterByWave
    /// relies on that name format.
    /// </summary>
    public Transform    spawnerMonster;

    /// <summary>
    /// UnLockItem reaches entries by fixed index, up to index 8 here and index 2 in
    /// supporterDataArrays, so the inspector arrays must be at least that long and in that order.
    /// </summary>
    public CanonData[] canonDataArrays;
    public SupporterData[] supporterDataArrays;
    [HideInInspector]
    public List<BaseSubcharacter> supporterArrays;
    public Transform monsterPool;
    public Transform towerTransform;
    public Transform forestTrans;
    public UnityAdsRewardVideos unityAdsManager;

    /// <summary>
    /// Health at Start; Win measures stars and achievement thresholds against it.
    /// </summary>
    private float _maxTowerHealth;
    public Image myHealthBar;
    /// <summary>
    /// Slot in cannonBulletLabel that is highlighted as the current cannon.
    /// </summary>
    public int currentCanonIndex = 0;
    public bool isPaused = false;
    [SerializeField]
    private GameObject endAllLevelPanel;
    /// <summary>
    /// True only while ChangeCanon is building a new cannon; pointer events are ignored meanwhile.
    /// </summary>
    private bool _cooldownChangeCannon = false;
    private int _countMonsterDied = 0;
    private int _countMonsterSpawn = 0;
    /// <summary>
    /// Running total of monsters across all waves opened so far; the next wave opens when
    /// _countMonsterDied equals it exactly.
    /// </summary>
    private int _milestoneMonster = 0; //minimum number to gen monster
    /// <summary>
    /// Index of the next wave GenMonsterByWave will open.
    /// </summary>
    private int _countWave = 0;
    /// <summary>
    /// Gold earned during this level; shown on pointLabel and the result panel and handed to the ad
    /// manager as its reward quantity.
    /// </summary>
    public int goldRewarded = 0;
    /// <summary>
    /// Set by StartGame; ChangeCanon refuses to do anything before it is true.
    /// </summary>
    public bool _isStartedGame;
    /// <summary>
    /// Once true, Win, Lose, GameOver, UnLockItem, AddPoint, OnClickPause and OnPointerUp return
    /// without effect.
    /// </summary>
    public bool isFinishGame;
    private Camera _mainCam;
    private CanonController _canonController;
    /// <summary>
    /// Entry 0 is the battle track started in Start; entry 1 is played once, without looping, when
    /// the level ends by win or loss.
    /// </summary>
    public AudioClip[] backgroundSound;
    public AudioClip buttonClickSound;
    public AudioClip battleClickSound;

    #region Spine
    /// <summary>
    /// Must run before StartGame: it sets _mainCam, the starting health and _waveData, and it
    /// builds every spawner that GenMonsterByWave later switches on.
    /// </summary>
    private void Start()
    {
        if (PlayerPrefs.GetInt("FirstKilled", 0) == 0)
        {
            firstMonsterGened = false;
        }
        else
        {
            firstMonsterGened = true;
        }
        MusicManager.instance.StopMusic();
        // Request AD
        Singleton<AdmobManager>.Instance.RequestInterstitial();

        GetComponent<AudioSource>().clip = backgroundSound[0];
        GetComponent<AudioSource>().Play();
        _maxTowerHealth                  = myHealth;
        musicSliderBar.value             = MusicManager.instance.MusicVolume;
        soundEffectSliderBar.value       = MusicManager.instance.SoundVolume;
        point                            = GameUtils.Gold;
        pointLabel.text                  = goldRewarded.ToString();
        _mainCam                         = GetComponent<Camera>();
        // ScreenToWorldPoint of the screen origin gives the world x of the left edge; the tower
        // keeps its y and z and is moved onto that edge.
        towerTransform.position         = new Vector3(_mainCam.ScreenToWorldPoint(Vector3.zero).x, towerTransform.position.y, towerTransform.position.z);
        // Same idea for the right edge: the forest is placed at the world x of the screen's
        // bottom-right corner.
        forestTrans.position            = new Vector3(_mainCam.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x, forestTrans.position.y, forestTrans.position.z);
        myHealthBar.fillAmount = 1;
        // Loads Resources/LevelData/level{Level}, for example level3 when Level is 3.
        var levelTextAsset = Resources.Load($"LevelData/level{Level}") as TextAsset;
        var levelLines     = levelTextAsset.text.Split('\n');
        foreach (var line in levelLines)
        {
            // Every line containing START or END opens a new empty entry, and all other lines are
            // appended to the latest entry. Lines before the first marker are dropped. Example:
            // START, "A/0/2/5|", "B/3/1/2", END gives two entries, "A/0/2/5|B/3/1/2" and an empty
            // one.
            if (!string.IsNullOrEmpty(line)
                && line != "\n")
            {
                if (line.Contains("END")
                    || line.Contains("START"))
                {
                    _waveData.Add(string.Empty);
                }
                else if (_waveData.Count > 0)
                {
                    // Lines are joined with no separator added, so groups written on separate
                    // lines stay apart only through the '|' in the text.
                    _waveData[_waveData.Count - 1] += line;
                }
            }
        }
        levelLabel.text  = $"Level {Level + 1}";
        // Spawners for every wave are built here, long before StartGame opens the first wave.
        StartGenMonsterFirstTime();
    }
    /// <summary>
    /// Draws the aim guide for a shot with start position pStartPosition and velocity pVelocity.
    /// The velocity is turned into speed and angle, and dots are placed at times 0.1, 0.2 and so on
    /// up to 3.0 s using the 2D gravity magnitude. Example: velocity (5, 5) with gravity 9.81 puts
    /// the first dot at dx 0.5, dy 0.5 − 0.049 = 0.451. Needs trajectoryPoints from StartGame.
    /// </summary>
    public void setTrajectoryPoints(Vector3 pStartPosition, Vector3 pVelocity)
    {
 
        float velocity = Mathf.Sqrt((pVelocity.x * pVelocity.x) + (pVelocity.y * pVelocity.y));
        float angle = Mathf.Rad2Deg * (Mathf.Atan2(pVelocity.y, pVelocity.x));
        float fTime = 0;
 
        // Starting at 0.1 keeps the first dot off the launch point.
        fTime += 0.1f;
        for (int i = 0; i < numOfTrajectoryPoints; i++)
        {
            float dx = velocity * fTime * Mathf.Cos(angle * Mathf.Deg2Rad);
            float dy = velocity * fTime * Mathf.Sin(angle * Mathf.Deg2Rad) - (Physics2D.gravity.magnitude * fTime * fTime / 2.0f);
            // z is fixed at 2 whatever the start position's z is.
            Vector3 pos = new Vector3(pStartPosition.x + dx, pStartPosition.y + dy, 2);
            trajectoryPoints[i].transform.position = pos;
            // Dots at or below world y -2.55 are hidden rather than removed, so the same 30
            // objects are reused on every call.
            if (pos.y > -2.55f)
            {
                trajectoryPoints[i].GetComponent<SpriteRenderer>().enabled = true;
            }
            else
            {
                trajectoryPoints[i].GetComponent<SpriteRenderer>().enabled = false;
            }
 
            fTime += 0.1f;
        }
    }
 
    /// <summary>
    /// Only hides the dots; they stay alive for the next setTrajectoryPoints call.
    /// </summary>
    public void HideGuideLines()
    {
        for (int i = 0; i < numOfTrajectoryPoints; i++)
        {
            trajectoryPoints[i].GetComponent<SpriteRenderer>().enabled = false;
        }
    }
    private void Update()
    {
        // Escape also covers the Android back button in Unity, so back or Home opens the pause
        // menu.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
        {
            OnClickPause();
        }
    }

    /// <summary>
    /// Unity calls this both when the app goes to the background and when it returns. Both cases
    /// end in OnClickPause, which sets isPaused back to true before the level ends, so coming back
    /// also leaves the game paused.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        isPaused = pauseStatus;
        OnClickPause();
    }

    #endregion

    #region RecoverHealth
    /// <summary>
    /// Only plays the heal effect for 1.5 s; BonusHealth is what changes myHealth.
    /// </summary>
    public void RecoveryHealth()
    {
        var healGameObject = Instantiate(healthFx);
        healGameObject.SetActive(true);
        Destroy(healGameObject, 1.5f);
    }
    #endregion

    #region Update Cannon Bullet
    /// <summary>
    /// Flies the collected item to the slot button at _index while shrinking it to zero over 0.5 s.
    /// The ammo count and label update at once, without waiting for the tween; for example, slot 1
    /// holding 3 with _num 5 shows 8.
    /// </summary>
    public void UpdateCannonBullet(int _index, int _num, GameObject _itemObj)
    {
        iTween.MoveTo(_itemObj,
                      iTween.Hash("position", cannonBulletLabel[_index].transform.parent.parent.position,
                                  "islocal", false,
                                  "time", 0.5f,
                                  "easetype", iTween.EaseType.linear));
        iTween.ScaleTo(_itemObj,
                       iTween.Hash("scale", Vector3.zero,
                                   "time", 0.5f,
                                   "easetype", iTween.EaseType.linear));
        canonBulletArrays[_index] += _num;
        cannonBulletLabel[_index].text = canonBulletArrays[_index].ToString();
    }
    #endregion

    #region ItemGenerator
    /// <summary>
    /// Builds a new list from itemList that keeps items matching a cannon name in canonBulletName
    /// or named HP or Gold, then replaces itemList with it.
    /// </summary>
    public void SetItemList()
    {
        var tmpList = new List<Item>();
        foreach (var item in itemList)
        {
            if (canonBulletName.IndexOf(item.itemName) > -1
                || item.itemName == "HP" || item.itemName == "Gold")
            {
                tmpList.Add(item);
            }
        }
        itemList.Clear();
        itemList = tmpList;
    }

    /// <summary>
    /// Called with a drop position. There is a 20% chance (roll 0–19 of 0–99) to pick a random item
    /// ID from itemList. Every item with that ID is spawned at _pos, except that ID 2 needs a
    /// further one-in-three roll. Each spawned item is pushed up and left, and a tutorial hand is
    /// shown while the FirstItemDroped preference is 0.
    /// </summary>
    public void GenItem(Vector3 _pos)
    {
        var itemArray = new List<int>();
        foreach (var item in itemList)
        {
            itemArray.Add(item.itemID);
        }
        // Range with int arguments excludes the upper bound, so rolls run 0 to 99.
        var rollingItem = UnityEngine.Random.Range(0, 100);
        if (rollingItem < 20)
        {
            var randomIndex = UnityEngine.Random.Range(0, itemArray.Count);
            foreach (var item in itemList)
            {
                if (itemArray[randomIndex] == 2)
                {
                    // Rolled again for each item in the loop, but only the roll for the item that
                    // matches the chosen ID decides its drop.
                    int randomHP = UnityEngine.Random.Range(0, 3);
                    if (randomHP == 0
                        && item.itemID == itemArray[randomIndex])
                    {
                        GameObject itemGo = Instantiate(item.gameObject);
                        itemGo.GetComponent<Item>().gameManager = this;
                        itemGo.transform.position = _pos;
                        itemGo.SetActive(true);

                        // The preference key is passed to the hand; this method only reads it and
                        // never sets it.
                        var first = PlayerPrefs.GetInt("FirstItemDroped", 0);
                        if (first == 0)
                        {
                            var hand = Instantiate(Resources.Load("Hand")) as GameObject;
                            hand.transform.SetParent(pausePanel.transform.parent);
                            // First sibling renders behind the other children of the pause panel's
                            // parent.
                            hand.transform.SetAsFirstSibling();
                            hand.transform.localScale = Vector3.one;
                            hand.GetComponent<TutoriolHand>().key = "FirstItemDroped";
                            hand.GetComponent<TutoriolHand>().focusTrans = itemGo.transform;
                            hand.transform.FindChild("Text").GetComponent<Text>().text = "Tap to collect!";
                            hand.SetActive(true);
                            Destroy(hand, 2);
                        }

                        // Force (-0.5, 2) scaled by 100 becomes (-50, 200): a mostly upward toss
                        // slightly to the left.
                        itemGo.GetComponent<Rigidbody2D>().AddForce(new Vector2(-0.5f, 2) * 100);
                    }
                }
                else
                {
                    if (item.itemID == itemArray[randomIndex])
                    {
                        GameObject itemGo = Instantiate(item.gameObject);
                        itemGo.GetComponent<Item>().gameManager = this;
                        itemGo.transform.position = _pos;
                        itemGo.SetActive(true);

                        var first = PlayerPrefs.GetInt("FirstItemDroped", 0);
                        if (first == 0)
                        {
                            var hand = Instantiate(Resources.Load("Hand")) as GameObject;
                            hand.transform.SetParent(pausePanel.transform.parent);
                            hand.transform.SetAsFirstSibling();
                            hand.transform.localScale = Vector3.one;
                            hand.GetComponent<TutoriolHand>().key = "FirstItemDroped";
                            hand.GetComponent<TutoriolHand>().focusTrans = itemGo.transform;
                            hand.transform.FindChild("Text").GetComponent<Text>().text = "Tap to collect!";
                            hand.SetActive(true);
                            Destroy(hand, 2);
                        }

                        itemGo.GetComponent<Rigidbody2D>().AddForce(new Vector2(-0.5f, 2) * 100);
                    }
                }
            }
        }
    }
    #endregion

    #region
    /// <summary>
    /// Strips all whitespace from each cannon's dataName before comparing, so "Steel Cannon"
    /// matches "SteelCannon". If several match, the last one's cap wins; if none match, the result
    /// is 0.
    /// </summary>
    public int GetCap(string _canonName)
    {
        int _cap = 0;
        foreach (var canon in canonDataArrays)
        {
            string nameToStr = Regex.Replace(canon.dataName, @"\s+", "");
            if (nameToStr == _canonName)
            {
                _cap = canon.CurrentStatData.cap;
            }
        }
        return _cap;
    }
    #endregion

    #region Monster Finder
    /// <summary>
    /// Scans the children of _parent for the closest living monster within 12 units. It must be
    /// right of towerTargetPoint and below the top edge of the screen. When _isGetFlyMonster is
    /// false, children whose name contains "Fly" are skipped. Vector3.zero means no target, and
    /// every child must carry a MonsterController.
    /// </summary>
    public Vector3 GetNearestMonster(Vector3 _currentPos, Transform _parent, bool _isGetFlyMonster)
    {
        if (_parent.childCount > 0)
        {
            // World position of the screen's top-right corner; only its y is used, as the upper
            // limit.
            var _bounderScreen = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width,
                    Screen.height, 0));
            // Candidates must be strictly closer than this, so a monster exactly 12 units away is
            // never picked.
            float _distance    = 12; //12 is max value in game
            int _index         = -1;
            for (int i = 0; i < _parent.childCount; i++)
            {
                if (_isGetFlyMonster)
                {
                    var _tempDistance = Vector3.Distance(_currentPos, _parent.GetChild(i).position);
                    if (_tempDistance < _distance && !_parent.GetChild(i).GetComponent<MonsterController>()._isDeath)
                    {
                        if (_parent.GetChild(i).position.x > towerTargetPoint.position.x)
                        {
                            if (_parent.GetChild(i).position.y < _bounderScreen.y)
                            {
                                _distance     = _tempDistance;
                                _index        = i;
                            }
                        }
                    }
                }
                else
                {
                    if (!_parent.GetChild(i).name.Contains("Fly"))
                    {
                        var _tempDistance = Vector3.Distance(_currentPos, _parent.GetChild(i).position);
                        if (_tempDistance < _distance && !_parent.GetChild(i).GetComponent<MonsterController>()._isDeath)
                        {
                            if (_parent.GetChild(i).position.x > towerTargetPoint.position.x)
                            {
                                if (_parent.GetChild(i).position.y < _bounderScreen.y)
                                {
                                    _distance     = _tempDistance;
                                    _index        = i;
                                }
                            }
                        }
                    }
                }
            }
            if (_index >= 0)
            {
                if (!_parent.GetChild(_index).GetComponent<MonsterController>()._isDeath)
                {
                    return _parent.GetChild(_index).position;
                }
                return Vector3.zero;
            }
            return Vector3.zero;
        }
        // An empty parent logs a warning and also returns Vector3.zero.
        Debug.LogWarning("Parent transform don't have any child");
        return Vector3.zero;
    }
    #endregion


    #region Win/Lose

    #region UPGRADE | SPAWNMONSTER | KILLMONSTER | CHECKMONSTER | NEXTLEVEL | REPLAY
    /// <summary>
    /// Passes the current level to the shop through a static and loads the shop scene directly, not
    /// through LoadingScene.
    /// </summary>
    public void OnClickUpgrade()
    {
        MusicManager.instance.PlayOneShot(buttonClickSound);
        UpgradeShopController.currentLevel = Level;
        Debug.Log("CurrentLevel: " + Level);
        SceneManager.LoadScene("UpgradeShop");
    }

    /// <summary>
    /// Counts spawns. When the count reaches the milestone, every spawner is switched off, so no
    /// more monsters appear until the next wave reactivates its own spawners. Example: a first wave
    /// with groups of 5 and 2 sets the milestone to 7, and the seventh spawn stops all spawners.
    /// </summary>
    public void SpawnMonster()
    {
        _countMonsterSpawn++;
        if (_countMonsterSpawn == _milestoneMonster)
        {
            foreach (Transform child in spawnerMonster)
            {
                child.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Each death may open the next wave through CheckGenMonster.
    /// </summary>
    public void KillMonster()
    {
        _countMonsterDied++;
        CheckGenMonster();
    }

    /// <summary>
    /// Equality, not greater-or-equal: the next wave opens only when deaths match the milestone
    /// exactly.
    /// </summary>
    public void CheckGenMonster()
    {
        if (_milestoneMonster == _countMonsterDied)
        {
            GenMonsterByWave(false);
        }
    }
    /// <summary>
    /// Shows an interstitial unless the InAppPurchased preference is set. Level is raised before
    /// the scene is chosen: 0–14 MainGame, 15–24 Desert, 25–38 Hell, anything higher Forest.
    /// Example: clearing Level 14 makes it 15 and loads the desert scene.
    /// </summary>
    public void NextLevel()
    {
        Debug.Log("Next");
        MusicManager.instance.PlayOneShot(buttonClickSound);
        var isInApp = PlayerPrefs.GetInt("InAppPurchased", 0);
        if (isInApp == 0)
        {
            Singleton<AdmobManager>.Instance.ShowInterstitial();
        }
        Level++;
        if (Level <= 14)
        {
            LoadingScene.LoadScene("MainGame");
        }
        else if (Level > 14 && Level <= 24)
        {
            LoadingScene.LoadScene("MainGame_Desert");
        }
        else if (Level > 24 && Level <= 38)
        {
            LoadingScene.LoadScene("MainGame_Hell");
        }
        else
        {
            LoadingScene.LoadScene("MainGame_Forest");
        }
    }
    #endregion
    /// <summary>
    /// Runs once per level. It updates the achievement counters, reports leaderboards, saves the
    /// star rating and highest reached level, and then starts the win result animation.
    /// </summary>
    public void Win() //Win is finished
    {
        if (!isFinishGame)
        {
            //Checking if player take zero damage, then give him reward!
            if (myHealth == _maxTowerHealth)
            {
                // Counts wins taken with full health. The achievement is reported only when the
                // count is exactly 10, and its preference flag keeps the 2000 gold bonus to one
                // payout.
                PlayerPrefs.SetInt("Excellent", PlayerPrefs.GetInt("Excellent", 0) + 1);
            }
            var _ExcellentCount = PlayerPrefs.GetInt("Excellent", 0);
            if (_ExcellentCount == 10)
            {
                Social.ReportProgress("ACHIEVEMENT_EXCELLENT_ID", 100, success =>
                                                                              {
                                                                                  if (success
                                                                                      && PlayerPrefs.GetInt("ACHIEVEMENT_EXCELLENT_ID", 0) == 0)
                                                                                  {
                                                                                      AddPoint(2000);
                                                                                      PlayerPrefs.SetInt("ACHIEVEMENT_EXCELLENT_ID", 1);
                                                                                  }
                                                                              });
            }
            //Win Under 10%
            if (myHealth <= 0.1f * _maxTowerHealth)
            {
                // Counts wins with health at or below 10% of the start value; at exactly 10 it
                // reports an achievement whose 1500 bonus its own preference flag limits to one
                // payout.
                PlayerPrefs.SetInt("SoClose", PlayerPrefs.GetInt("SoClose", 0) + 1);
            }
            var _SoCloseCount = PlayerPrefs.GetInt("SoClose", 0);
            if (_SoCloseCount == 10)
            {
                Social.ReportProgress("ACHIEVEMENT_SO_CLOSE_ID", 100, success =>
                                                                         {
                                                                             if (success
                                                                                 && PlayerPrefs.GetInt("ACHIEVEMENT_SO_CLOSE_ID", 0) == 0)
                                                                             {
                                                                                 AddPoint(1500);
                                                                                 PlayerPrefs.SetInt("ACHIEVEMENT_SO_CLOSE_ID", 1);
                                                                             }
                                                                         });
            }
            // The zero-based Level is what gets reported as the level score.
            Social.ReportScore(Level, "LEADERBOARD_LEVEL_ID", success => { });
            Analytics.LogEndGameWin(Level.ToString());

            var _starCount = 0;

            var loadGames = LevelController.LoadGame();

            // Stars come from remaining health: at or below 20% gives 1, above 20% up to 80% gives
            // 2, above 80% gives 3. With a start of 100, health 15 gives 1, 80 gives 2 and 81
            // gives 3. Both branches compute the same count, and the latest win replaces any
            // earlier count for this level, even a higher one.
            if (!loadGames.StarDictionary.ContainsKey(Level))
            {
                if (myHealth <= 0.2f * _maxTowerHealth)
                {
                    _starCount = 1;
                }
                else if (0.2f * _maxTowerHealth < myHealth && myHealth <= 0.8f * _maxTowerHealth)
                {
                    _starCount = 2;
                }
                else if (myHealth > 0.8f * _maxTowerHealth)
                {
                    _starCount = 3;
                }
                loadGames.StarDictionary.Add(Level, _starCount);
            }
            else
            {
                if (myHealth <= 0.2f * _maxTowerHealth)
                {
                    _starCount = 1;
                }
                else if (0.2f * _maxTowerHealth < myHealth && myHealth <= 0.8f * _maxTowerHealth)
                {
                    _starCount = 2;
                }
                else if (myHealth > 0.8f * _maxTowerHealth)
                {
                    _starCount = 3;
                }
                loadGames.StarDictionary[Level] = _starCount;
            }
            // Sum of saved stars over every level, reported to the star leaderboard.
            var total = loadGames.StarDictionary.Sum(o => o.Value);

            Social.ReportScore(total, "LEADERBOARD_STARS_ID", success => { });


            // CurrentLevel only ever rises, so winning an earlier level again keeps later
            // progress.
            if (Level + 1 > loadGames.CurrentLevel)
            {
                loadGames.CurrentLevel = Level + 1;
            }
            LevelController.SaveGame(loadGames);
            // Set before the animation starts, so repeated calls to Win or Lose do nothing.
            isFinishGame = true;
            StartCoroutine(WaitToPlayAnim("win",
                                          1,
                                          "win_loop",
                                          skeletonResultAnim,
                                          _starCount,
                                          true));
        }
    }

    /// <summary>
    /// Before Level 49 it shows the normal result panel. It hides any unlock panel first, plays the
    /// first animation for _time seconds and fills the board. It wires the Next button for win or
    /// loss, lights stars on a win, then switches to the second animation. From Level 49 on, only a
    /// win shows the final panel, and only if endAllLevelPanel is assigned.
    /// </summary>
    IEnumerator WaitToPlayAnim(string _firstAnim, float _time, string _secondAnim, SkeletonAnimation _skeletonAnim, int _starNum, bool _isWin, bool _isLoop = true)
    {
        if (Level < 49) //If player not finishing all game
        {
            if (unlockedPanel.activeSelf)
            {
                HideUnlockPanel();
                // Gives the unlock panel's 0.5 s shrink time to finish before the result panel
                // appears.
                yield return new WaitForSeconds(0.5f);
            }
            unityAdsManager.rewardQty = goldRewarded;
            resultPanel.SetActive(true);
            _skeletonAnim.gameObject.SetActive(true);
            _skeletonAnim.state.SetAnimation(0, _firstAnim, false);
            yield return new WaitForSeconds(_time);
            resultPanel.transform.GetChild(0).gameObject.SetActive(true);
            resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Point").GetComponent<Text>().text = "+" + goldRewarded;
            // On a loss, Next leads to the upgrade shop, plus an interstitial unless purchased.
            // RemoveAllListeners runs first so listeners added on earlier calls do not pile up.
            if (!_isWin)
            {
                resultPanel.transform.GetChild(0).FindChild("Smallboard").FindChild("Text").gameObject.SetActive(true);
                resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Next").gameObject.SetActive(true);
                resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Next").GetComponent<Button>().onClick.RemoveAllListeners();
                resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Next").GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickUpgrade();
                });
                var _isInApp = PlayerPrefs.GetInt("InAppPurchased", 0);
                if (_isInApp == 0)
                {
                    resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Next").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        Singleton<AdmobManager>.Instance.ShowInterstitial();
                    });
                }
            }
            else
            {
                resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Next").GetComponent<Button>().onClick.RemoveAllListeners();
                resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Next").GetComponent<Button>().onClick.AddListener(() =>
                {
                    NextLevel();
                });
                resultPanel.transform.GetChild(0).FindChild("Smallboard").FindChild("Text").gameObject.SetActive(false);
                Transform _starTrans = resultPanel.transform.GetChild(0).FindChild("Smallboard").FindChild("Stars");
                _starTrans.gameObject.SetActive(true);
                // Lights one star every 0.5 s, so the Stars object needs at least _starNum
                // children, each with a child to enable.
                for (int i = 0; i < _starNum; i++)
                {
                    _starTrans.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    yield return new WaitForSeconds(0.5f);
                }
            }
            _skeletonAnim.state.SetAnimation(0, _secondAnim, _isLoop);
        }
        else //Final win when player finish all game!
        {
            // A loss at Level 49 or later shows no result panel at all.
            if (endAllLevelPanel != null && _isWin)
            {
                resultPanel.SetActive(true);
                _skeletonAnim.gameObject.SetActive(true);
                _skeletonAnim.state.SetAnimation(0, _firstAnim, false);
                endAllLevelPanel.SetActive(true);
            }
        }
    }

    #region Function for unlocking item
    /// <summary>
    /// Takes the one-based number of the level just cleared. The unlock levels each map to one
    /// cannon or supporter entry. If that entry has no stats yet, it is upgraded and the unlock
    /// panel is shown, and Win is not called here. Otherwise Win runs at once. These cases must
    /// match the unlock list in GenMonsterByWave, or a listed level would neither unlock nor win.
    /// </summary>
    public void UnLockItem(int _level)
    {
        if (!isFinishGame)
        {
            switch (_level)
            {
                case 1:
                    if (supporterDataArrays[2].CurrentStatData == null)
                    {
                        supporterDataArrays[2].Upgrade();
                        ShowUnlockedItem(supporterDataArrays[2].presentImage, supporterDataArrays[2].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 2:
                    if (canonDataArrays[3].CurrentStatData == null)
                    {
                        canonDataArrays[3].Upgrade();
                        ShowUnlockedItem(canonDataArrays[3].presentImage, canonDataArrays[3].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 4:
                    if (canonDataArrays[2].CurrentStatData == null)
                    {
                        canonDataArrays[2].Upgrade();
                        ShowUnlockedItem(canonDataArrays[2].presentImage, canonDataArrays[2].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 6:
                    if (supporterDataArrays[0].CurrentStatData == null)
                    {
                        supporterDataArrays[0].Upgrade();
                        ShowUnlockedItem(supporterDataArrays[0].presentImage, supporterDataArrays[0].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 8:
                    if (canonDataArrays[7].CurrentStatData == null)
                    {
                        canonDataArrays[7].Upgrade();
                        ShowUnlockedItem(canonDataArrays[7].presentImage, canonDataArrays[7].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 13:
                    if (canonDataArrays[6].CurrentStatData == null)
                    {
                        canonDataArrays[6].Upgrade();
                        ShowUnlockedItem(canonDataArrays[6].presentImage, canonDataArrays[6].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 18:
                    if (supporterDataArrays[1].CurrentStatData == null)
                    {
                        supporterDataArrays[1].Upgrade();
                        ShowUnlockedItem(supporterDataArrays[1].presentImage, supporterDataArrays[1].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 23:
                    if (canonDataArrays[5].CurrentStatData == null)
                    {
                        canonDataArrays[5].Upgrade();
                        ShowUnlockedItem(canonDataArrays[5].presentImage, canonDataArrays[5].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 28:
                    if (canonDataArrays[0].CurrentStatData == null)
                    {
                        canonDataArrays[0].Upgrade();
                        ShowUnlockedItem(canonDataArrays[0].presentImage, canonDataArrays[0].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 33:
                    if (canonDataArrays[8].CurrentStatData == null)
                    {
                        canonDataArrays[8].Upgrade();
                        ShowUnlockedItem(canonDataArrays[8].presentImage, canonDataArrays[8].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
                case 38:
                    if (canonDataArrays[4].CurrentStatData == null)
                    {
                        canonDataArrays[4].Upgrade();
                        ShowUnlockedItem(canonDataArrays[4].presentImage, canonDataArrays[4].dataName);
                    }
                    else
                    {
                        Win();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Turns off the panel's Animator so it cannot override the scale, then shrinks the panel to
    /// zero over 0.5 s. The panel itself stays active.
    /// </summary>
    public void HideUnlockPanel()
    {
        unlockedPanel.GetComponent<Animator>().enabled = false;
        iTween.ScaleTo(unlockedPanel, Vector3.zero, 0.5f);
    }

    /// <summary>
    /// Expects an "Image" child whose first child holds the Image, and a "Text" child; the caption
    /// becomes the item name plus " Unlocked !".
    /// </summary>
    private void ShowUnlockedItem(Sprite _sprt, string _itemName)
    {
        unlockedPanel.transform.FindChild("Image").GetChild(0).GetComponent<Image>().sprite = _sprt;
        unlockedPanel.transform.FindChild("Text").GetComponent<Text>().text                  = _itemName + " Unlocked !";
        unlockedPanel.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Runs once per level. The Mainboard image is destroyed outright, not hidden, before the
    /// result runs with zero stars as a loss.
    /// </summary>
    public void Lose()
    {
        if (!isFinishGame)
        {
            Analytics.LogEndGameLose(Level.ToString());
            isFinishGame = true;
            towerAnimator.Play("LoseAnim");
            Destroy(resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Image").gameObject);
            StartCoroutine(WaitToPlayAnim("lose",
                                          1,
                                          "lose_loop",
                                          skeletonResultAnim,
                                          0,
                                          false));
        }
    }
    #endregion

    #region  Generating Monster
    /// <summary>
    /// Skips the rest of the current wave. Deaths are set equal to the milestone and every live
    /// monster in monsterPool is destroyed, so the equality check opens the next wave at once.
    /// </summary>
    public void OnClickNextWave()
    {
        MusicManager.instance.PlayOneShot(buttonClickSound);
        _countMonsterDied = _milestoneMonster;
        DestroyAllChildObject(monsterPool);

        CheckGenMonster();
    }
    /// <summary>
    /// Builds one spawner per group in every wave. For a segment "Orc/2/1.5/6" in wave 0 it loads
    /// Resources/Monster/Orc and names the object "wave0". It sets a start delay of 2, a cooldown
    /// of 1.5 and a maximum of 6 monsters. Segments with fewer than four fields are skipped, and
    /// the spawner's first child must have a MonsterController.
    /// </summary>
    public void GenAllMonster()
    {
        char[] charsToTrim = { ' ', '\t', '\n', '\r' };
        for (var j = 0; j < _waveData.Count; j++)
        {
            var wave = _waveData[j].Split('|');
            foreach (var s in wave)
            {
                s.Trim(charsToTrim);
                if (!string.IsNullOrEmpty(s))
                {
                    string[] monsterInWaveInfo = s.Split('/');
                    if (monsterInWaveInfo.Length >= 4)
                    {
                        var tmp = Instantiate(Resources.Load("Monster/" + monsterInWaveInfo[0].Trim(charsToTrim))) as GameObject;
                        tmp.transform.parent = spawnerMonster;
                        // This name is what GenMonsterByWave matches for activation and later
                        // parses with Substring(4).
                        tmp.name             = "wave" + j;
                        tmp.GetComponent<GameSpawner>().monsterPool = monsterPool;
                        tmp.GetComponent<GameSpawner>().delayTimeAtStart = float.Parse(monsterInWaveInfo[1].Trim(charsToTrim));
                        tmp.GetComponent<GameSpawner>().Cooldown = float.Parse(monsterInWaveInfo[2].Trim(charsToTrim));
                        tmp.GetComponent<GameSpawner>().gameManager = this;
                        tmp.GetComponent<GameSpawner>().maxNumberOfMonster = int.Parse(monsterInWaveInfo[3].Trim(charsToTrim));
                        tmp.transform.localPosition = Vector3.zero;
                        tmp.transform.localScale = Vector3.one;
                        MonsterController monsterController = tmp.transform.GetChild(0).GetComponent<MonsterController>();
                        monsterController.target      = towerTargetPoint;
                        monsterController.gameManager = this;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts only when deaths equal the milestone. While another wave remains, it adds that wave's
    /// monster counts to the milestone, turns on only that wave's spawners and destroys spawners
    /// from earlier waves. It then advances the wave index and the bar. Otherwise it plays the end
    /// track, clears all spawners and goes to an unlock or Win.
    /// </summary>
    public void GenMonsterByWave(bool _isHideMonster)
    {
        char[] charsToTrim = { ' ', '\t', '\n', '\r' };
        if (_milestoneMonster == _countMonsterDied)
        {
            // The last entry of _waveData never runs as a wave. With 4 entries, waves 0, 1 and 2
            // run, and when _countWave reaches 3 the level ends.
            if (_waveData.Count > _countWave + 1)
            {
                var wave = _waveData[_countWave].Split('|');
                foreach (var s in wave)
                {
                    s.Trim(charsToTrim);
                    if (!string.IsNullOrEmpty(s))
                    {
                        string[] monsterInWaveInfo = s.Split('/');
                        if (monsterInWaveInfo.Length >= 4)
                        {
                            // The milestone is cumulative: a first wave with groups of 5 and 2
                            // makes it 7, and a second wave with 4 makes it 11.
                            _milestoneMonster += int.Parse(monsterInWaveInfo[3].Trim(charsToTrim));
                        }
                    }
                }
                foreach (Transform child in spawnerMonster)
                {
                    if (child.name == "wave" + _countWave)
                    {
                        child.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (child.gameObject.activeSelf)
                        {
                            child.gameObject.SetActive(false);
                        }
                    }
                }
                foreach (Transform spawnPoint in spawnerMonster)
                {
                    // Every spawner must be named "wave" plus a number, or int.Parse throws.
                    // Destroy takes effect at the end of the frame, so removing children here does
                    // not disturb this loop.
                    if (int.Parse(spawnPoint.name.Substring(4)) < _countWave)
                    {
                        Destroy(spawnPoint.gameObject);
                    }
                }
                _countWave++;
                // Fraction of waves left. With 4 entries, opening wave 0 gives (4 − 1 − 1) / 4 =
                // 0.5, and opening wave 2 gives 0.
                waveBarSlider.value = (float)(_waveData.Count - _countWave - 1) / _waveData.Count;
            }
            else
            {
                GetComponent<AudioSource>().Stop();
                GetComponent<AudioSource>().clip = backgroundSound[1];
                GetComponent<AudioSource>().loop = false;
                GetComponent<AudioSource>().Play();
                DestroyAllChildObject(spawnerMonster);
                var levelAfter = Level + 1;
                List<int> unlockLevel = new List<int> { 1, 2, 4, 6, 8, 13, 18, 23, 28, 33, 38 };
                // Uses the one-based level number, matching the cases in UnLockItem.
                if (unlockLevel.IndexOf(levelAfter) > -1)
                {
                    UnLockItem(Level + 1);
                }
                else
                {
                    Win();
                }
            }
        }
        // StartGame passes true, so the pool is hidden while the first wave is set up, and
        // StartGame shows it again later.
        if (_isHideMonster)
        {
            monsterPool.gameObject.SetActive(false);
        }
    }
    #region Destroy Monster Object
    void DestroyAllChildObject(Transform _parentTransform)
    {
        int _childCount = _parentTransform.childCount;
        // Walks from the last child down to index 0, destroying each child of the given transform.
        for (int i = _childCount - 1; i >= 0; i--)
        {
            Destroy(_parentTransform.GetChild(i).gameObject);
        }
    }
    #endregion  
    #region On Hide/Show Monster 
    /// <summary>
    /// Toggles the spawner whose name equals the button's name ignoring case, so a button "Wave2"
    /// controls "wave2". The button turns gray when the spawner is hidden and white when it is
    /// shown.
    /// </summary>
    public void HideShowMonster(GameObject _button)
    {
        foreach (Transform child in spawnerMonster)
        {
            if (child.name.ToLower() == _button.name.ToLower())
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                    _button.GetComponent<Image>().color = Color.gray;
                }
                else
                {
                    child.gameObject.SetActive(true);
                    _button.GetComponent<Image>().color = Color.white;
                }
            }
        }
    }
    #endregion
    #endregion
    #region Add Point

    /// <summary>
    /// Adds to both the total and this level's reward, then checks gold achievement tiers by total.
    /// Totals of 10,000–99,999 report tier 1 with a 500 bonus, 100,000–999,999 tier 2 with 8,000,
    /// and 1,000,000 or more tier 3 with 96,000. Each bonus comes back through AddPoint, and its
    /// preference is set first so that nested call cannot pay the same bonus twice.
    /// </summary>
    public void AddPoint(int _addedPoint)
    {
        if (!isFinishGame)
        {
            point += _addedPoint;
            goldRewarded += _addedPoint;
            GameUtils.Gold = point;
            pointLabel.text = goldRewarded.ToString();
            if (GameUtils.Gold >= 10000 && GameUtils.Gold < 100000)
            {
                Social.ReportProgress("ACHIEVEMENT_GOLD_1_ID", 100, success =>
                                                                  {
                                                                      if (success
                                                                          && PlayerPrefs.GetInt("ACHIEVEMENT_GOLD_1_ID", 0) == 0)
                                                                      {
                                                                          PlayerPrefs.SetInt("ACHIEVEMENT_GOLD_1_ID", 1);
                                                                          AddPoint(500);
                                                                      }
                                                                  });
            }
            else if (GameUtils.Gold >= 100000 && GameUtils.Gold < 1000000)
            {
                Social.ReportProgress("ACHIEVEMENT_GOLD_2_ID", 100, success =>
                                                                  {
                                                                      if (success
                                                                          && PlayerPrefs.GetInt("ACHIEVEMENT_GOLD_2_ID", 0) == 0)
                                                                      {
                                                                          PlayerPrefs.SetInt("ACHIEVEMENT_GOLD_2_ID", 1);
                                                                          AddPoint(8000);
                                                                      }
                                                                  });
            }
            else if (GameUtils.Gold >= 1000000)
            {
                Social.ReportProgress("ACHIEVEMENT_GOLD_3_ID", 100, success =>
                                                                  {
                                                                      if (success
                                                                          && PlayerPrefs.GetInt("ACHIEVEMENT_GOLD_3_ID", 0) == 0)
                                                                      {
                                                                          PlayerPrefs.SetInt("ACHIEVEMENT_GOLD_3_ID", 1);
                                                                          AddPoint(96000);
                                                                      }
                                                                  });
            }
        }
    }
    #endregion
    #region Hit Tower
    /// <summary>
    /// Subtracts damage. If health would go below zero, it is set to 0 and the game ends. The bar
    /// shows health out of 100, so 100 minus 30 damage leaves 70 and a fill of 0.7.
    /// </summary>
    public void Hit(float _dmg)
    {
        if (myHealth - _dmg >= 0)
        {
            myHealth -= _dmg;
        }
        else
        {
            myHealth = 0;
            GameOver();
        }
        myHealthBar.fillAmount = myHealth / 100;
    }

    /// <summary>
    /// Adds health up to a cap of 100; 90 plus 20 gives 100, and the bar fill is health divided by
    /// 100.
    /// </summary>
    public void BonusHealth(float _health)
    {
        if (myHealth + _health < 100)
        {
            myHealth += _health;
        }
        else
        {
            myHealth = 100;
        }
        myHealthBar.fillAmount = myHealth / 100;
    }
    #endregion
    #region Button Function
    /// <summary>
    /// Starts play. Aim dots are made only for levels 0–5, then ads and analytics start. The first
    /// wave opens with the monster pool hidden, the game is flagged as started, and supporters and
    /// the default cannon are placed. Finally the pool is shown, and on level index 2 a
    /// change-cannon tutorial appears.
    /// </summary>
    public void StartGame()
    {
        if (Level <= 5)
        {
            trajectoryPoints = new List<GameObject>();
            for (int i = 0; i < numOfTrajectoryPoints; i++)
            {
                GameObject tempGameObject = Instantiate(TrajectoryPointPrefeb);
                tempGameObject.GetComponent<SpriteRenderer>().enabled = false;
                trajectoryPoints.Insert(i, tempGameObject);
            }
        }
        unityAdsManager.StartRequestAds();
        Analytics.LogSceneName(null);
        GenMonsterByWave(true);
        _isStartedGame = true;
        //Unlock supporter item
        foreach(var supporter in supporterDataArrays)
        {
            if (supporter.CurrentStatData != null)
            {
                // Each supporter the player owns is loaded from Resources/Sup by its name without
                // spaces. It is placed at the tower child "Sup_" plus that name, and its
                // controller is taken from a child with the same name.
                string nameToStr = Regex.Replace(supporter.dataName, @"\s+", "");
                GameObject supporterGo = Instantiate(Resources.Load("Sup/" + nameToStr)) as GameObject;
                supporterGo.transform.SetParent(towerTransform);
                supporterGo.transform.localScale = Vector3.one;
                supporterGo.transform.localPosition = towerTransform.FindChild("Sup_" + nameToStr).localPosition;
                BaseSubcharacter supporterController = supporterGo.transform.FindChild(nameToStr).GetComponent<BaseSubcharacter>();
                supporterArrays.Add(supporterController);
                supporterController.gameManager = this;
                supporterController.monsterPool = monsterPool;
                // Supporters whose controller name contains LightShield also get the gate and
                // summon point.
                if (supporterController.name.Contains("LightShield"))
                {
                    supporterController.GetComponent<Knight_Supporter>().gate = gate;
                    supporterController.GetComponent<Knight_Supporter>().summonPoint = summonPoint;
                }
                // Damage is rolled once here between the stat's minimum and maximum and then stays
                // fixed for the level.
                supporterController.damage = GameUtils.RollDamage(supporter.CurrentStatData.minDamage, supporter.CurrentStatData.maxDamage);
                supporterController.AttackRange = supporter.CurrentStatData.attackRange;
                supporterController.attackSpeed = supporter.CurrentStatData.attackSpeed;
                // The cooldown starts equal to the attack speed value.
                supporterController.cooldownTime = supporter.CurrentStatData.attackSpeed;
                supporterGo.SetActive(true);
            }
        }
        // Has to come after _isStartedGame is set, since ChangeCanon does nothing before that;
        // slot 0 becomes the highlighted cannon.
        ChangeCanon("SteelCannon", 0);
        shootButton.SetActive(true);
        monsterPool.gameObject.SetActive(true);
        // On level index 2 (shown as Level 3), a hand points at cannon slot 1 while the
        // FirstTimeChangeCannon preference is 0, and it is destroyed after 3 s.
        if (Level == 2)
        {
            var first = PlayerPrefs.GetInt("FirstTimeChangeCannon", 0);
            if (first == 0)
            {
                var hand = Instantiate(Resources.Load("Hand")) as GameObject;
                hand.transform.SetParent(pausePanel.transform.parent);
                hand.transform.SetAsLastSibling();
                hand.transform.localScale = Vector3.one;
                hand.GetComponent<TutoriolHand>().key = "FirstTimeChangeCannon";
                hand.GetComponent<TutoriolHand>().focusTrans = cannonBulletLabel[1].transform.parent.parent;
                hand.transform.FindChild("Text").GetComponent<Text>().text = "Change Cannon";
                hand.transform.FindChild("Text").GetComponent<Text>().color = Color.yellow;
                hand.SetActive(true);
                Destroy(hand, 3);
            }
        }
    }

    /// <summary>
    /// Only builds the spawners; no wave opens until GenMonsterByWave runs.
    /// </summary>
    public void StartGenMonsterFirstTime()
    {
        GenAllMonster();
    }

    /// <summary>
    /// Restores normal time, since pause sets it to 0. Shows an interstitial unless purchased, then
    /// reloads the current Level's scene with the same level ranges as NextLevel.
    /// </summary>
    public void Restart()
    {
        Time.timeScale = 1;
        var isInApp = PlayerPrefs.GetInt("InAppPurchased", 0);
        if (isInApp == 0)
        {
            Singleton<AdmobManager>.Instance.ShowInterstitial();
        }
        if (Level <= 14)
        {
            LoadingScene.LoadScene("MainGame");
        }
        else if (Level > 14 && Level <= 24)
        {
            LoadingScene.LoadScene("MainGame_Desert");
        }
        else if (Level > 24 && Level <= 38)
        {
            LoadingScene.LoadScene("MainGame_Hell");
        }
        else
        {
            LoadingScene.LoadScene("MainGame_Forest");
        }
    }

    /// <summary>
    /// Does nothing once the level has ended. It freezes the game with timeScale 0 and mutes the
    /// battle track. The panel's first child slides to the world y of the top screen edge, with the
    /// tween set to ignore timescale so it still moves while time is frozen.
    /// </summary>
    public void OnClickPause()
    {
        if (!isFinishGame)
        {
            pausePanel.transform.SetAsLastSibling();
            isPaused = true;
            MusicManager.instance.PlayOneShot(buttonClickSound);
            GetComponent<AudioSource>().mute = true;
            Time.timeScale = 0;
            pausePanel.SetActive(true);
            var bounderWorldPos = _mainCam.ScreenToWorldPoint(new Vector3(0, Screen.height, 0));
            iTween.MoveTo(pausePanel.transform.GetChild(0).gameObject,
                          iTween.Hash("position", new Vector3(pausePanel.transform.GetChild(0).transform.position.x,
                                                              bounderWorldPos.y,
                                                              0),
                                      "islocal", false,
                                      "time", 0.5f,
                                      "ignoretimescale", true));
        }
    }

    /// <summary>
    /// Time is reset to 1 before loading the menu, because this can be reached from the pause menu
    /// with time frozen.
    /// </summary>
    public void OnClickMenu()
    {
        MusicManager.instance.PlayContinueMusic();
        var isInApp = PlayerPrefs.GetInt("InAppPurchased", 0);
        if (isInApp == 0)
        {
            Singleton<AdmobManager>.Instance.ShowInterstitial();
        }
        MusicManager.instance.PlayOneShot(buttonClickSound);
        Time.timeScale = 1;
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Slides the panel's first child up to 1.5 screen heights in local space, ignoring timescale
    /// because time is still frozen. When the tween completes, it calls UnPause on this GameObject.
    /// </summary>
    public void OnClickResume()
    {
        MusicManager.instance.PlayOneShot(buttonClickSound);
        iTween.MoveTo(pausePanel.transform.GetChild(0).gameObject,
                      iTween.Hash("position", new Vector3(0, Screen.height * 1.5f, 0),
                                  "islocal", true,
                                  "time", 0.5f,
                                  "easetype", iTween.EaseType.easeInBounce,
                                  "oncomplete", "UnPause",
                                  "ignoretimescale", true,
                                  "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Reverses OnClickPause: clears the flag, unmutes the battle track, restarts time and hides
    /// the panel.
    /// </summary>
    public void UnPause()
    {
        isPaused = false;
        GetComponent<AudioSource>().mute = false;
        MusicManager.instance.PlayOneShot(buttonClickSound);
        Time.timeScale = 1;
        pausePanel.SetActive(false);
    }

    /// <summary>
    /// Slider values at or below -20 are replaced with -80 before reaching MusicManager; -25
    /// becomes -80 while -19 passes through unchanged.
    /// </summary>
    public void OnChangeMusic()
    {
        var _sliderValue = musicSliderBar.value;
        if (_sliderValue <= -20)
        {
            _sliderValue = -80;
        }
        MusicManager.instance.MusicVolume = _sliderValue;
    }

    /// <summary>
    /// Same cut-off as the music slider: values at or below -20 become -80 before being stored as
    /// the sound-effect volume.
    /// </summary>
    public void OnChangeSFX()
    {
        var _sliderValue = soundEffectSliderBar.value;
        if (_sliderValue <= -20)
        {
            _sliderValue = -80;
        }
        MusicManager.instance.SoundVolume = _sliderValue;
    }

    /// <summary>
    /// Switches to the non-looping end track and then calls Lose, once per level.
    /// </summary>
    public void GameOver()
    {
        if (!isFinishGame)
        {
            GetComponent<AudioSource>().Stop();
            GetComponent<AudioSource>().clip = backgroundSound[1];
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().Play();
            Lose();
        }
    }
    #endregion
    #region Canon Manage
    /// <summary>
    /// Plays the click even when the change is refused. It requires a non-empty name, a started
    /// game and no change already in progress. It then destroys the previous cannon, moves the
    /// highlight from the old slot to _index, loads Resources/Canons/&lt;name&gt; under canonKeeper
    /// and takes its controller from the "Canon" child.
    /// </summary>
    public void ChangeCanon(string _canonName, int _index)
    {
        MusicManager.instance.PlayOneShot(buttonClickSound);
        if (!string.IsNullOrEmpty(_canonName)
            && _isStartedGame
            && !_cooldownChangeCannon)
        {
            _cooldownChangeCannon = true;
            if (_canonController != null)
            {
                _canonController.SelfDestroy();
                _canonController = null;
            }
            cannonBulletLabel[currentCanonIndex].transform.parent.parent.GetComponent<Image>().color = Color.white;
            currentCanonIndex = _index;
            cannonBulletLabel[_index].transform.parent.parent.GetComponent<Image>().color = new Color32(255, 237, 0, 255);
            GameObject _canon = Instantiate(Resources.Load("Canons/" + _canonName)) as GameObject;
            Analytics.LogGun(_canonName);
            _canon.transform.SetParent(canonKeeper);
            _canon.transform.localScale    = Vector3.one;
            _canon.transform.localPosition = Vector3.zero;
            _canonController =_canon.transform.FindChild("Canon").GetComponent<CanonController>();
            _canon.transform.FindChild("Canon").GetComponent<CanonController>().gameManager = this;
            // Cleared within the same call, so the cooldown flag is only true while this method
            // runs.
            _cooldownChangeCannon                                                           = false;
        }
    }
    #endregion
    #region Controll Shoot
    /// <summary>
    /// Ignored while a cannon change is in progress, once the level has ended or when no cannon
    /// exists.
    /// </summary>
    public void OnPointerUp()
    {
        if (!_cooldownChangeCannon)
        {
            if (!isFinishGame
                && _canonController != null)
            {
                _canonController.OnPointerUp();
            }
        }
    }

    /// <summary>
    /// Ignored during a cannon change or when no cannon exists; unlike OnPointerUp, it still
    /// reaches the cannon after the level has ended.
    /// </summary>
    public void OnPointerDown()
    {
        if (!_cooldownChangeCannon)
        {
            if (_canonController != null)
            {
                _canonController.OnPointerDown();
            }
        }
    }
    #endregion
}
