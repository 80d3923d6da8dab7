/*
 * Runs the cannon-pick panel shown before a battle. On start it fills the grid with each cannon
 * that has current stat data, except the steel cannon, shows tutorial hands on levels 1 and 2, and
 * moves the panel to the top edge of the screen. Slot 0 is fixed to the steel cannon. Tapping a
 * grid item fills the first free slot from 1 onward, and tapping a filled slot both switches the
 * cannon in GameManager and removes the pick. OnClickBattle copies the picks to GameManager,
 * rewires the slots for switching only, and slides the panel away.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class PickCanonManager : MonoBehaviour
{
	public Transform canonGrid;
	public Transform[] pickedSlot;
	public Transform selectCanonButtons;
	public GameObject pickCanonPanel;
	public Transform upgradeButton;

	public GameManager gameManagerScript;
	public Sprite circleButtonSprt;
	public GameObject[] functionButtons;
	
	/// <summary>
	/// Guard flags. Each is set at the start of a pick or removal and cleared by ChangeSprite or
	/// OnCompleteRemoveCanonPicked, which run inside that same call.
	/// </summary>
	bool _isPicking, _isRemoving;

	/// <summary>
	/// Picked names by slot, with spaces removed. PickItem and RemovePickedItem loop from 1, so
	/// index 0 keeps the steel cannon, and an empty string marks a free slot.
	/// </summary>
	string[] canonPickedNames = { "SteelCannon", "", "" };

	void Start() {

		// The upgrade tutorial appears only while the PlayerPrefs key FirstTimeUpgrade is 0. The
		// hand is given that key through TutoriolHand and is destroyed after 3 seconds.
		if (GameManager.Level == 1) {
			int _firstUpgrade = PlayerPrefs.GetInt("FirstTimeUpgrade", 0);
			if (_firstUpgrade == 0) {
				if (GameUtils.Gold > 0) {
					UpgradeShopView.isShowTutorial = true;
				}
				GameObject _hand = Instantiate(Resources.Load("Hand")) as GameObject;
				// Parenting to the pause panel's parent and making it the last sibling draws the
				// hand above the other UI under that parent.
				_hand.transform.SetParent(gameManagerScript.pausePanel.transform.parent);
				_hand.transform.SetAsLastSibling();
				_hand.transform.localScale = Vector3.one;
				_hand.transform.position = upgradeButton.transform.position + Vector3.up + Vector3.left * 1.5f;
				_hand.transform.FindChild("Text").transform.localPosition = _hand.transform.FindChild("Text").transform.localPosition + Vector3.left;
				_hand.GetComponent<TutoriolHand>().key = "FirstTimeUpgrade";
				_hand.transform.FindChild("Text").GetComponent<Text>().text = "Tap Here";
				_hand.SetActive(true);
				Destroy(_hand, 3f);
			}

		}
		// _index counts only the cannons shown, so grid children fill in order with no gaps for
		// skipped entries. The grid needs at least that many children.
		int _index = 0;
		foreach (CanonData _canonData in gameManagerScript.canonDataArrays) {
			if (_canonData.CurrentStatData != null) {
				string _name = _canonData.dataName;
				if (_name != "Steel Cannon") {
					Sprite _canonSprite = _canonData.presentImage;
					Transform _gridItem = canonGrid.GetChild(_index);
					// For example, "Fire Cannon" becomes "FireCannon". This string names the grid
					// item and is what canonPickedNames stores, so RemovePickedItem can find the
					// item again by name.
					string _nameRemovedSpace = Regex.Replace(_name, @"\s+", "");
					_gridItem.FindChild("Image").gameObject.SetActive(true);
					_gridItem.FindChild("Image").GetComponent<Image>().sprite = _canonData.presentImage;
					Transform _medalObj = _gridItem.FindChild("Medal");
					_medalObj.gameObject.SetActive(true);
					// Medals light from child 3 downward, UpgradeIndex - 1 of them. UpgradeIndex 3
					// lights children 3 and 2, and UpgradeIndex 1 lights none.
					for (int i = 0; i < _canonData.UpgradeIndex - 1; i++) {
						_medalObj.GetChild(3 - i).gameObject.SetActive(true);
					}

					if (GameManager.Level == 2) {
						int _firstTimePick = PlayerPrefs.GetInt("FirstTimePickedCannon", 0);
						// On level 2 the hand focuses on the first shown grid item, and only until
						// FirstTimePickedCannon is set.
						if (_firstTimePick == 0 && _index == 0) {
							GameObject _hand = Instantiate(Resources.Load("Hand")) as GameObject;
							_hand.transform.SetParent(gameManagerScript.pausePanel.transform.parent);
							_hand.transform.SetAsLastSibling();
							_hand.transform.localScale = Vector3.one;
							_hand.GetComponent<TutoriolHand>().key = "FirstTimePickedCannon";
							_hand.GetComponent<TutoriolHand>().focusTrans = _gridItem;
							_hand.transform.FindChild("Text").GetComponent<Text>().text= "Tap Here!";
							_hand.transform.FindChild("Text").GetComponent<Text>().color = Color.yellow;
							_hand.SetActive(true);
							Destroy(_hand, 4f);
						}
					}

					// The lambda captures locals declared inside the loop body, so each button
					// picks its own cannon, sprite and item.
					_gridItem.GetComponent<Button>().onClick.AddListener(() => { PickItem(_nameRemovedSpace, _canonSprite, _gridItem); });

					_gridItem.name = _nameRemovedSpace;
					_index++;
				}
			}
		}

		// The screen point (0, Screen.height) converts to the world y of the top edge. The panel
		// keeps its x and sits at that height.
		Vector3 _topCamPos = gameManagerScript.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, Screen.height, 0));
		pickCanonPanel.transform.position = new Vector3(pickCanonPanel.transform.position.x, _topCamPos.y, 0);
	}

	public void PickItem(string _canonName, Sprite _sprite, Transform _thisTransform) {
		if (!_isPicking && !_isRemoving) {
			// Only the first empty slot from 1 onward is filled. If every slot is full, the tap
			// does nothing.
			for (int _index = 1; _index < canonPickedNames.Length; _index++) {
				if (string.IsNullOrEmpty(canonPickedNames[_index])) {
					_isPicking = true;
					MusicManager.instance.PlayOneShot(gameManagerScript.buttonClickSound);
					ChangeSprite(pickedSlot[_index].FindChild("Icon").gameObject);
					// Greying the item and disabling its button stops the same cannon from being
					// picked twice.
					_thisTransform.GetComponent<Image>().color = Color.grey;
					_thisTransform.GetChild(0).GetComponent<Image>().color = Color.grey;
					_thisTransform.GetComponent<Button>().enabled = false;
					canonPickedNames[_index] = _canonName;
					// index holds a copy of the slot number for the ChangeCanon listener. Both
					// listeners fire on the slot's next tap: first the switch, then the removal.
					int index = _index;
					pickedSlot[_index].GetComponent<Button>().onClick.AddListener(() => { gameManagerScript.ChangeCanon(_canonName, index); });
					pickedSlot[_index].GetComponent<Button>().onClick.AddListener(() => { RemovePickedItem(_canonName); });
					if (_index > 0) {
						// The slot's bullet count and its CapLabel text both come from GetCap for
						// this cannon.
						gameManagerScript.canonBulletArrays[_index] = gameManagerScript.GetCap(_canonName);
					}
					pickedSlot[_index].FindChild("CapLabel").GetChild(0).GetComponent<Text>().text = gameManagerScript.GetCap(_canonName).ToString();
					pickedSlot[_index].FindChild("Icon").GetComponent<Image>().sprite = _sprite;
					break;
				}
			}
		}
	}

	public void RemovePickedItem(string _canonName) {
		// The pick is found by name, its slot is cleared, and the matching grid item is restored.
		// If no grid item matches, the slot is still emptied, but its icon and listeners stay.
		if (!string.IsNullOrEmpty(_canonName) && !_isRemoving && !_isPicking) {
			for (int i = 1; i < canonPickedNames.Length; i++) {
				if (canonPickedNames[i] == _canonName) {
					canonPickedNames[i] = string.Empty;
					foreach (Transform _item in canonGrid) {
						if (_item.name == _canonName) {
							_isRemoving = true;
							OnCompleteRemoveCanonPicked(_item.gameObject);
							gameManagerScript.canonBulletArrays[i] = 0;
							pickedSlot[i].FindChild("CapLabel").gameObject.SetActive(false);
							pickedSlot[i].FindChild("Icon").gameObject.SetActive(false);
							// This also removes the listener that is running now, so an empty slot
							// does nothing until a new pick adds listeners.
							pickedSlot[i].GetComponent<Button>().onClick.RemoveAllListeners();
							break;
						}
					}
					break;
				}
			}
		}
	}

	public void OnClickBattle() {
		MusicManager.instance.PlayOneShot(gameManagerScript.battleClickSound);

		// ClickBattleComplete deactivates this object, but the rest of this method still runs.
		ClickBattleComplete();

		foreach (GameObject _item in functionButtons) {
			_item.SetActive(false);
		}

		// Slot 0 is included here, so the steel cannon is copied into canonBulletName along with
		// the picks. The slot listeners are replaced with ChangeCanon alone, so a tap during
		// battle no longer removes the pick.
		for (int _index = 0; _index < canonPickedNames.Length; _index++) {
			if (!string.IsNullOrEmpty(canonPickedNames[_index])) {
				string _name = canonPickedNames[_index];
				gameManagerScript.canonBulletName[_index] = _name;
				pickedSlot[_index].GetComponent<Button>().onClick.RemoveAllListeners();
				int index = _index;
				pickedSlot[index].FindChild("Icon").gameObject.SetActive(true);
				pickedSlot[_index].GetComponent<Button>().onClick.AddListener(() => { gameManagerScript.ChangeCanon(_name, index); });
			}
		}
		gameManagerScript.SetItemList();
		// The buttons are moved out from under this object so they stay active after it is
		// deactivated.
		selectCanonButtons.SetParent(transform.parent);
		selectCanonButtons.SetAsFirstSibling();
		gameObject.GetComponent<Image>().enabled = false;
		// Twice the screen height puts the target above the screen. ignoretimescale lets the slide
		// run even at a time scale of 0.
		Vector3 _topCamPos = gameManagerScript.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, Screen.height * 2, 0));
		iTween.MoveTo(pickCanonPanel, iTween.Hash("position", new Vector3(pickCanonPanel.transform.position.x, _topCamPos.y, 0), "islocal", false,
													"time", 0.7f,
													"ignoretimescale", true));
		selectCanonButtons.GetComponent<Image>().enabled = false;
		// The buttons are placed at the world point for screen pixel (8, -5), just below the
		// bottom-left corner, and then scaled to one over 0.5 seconds.
		Vector3 _botCamPos = gameManagerScript.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(8, -5, 0));
		selectCanonButtons.transform.position = new Vector3(_botCamPos.x, _botCamPos.y, 0);
		iTween.ScaleTo(selectCanonButtons.gameObject, Vector3.one, 0.5f);
		foreach (Transform _icon in pickedSlot) {
			_icon.GetComponent<Image>().sprite = circleButtonSprt;
			_icon.FindChild("CapLabel").GetComponent<Image>().enabled = false;
		}
	}
	/// <summary>
	/// Restores normal time before GameManager starts the game, then hides the panel.
	/// </summary>
	public void ClickBattleComplete() {
		Time.timeScale = 1;
		gameManagerScript.StartGame();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Undoes PickItem's greying, makes the item clickable again and clears _isRemoving.
	/// </summary>
	public void OnCompleteRemoveCanonPicked(GameObject _go) {
		_go.GetComponent<Image>().color = Color.white;
		_go.transform.GetChild(0).GetComponent<Image>().color = Color.white;
		_go.GetComponent<Button>().enabled = true;
		_isRemoving = false;
	}
	/// <summary>
	/// Shows a slot's icon and its sibling CapLabel, then clears _isPicking.
	/// </summary>
	public void ChangeSprite(GameObject _go) {
		_go.SetActive(true);
		_go.transform.parent.FindChild("CapLabel").gameObject.SetActive(true);		
		_isPicking = false;
	}
}
