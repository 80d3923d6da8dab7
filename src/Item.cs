/*
 * A pickup the player taps to collect. Start takes the camera from gameManager and starts a timer
 * that shrinks and destroys the item after five seconds. Update hit-tests each left click against
 * this object. The first hit in an unpaused, unfinished game stops the item's animation and fall
 * and sets _clicked so later clicks are ignored. It then applies the effect chosen by itemID
 * through gameManager and destroys the item 0.9 seconds later.
 */
using UnityEngine;
using System.Collections;

public class Item : MonoBehaviour
{
    public int itemID;
    public GameManager gameManager;
    public string itemName = string.Empty;

    private Camera _mainCam;
    private bool _clicked;

    public Item(int _id, string _name, GameManager _gam)
    {
        this.itemID = _id;
        this.itemName = _name;
        this.gameManager = _gam;
    }

	// Use this for initialization
	void Start ()
    {
       _mainCam = gameManager.GetComponent<Camera>();
        StartCoroutine(AutoDestroy());
	}

    IEnumerator AutoDestroy()
    {
        yield return new WaitForSeconds(5f);
        // Stops the animation before the half-second shrink to zero; the 0.7 s wait lets the tween
        // finish before the object is destroyed.
        this.gameObject.GetComponent<Animator>().enabled = false;
        iTween.ScaleTo(this.gameObject, Vector3.zero, 0.5f);
        yield return new WaitForSeconds(0.7f);
        Destroy(this.gameObject);
    }
	
	// Update is called once per frame
	void Update () {
	
        if((Input.GetMouseButtonDown(0)) && (!gameManager.isPaused) && (!_clicked))
        {
            // A zero direction makes the cast a point test at the cursor's world position, limited
            // to the IgnorePlayerMonster layer.
            RaycastHit2D _hit = Physics2D.Raycast(_mainCam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 10f, LayerMask.GetMask("IgnorePlayerMonster"));
            if((_hit.collider != null) && (_hit.collider.gameObject == this.gameObject) && (!gameManager.isFinishGame))
            {
                this.gameObject.GetComponent<Animator>().enabled = false;
                // Zero gravity holds the item in place, or keeps it on course for the move tweens
                // below.
                this.gameObject.GetComponent<Rigidbody2D>().gravityScale = 0f;
                _clicked = true;
                switch (itemID)
                {
                    // Item IDs 0 and 3 to 8 each refill the cannon slots whose canonBulletName
                    // matches one bullet name. All three slots are checked, so a name found in two
                    // slots refills both, and slots holding other bullets are left alone.
                    case 0:
                        for (int i = 0; i < 3; i++)
                        {
                            if (gameManager.canonBulletName[i] == "FireCannon")
                            {
                                gameManager.UpdateCannonBullet(i, 1, this.gameObject);
                            }
                        }
                        break;

                    case 1:
                        // Adds 20 points and flies the item to a fixed world position over 0.7 s,
                        // which finishes within the 0.9 s before it is destroyed.
                        gameManager.AddPoint(20);
                        iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(-6.67f, 3.9f, 0f), "islocal", false, "time", 0.7f, "easetype", iTween.EaseType.linear));
                        break;

                    case 2:
                        // Adds 30 health, flies the item to the health bar, then calls
                        // RecoveryHealth.
                        gameManager.BonusHealth(30f);
                        iTween.MoveTo(this.gameObject, iTween.Hash("position", gameManager.myHealthBar.transform.position, "islocal", false, "time", 0.7f, "easetype", iTween.EaseType.linear));
                        gameManager.RecoveryHealth();
                        break;

                    case 3:
                        for (int i = 0; i < 3; i++)
                        {
                            if (gameManager.canonBulletName[i] == "IceCannon")
                            {
                                gameManager.UpdateCannonBullet(i, 1, this.gameObject);
                            }
                        }
                        break;

                    case 4:
                        for (int i = 0; i < 3; i++)
                        {
                            if (gameManager.canonBulletName[i] == "SunrayCannon")
                            {
                                gameManager.UpdateCannonBullet(i, 1, this.gameObject);
                            }
                        }
                        break;
                    case 5:
                        for (int i = 0; i < 3; i++)
                        {
                            if (gameManager.canonBulletName[i] == "MagnetCannon")
                            {
                                gameManager.UpdateCannonBullet(i, 1, this.gameObject);
                            }
                        }
                        break;
                    case 6:
                        for (int i = 0; i < 3; i++)
                        {
                            if (gameManager.canonBulletName[i] == "NuclearCannon")
                            {
                                gameManager.UpdateCannonBullet(i, 1, this.gameObject);
                            }
                        }
                        break;
                    case 7:
                        for (int i = 0; i < 3; i++)
                        {
                            if (gameManager.canonBulletName[i] == "ToxicCannon")
                            {
                                gameManager.UpdateCannonBullet(i, 1, this.gameObject);
                            }
                        }
                        break;
                    case 8:
                        for (int i = 0; i < 3; i++)
                        {
                            if (gameManager.canonBulletName[i] == "RollingCannon")
                            {
                                gameManager.UpdateCannonBullet(i, 1, this.gameObject);
                            }
                        }
                        break;
                }
                // An itemID outside 0 to 8 applies no effect, but the item is still destroyed.
                Destroy(this.gameObject, 0.9f);
            }
        }
	}
}
