/*
 * Builds a three-tab collection screen of characters, trails and boost badges as horizontal
 * carousels, and lets the player scroll, buy and equip items. Start fills each content object with
 * one prefab per enum value in enum order. EquipItem and PurchaseItem rely on that order, because
 * they turn the focused child index nearestX back into an enum value by position. Update
 * recomputes nearestX every frame and refreshes the name, description and buttons when it changes.
 * Only currentContent is on screen; resetCurrents moves tab contents by offScreen and points the
 * ScrollRect at the selected one.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class BCollectionsCallback : BUICallback {

	/// <summary>
	/// Static flag read once by Start, one frame after the screen opens; when set, the boosts tab
	/// opens at position 0.6 and the flag is cleared so it only applies once.
	/// </summary>
	public static bool SkipToSaleBoostBadge = false;

	public ScrollRect CollectionScrollRect;
	public GameObject CharactersContent;
	public GameObject TrailsContent;
	public GameObject BoostsContent;

	public BBoostInfoCallback BoostInfo;

	public GameObject PurchaseButton;
	public GameObject PurchaseButtonCoinImage;
	public GameObject EquipButton;

	public AudioClip ScrollSound;
	public AudioClip PurchaseSound;
	public AudioClip EquipSound;

	public Text Name;
	public Text Description;
	public GameObject SponsorContainer;
	public Image SponsorImage;

	public GameObject[] TabButtons;
	public GameObject PlayButton;
	public GameObject HomeButton;

	public GameObject RaysObject;

	public ParticleSystem PurchasePfx;

	public BLoadingScreen LoadingScreen;

	private readonly Vector3 focusScale = Vector3.one * 1f;
	private readonly Vector3 unfocusScale = Vector3.one * 0.5f;

	/// <summary>
	/// Huge downward offset, fixed when the component is created from the screen height. Inactive
	/// contents carry it once; resetCurrents adds it to the outgoing content and subtracts it from
	/// the incoming one.
	/// </summary>
	private readonly Vector3 offScreen = Vector3.down * (Screen.height * 3000);

	/// <summary>
	/// Index of the focused child in currentContent; EquipItem and PurchaseItem also use it as the
	/// enum index of the selected item.
	/// </summary>
	private int nearestX;
	/// <summary>
	/// Starts at -1, and resetCurrents sets it back to -1, so the next Update always treats the
	/// focus as changed and refreshes the UI.
	/// </summary>
	private int lastNearestX = -1;

	private Button currentTabButton;
	private GameObject currentContent;

	private Coroutine snapToDiscreteCoroutine;

	/// <summary>
	/// Keeps the scroll sound silent for the first focus refresh after loading.
	/// </summary>
	private bool justLoaded = true;

	/// <summary>
	/// Saved normalized scroll positions, one per tab, restored when that tab is selected again.
	/// </summary>
	private float characterScrollX, trailScrollX, boostScrollX;

	/// <summary>
	/// Turns off the button animators so they do not override the scale-in tweens; the oncomplete
	/// callbacks turn them back on. The first three tab buttons appear one after another, at delays
	/// of 0.8, 0.95 and 1.1 seconds.
	/// </summary>
	IEnumerator Start() {
		PlayButton.GetComponent<Animator>().enabled = false;
		HomeButton.GetComponent<Animator>().enabled = false;

		// Set up UI elements.
		float tabButtonsDelay = 0.8f;
		for (int i = 0; i < 3; i++) {
			iTween.ScaleFrom(TabButtons[i], iTween.Hash("scale", Vector3.zero, "time", 0.2f, "delay", tabButtonsDelay, "easetype", iTween.EaseType.easeOutBack));
			tabButtonsDelay = tabButtonsDelay + 0.15f;
		}

		iTween.ScaleFrom(PlayButton, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "delay", 1.7f, "easetype", iTween.EaseType.easeOutBack, "oncompletetarget", gameObject, "oncomplete", "onPlayButtonTweenedIn"));
		iTween.ScaleFrom(HomeButton, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "delay", 2.0f, "easetype", iTween.EaseType.easeOutBack, "oncompletetarget", gameObject, "oncomplete", "onHomeButtonTweenedIn"));

		if (BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["collection"] != null) {
			SponsorImage.sprite = BSponsorshipManager.GetSponsorImage("collection");
			// Sizes the sponsor image to the pixel size of its sprite's texture.
			SponsorImage.GetComponent<RectTransform>().sizeDelta = new Vector2(SponsorImage.sprite.texture.width, SponsorImage.sprite.texture.height);
			SponsorContainer.SetActive(true);
		}

		// Set up collection elements.
		currentContent = CharactersContent;
		currentTabButton = TabButtons[0].GetComponent<Button>();
		currentTabButton.interactable = false;

		populateContentLists();

		List<Skin> skins = System.Enum.GetValues(typeof(Skin)).Cast<Skin>().ToList();
		// Opens the characters tab on the equipped skin by using index / (count - 1). For example,
		// index 3 of 7 children gives 3 / 6 = 0.5. If the skin is not found, IndexOf returns -1,
		// which Clamp01 turns into 0.
		CollectionScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(skins.IndexOf(Player.CurrentSkin) / (float)(CharactersContent.transform.childCount - 1));
		characterScrollX = CollectionScrollRect.horizontalNormalizedPosition;

		List<Trail> trails = System.Enum.GetValues(typeof(Trail)).Cast<Trail>().ToList();
		trailScrollX = Mathf.Clamp01(trails.IndexOf(Player.CurrentTrail) / (float)(TrailsContent.transform.childCount - 1));

		// With no badge equipped, boostScrollX keeps its default of 0, and setNormalizedPosition
		// ignores a target of 0.
		if (Player.CurrentBoostBadge != null) {
			List<BoostBadge> badges = System.Enum.GetValues(typeof(BoostBadge)).Cast<BoostBadge>().ToList();
			boostScrollX = Mathf.Clamp01(badges.IndexOf(Player.CurrentBoostBadge.Type) / (float)(BoostsContent.transform.childCount - 1));
		}

		// Characters is the starting tab, so trails and boosts start off screen.
		TrailsContent.transform.localPosition = TrailsContent.transform.localPosition + offScreen;
		BoostsContent.transform.localPosition = BoostsContent.transform.localPosition + offScreen;

		// The tab switch below runs on the next frame, after Update has already run once for the
		// characters tab.
		yield return null;

		if (SkipToSaleBoostBadge) {
			SwitchToBoosts(TabButtons[2].GetComponent<Button>());
			setNormalizedPosition(0.6f);
			SkipToSaleBoostBadge = false;
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			GoHome();
		}

		float currentX = CollectionScrollRect.horizontalNormalizedPosition;
		float lastItemIndex = currentContent.transform.childCount - 1;

		// Snap index for the focused item: round(position * (count - 1)), clamped. With 5 items
		// and position 0.6, 4 * 0.6 + 0.5 = 2.9, which truncates to index 2. A single item gives a
		// last index of 0, so the index stays 0.
		nearestX = Mathf.Clamp((int)(lastItemIndex * currentX + 0.5f), 0, (int)lastItemIndex);
		// The UI is refreshed only when the focused index changes, not every frame.
		if (nearestX != lastNearestX) {
			lastNearestX = nearestX;

			if (!justLoaded) {
				BAudioManager.Instance.CreateAndPlayAudio(ScrollSound, false, 0.8f, AudioType.Sfx);
			} else {
				justLoaded = false;
			}

			for (int i = 0; i < currentContent.transform.childCount; i++) {
				Transform child = currentContent.transform.GetChild(i);
				// Tweens every child, so the focused item grows to full scale and the others
				// shrink to half.
				iTween.ScaleTo(child.gameObject, iTween.Hash("scale", (i == nearestX) ? focusScale : unfocusScale, "time", 0.2f));
	
				// Set up focused item elements.
				if (i == nearestX) {
					BCollectionItemInfo collectionItemInfo = child.GetComponent<BCollectionItemInfo>();
					Name.text = collectionItemInfo.Name;
					Description.text = collectionItemInfo.Description;

					// Equipped items show no button, unlocked items show Equip, and locked items
					// show Purchase with their price.
					if (collectionItemInfo.Equipped) {
						PurchaseButton.SetActive(false);
						EquipButton.SetActive(false);
					} else if (collectionItemInfo.Unlocked) {
						PurchaseButton.SetActive(false);
						EquipButton.SetActive(true);
					} else {
						// When a boost sponsor image is mapped and the item has a non-zero
						// DiscountedCoinCost, the item is offered at cost 0. PurchaseItem checks
						// the same condition and skips the coin charge.
						if (BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["boost"] != null && collectionItemInfo.DiscountedCoinCost != 0) {
							checkCoinCount(0);
						} else {
							checkCoinCount(collectionItemInfo.CoinCost);
						}
						PurchaseButton.SetActive(true);
						EquipButton.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Stops a snap still in progress so it does not fight the new drag.
	/// </summary>
	private void onDrag() {
		if (snapToDiscreteCoroutine != null) {
			StopCoroutine(snapToDiscreteCoroutine);
		}
	}

	private void onDragEnded() {
		snapToDiscreteCoroutine = StartCoroutine(scrollToItem());
	}

	/// <summary>
	/// Waits until the horizontal fling speed drops to 500 or below, then eases over 0.2 seconds to
	/// the nearest item. For example, with 5 items at position 0.6, (int)(4 * 0.6 + 0.5) = 2, and 2
	/// / 4 gives a target of 0.5.
	/// </summary>
	private IEnumerator scrollToItem() {
		float lastItemIndex = currentContent.transform.childCount - 1;

		while (Mathf.Abs(CollectionScrollRect.velocity.x) > 500.0f) {
			yield return null;
		}

		float normalizedScrollX = CollectionScrollRect.horizontalNormalizedPosition;

		float nearestPosition = (int)(lastItemIndex * normalizedScrollX + 0.5f) / lastItemIndex;
		nearestPosition = Mathf.Clamp01(nearestPosition);

		// The loop can end before the fraction reaches 1, so the exact target is assigned
		// afterwards.
		for (float timer = 0.0f; timer <= 0.2f; timer += Time.deltaTime) {
			CollectionScrollRect.horizontalNormalizedPosition = Mathf.Lerp(normalizedScrollX, nearestPosition, timer / 0.2f);
			yield return null;
		}

		CollectionScrollRect.horizontalNormalizedPosition = nearestPosition;
		snapToDiscreteCoroutine = null;
	}

	/// <summary>
	/// Saves the position of the tab being left, before resetCurrents swaps currentContent.
	/// </summary>
	private void storePreviousScrollPos() {
		if (currentContent == CharactersContent) {
			characterScrollX = CollectionScrollRect.horizontalNormalizedPosition;
		} else if (currentContent == TrailsContent) {
			trailScrollX = CollectionScrollRect.horizontalNormalizedPosition;
		} else if (currentContent == BoostsContent) {
			boostScrollX = CollectionScrollRect.horizontalNormalizedPosition;
		}
	}

	/// <summary>
	/// A target of exactly 0 leaves the ScrollRect where it is.
	/// </summary>
	private void setNormalizedPosition(float _target) {
		if (_target != 0.0f) {
			CollectionScrollRect.horizontalNormalizedPosition = _target;
		}
	}

	/// <summary>
	/// A cost of 0 shows "FREE!" without the coin icon. The button can be pressed only when
	/// CoinCount is at least the cost; for example, 150 coins against a cost of 200 disables it.
	/// </summary>
	private void checkCoinCount(uint _currentItemCost) {
		if (_currentItemCost == 0) {
			PurchaseButtonCoinImage.SetActive(false);
			(PurchaseButton.GetComponentInChildren<Text>()).text = "FREE!";
		}
		else {
			PurchaseButtonCoinImage.SetActive(true);
			(PurchaseButton.GetComponentInChildren<Text>()).text = _currentItemCost.ToString();
		}

		PurchaseButton.GetComponent<Button>().interactable = (Player.CoinCount < _currentItemCost) ? false : true;
	}

	// Callback to animator play button on tween complete
	private void onPlayButtonTweenedIn() {
		PlayButton.GetComponent<Animator>().enabled = true;
	}

	// Callback to animator home button on tween complete
	private void onHomeButtonTweenedIn() {
		HomeButton.GetComponent<Animator>().enabled = true;
	}

	private bool didGoHome;

	/// <summary>
	/// didGoHome is never reset, so repeated Escape presses or taps start only one transition.
	/// </summary>
	public void GoHome() {
		if (!didGoHome) {
			didGoHome = true;
			StartCoroutine(closeCurtainAndGoHome());
		}
	}

	/// <summary>
	/// Saving and switching to the title happen only after the curtain coroutine finishes.
	/// </summary>
	private IEnumerator closeCurtainAndGoHome() {
		LoadingScreen.gameObject.SetActive(true);
		BAudioManager.Instance.StopMusic(1.0f);
		yield return StartCoroutine(LoadingScreen.CloseCurtains());
		SaveLoadManager.Save();
		BGameStateManager.GoToTitle(true);
	}

	public void RestartGame() {
		LoadingScreen.gameObject.SetActive(true);
		BAudioManager.Instance.StopMusic(1.0f);
		StartCoroutine(BGameStateManager.CloseCurtainAndRestartGame(LoadingScreen));
	}

	/// <summary>
	/// Clears the Equipped flag on every item of the current tab, then equips the enum value at
	/// nearestX through Player and marks that child as equipped. This is correct only while child
	/// order matches enum order.
	/// </summary>
	public void EquipItem() {
		BAudioManager.Instance.CreateAndPlayAudio(EquipSound, false, 1.0f, AudioType.Sfx);

		if (currentContent == CharactersContent) {
			foreach (BCollectionItemInfo itemInfo in CharactersContent.GetComponentsInChildren<BCollectionItemInfo>()) {
				itemInfo.Equipped = false;
			}

			Skin newSkin = System.Enum.GetValues(typeof(Skin)).Cast<Skin>().ElementAt(nearestX);
			Player.EquipSkinIfUnlocked(newSkin);
		} else if (currentContent == TrailsContent) {
			foreach (BCollectionItemInfo itemInfo in TrailsContent.GetComponentsInChildren<BCollectionItemInfo>()) {
				itemInfo.Equipped = false;
			}

			List<Trail> trails = System.Enum.GetValues(typeof(Trail)).Cast<Trail>().ToList();
			Trail newTrail = trails.ElementAt(nearestX);
			Player.EquipTrailIfUnlocked(newTrail);
		} else if (currentContent == BoostsContent) {
			foreach (BCollectionItemInfo itemInfo in BoostsContent.GetComponentsInChildren<BCollectionItemInfo>()) {
				itemInfo.Equipped = false;
			}

			BoostBadge newBadge = System.Enum.GetValues(typeof(BoostBadge)).Cast<BoostBadge>().ElementAt(nearestX);
			Player.EquipBadgeIfUnlocked(newBadge);

			BoostInfo.UpdateContent();
			// With exactly one badge unlocked, this makes the same SlideInOut(false) call that
			// SwitchToBoosts makes when badges exist.
			if (Player.UnlockedBadges.Count == 1) {
				BoostInfo.SlideInOut(false);
			}
		}

		Transform childTransform = currentContent.transform.GetChild(nearestX);
		BCollectionItemInfo collection = childTransform.GetComponent<BCollectionItemInfo>();
		collection.Equipped = true;

		// Moves the rays to the newly equipped item and scales them up from zero. The item pulses
		// to 1.2 and back; the second tween is delayed 0.2 seconds so it starts when the first
		// ends.
		RaysObject.transform.localScale = Vector3.zero;
		RaysObject.transform.SetParent(childTransform);
		RaysObject.transform.localPosition = Vector3.zero;
		iTween.ScaleTo(RaysObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "easetype", iTween.EaseType.easeOutBack));
		iTween.ScaleTo(childTransform.gameObject, iTween.Hash("scale", Vector3.one * 1.2f, "time", 0.2f, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(childTransform.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutBack));

		StartCoroutine(deactivateButtonWithAnim(EquipButton));

		SaveLoadManager.Save();
	}

	/// <summary>
	/// Plays the purchase sound first. It then returns early if the selected enum value is already
	/// unlocked; otherwise it unlocks and equips the item, checks achievements, updates the
	/// visuals, charges coins and saves.
	/// </summary>
	public void PurchaseItem() {
		BAudioManager.Instance.CreateAndPlayAudio(PurchaseSound, false, 1.0f, AudioType.Sfx);

		if (currentContent == CharactersContent) {
			Skin newSkin = System.Enum.GetValues(typeof(Skin)).Cast<Skin>().ElementAt(nearestX);
			if (Player.UnlockedSkins.Contains(newSkin)) {
				return;
			}

			foreach (BCollectionItemInfo itemInfo in CharactersContent.GetComponentsInChildren<BCollectionItemInfo>()) {
				itemInfo.Equipped = false;
			}

			Player.UnlockSkin(newSkin);
			Player.EquipSkinIfUnlocked(newSkin);

			BGameCenterManager.CheckCharAchievements();
		} else if (currentContent == TrailsContent) {
			List<Trail> trails = System.Enum.GetValues(typeof(Trail)).Cast<Trail>().ToList();
			Trail newTrail = trails.ElementAt(nearestX);
			if (Player.UnlockedTrails.Contains(newTrail)) {
				return;
			}

			foreach (BCollectionItemInfo itemInfo in TrailsContent.GetComponentsInChildren<BCollectionItemInfo>()) {
				itemInfo.Equipped = false;
			}

			Player.UnlockTrail(newTrail);
			Player.EquipTrailIfUnlocked(newTrail);

			BGameCenterManager.CheckTrailAchievements();
		} else if (currentContent == BoostsContent) {
			BoostBadge newBadge = System.Enum.GetValues(typeof(BoostBadge)).Cast<BoostBadge>().ElementAt(nearestX);

			if (Player.UnlockedBadges.SingleOrDefault(bb => bb.Type == newBadge) != null) {
				return;
			}

			foreach (BCollectionItemInfo itemInfo in BoostsContent.GetComponentsInChildren<BCollectionItemInfo>()) {
				itemInfo.Equipped = false;
			}

			Player.UnlockBadge(newBadge);
			Player.EquipBadgeIfUnlocked(newBadge);

			BoostInfo.UpdateContent();
			if (Player.UnlockedBadges.Count == 1) {
				BoostInfo.SlideInOut(false);
			}

			BGameCenterManager.CheckBoostAchievements();
		}

		// Runs after the tab-specific achievement check, for whichever tab made the purchase.
		BGameCenterManager.CheckAllCollectionAchievements();

		Transform childTransform = currentContent.transform.GetChild(nearestX);
		BCollectionItemInfo collection = childTransform.GetComponent<BCollectionItemInfo>();
		collection.Unlocked = true;
		collection.Equipped = true;
		PurchasePfx.Play(true);

		RaysObject.transform.localScale = Vector3.zero;
		RaysObject.transform.SetParent(childTransform);
		RaysObject.transform.localPosition = Vector3.zero;
		iTween.ScaleTo(RaysObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "easetype", iTween.EaseType.easeOutBack));
		iTween.ScaleTo(childTransform.gameObject, iTween.Hash("scale", Vector3.one * 1.2f, "time", 0.2f, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(childTransform.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutBack));

		// Fade item sprite.
		if (currentContent == TrailsContent) {
			childTransform.GetComponent<CanvasGroup>().alpha = 1.0f;
		} else {
			childTransform.GetComponent<Image>().CrossFadeAlpha(255.0f, 0.1f, true);
		}

		if (BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["boost"] != null && collection.DiscountedCoinCost != 0) {
			Player.CoinCount = Player.CoinCount;
		} else {
			// Coins are deducted only after the item is unlocked, and then saved.
			Player.CoinCount = Player.CoinCount - collection.CoinCost;
		}
		SaveLoadManager.Save();

		StartCoroutine(deactivateButtonWithAnim(PurchaseButton));
	}

	/// <summary>
	/// Does nothing if this tab is already showing. The characters and trails tabs call
	/// SlideInOut(true), while the boosts tab calls it with false.
	/// </summary>
	public void SwitchToCharacters(Button _button) {
		if (currentContent != CharactersContent) {
			storePreviousScrollPos();
			resetCurrents(CharactersContent, _button);
			setNormalizedPosition(characterScrollX);
			BoostInfo.SlideInOut(true);
		}
	}

	public void SwitchToTrails(Button _button) {
		if (currentContent != TrailsContent) {
			storePreviousScrollPos();
			resetCurrents(TrailsContent, _button);
			setNormalizedPosition(trailScrollX);
			BoostInfo.SlideInOut(true);
		}
	}

	/// <summary>
	/// Updates the boost info panel and calls SlideInOut(false) only when at least one badge is
	/// unlocked.
	/// </summary>
	public void SwitchToBoosts(Button _button) {
		if (currentContent != BoostsContent) {
			storePreviousScrollPos();
			resetCurrents(BoostsContent, _button);
			setNormalizedPosition(boostScrollX);
			if (Player.UnlockedBadges.Count > 0) {
				BoostInfo.UpdateContent();
				BoostInfo.SlideInOut(false);
			}
		}
	}

	/// <summary>
	/// Remembers which item was focused when the button was pressed. The animator is turned off so
	/// it does not override the shrink tween.
	/// </summary>
	private IEnumerator deactivateButtonWithAnim(GameObject _button) {
		int item = nearestX;
		_button.GetComponent<Animator>().enabled = false;
		iTween.ScaleTo(_button, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
		// Waits for the 0.3 second shrink to finish, then hides the button and restores its
		// animator and scale, so the button reappears normally the next time it is shown. After a
		// scroll to another item meanwhile, the button stays as Update set it for that item.
		yield return new WaitForSeconds(0.3f);
		if (item == nearestX) {
			_button.SetActive(false);
		}
		_button.GetComponent<Animator>().enabled = true;
		_button.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Swaps which content is shown, points the ScrollRect at the new content, and makes the
	/// previous tab button clickable again while disabling the new one.
	/// </summary>
	private void resetCurrents(GameObject _currentContent, Button _button) {
		currentContent.transform.localPosition = currentContent.transform.localPosition + offScreen;
		currentContent = _currentContent;
		currentContent.transform.localPosition = currentContent.transform.localPosition - offScreen;
		CollectionScrollRect.content = _currentContent.GetComponent<RectTransform>();
	
		currentTabButton.interactable = true;
		currentTabButton = _button;
		currentTabButton.interactable = false;

		lastNearestX = -1;

		// Hides the rays until an equipped item is found. If nothing in the new tab is equipped,
		// for example when no badge is equipped, they stay at scale zero.
		RaysObject.transform.localScale = Vector3.zero;

		Transform parent = null;
		// If several items are flagged as equipped, the rays attach to the last one found.
		if (currentContent == CharactersContent) {
			foreach (BCollectionItemInfo itemInfo in CharactersContent.GetComponentsInChildren<BCollectionItemInfo>()) {
				if (itemInfo.Equipped) {
					parent = itemInfo.gameObject.transform;
				}
			}
		} else if (currentContent == TrailsContent) {
			foreach (BCollectionItemInfo itemInfo in TrailsContent.GetComponentsInChildren<BCollectionItemInfo>()) {
				if (itemInfo.Equipped) {
					parent = itemInfo.gameObject.transform;
				}
			}
		} else if (currentContent == BoostsContent) {
			foreach (BCollectionItemInfo itemInfo in BoostsContent.GetComponentsInChildren<BCollectionItemInfo>()) {
				if (itemInfo.Equipped) {
					parent = itemInfo.gameObject.transform;
				}
			}
		}

		if (parent != null) {
			RaysObject.transform.SetParent(parent);
			RaysObject.transform.localScale = Vector3.zero;
			RaysObject.transform.localPosition = Vector3.zero;
			iTween.ScaleTo(RaysObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "easetype", iTween.EaseType.easeOutBack));
		}
	}

	/// <summary>
	/// Creates one item per enum value, loading its prefab by the value's name. Local scale is set
	/// to one before placing the item, so lossyScale reflects only the parent's scale. Item k sits
	/// at (576 + 300k) times lossyScale.x to the right of the content's position.
	/// </summary>
	private void populateContentLists() {

		// Init characters.
		float posX = 0.0f;
		IEnumerable<Skin> skins = System.Enum.GetValues(typeof(Skin)).Cast<Skin>();
		foreach (Skin skin in skins) {
			GameObject castPrefab = Resources.Load<GameObject>("Prefabs/UI/Characters/" + skin);
			GameObject buttonObj = Instantiate(castPrefab) as GameObject;
			RectTransform rectTransform = buttonObj.GetComponent<RectTransform>();
			rectTransform.SetParent(CharactersContent.transform);
			rectTransform.localScale = Vector3.one;
			rectTransform.position = CharactersContent.transform.position + new Vector3(576 * rectTransform.lossyScale.x, 0.0f, 0.0f) + new Vector3(posX * rectTransform.lossyScale.x, 0.0f, 0.0f);
			rectTransform.localScale = unfocusScale;

			// Gives each item its own canvas with sorting order 2.
			Canvas canvas = buttonObj.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingOrder = 2;

			BCollectionItemInfo itemInfo = buttonObj.GetComponent<BCollectionItemInfo>();
			if (Player.UnlockedSkins.Contains(skin)) {
				// Unlocked items fade their image alpha up, while locked items keep the prefab's
				// alpha.
				buttonObj.GetComponent<Image>().CrossFadeAlpha(255.0f, 0.1f, true);
				itemInfo.Unlocked = true;
			} else {
				itemInfo.Unlocked = false;
			}

			// Only the characters tab attaches the rays during setup, since it is the tab shown
			// first. The rays rotate continuously on a loop of 5 seconds.
			if (Player.CurrentSkin == skin) {
				itemInfo.Equipped = true;
				RaysObject.transform.SetParent(rectTransform);
				iTween.RotateBy(RaysObject, iTween.Hash("z", 1, "time", 5.0, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
				RaysObject.transform.localScale = Vector3.zero;
				RaysObject.transform.localPosition = Vector3.zero;
				RaysObject.SetActive(true);
				iTween.ScaleTo(RaysObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "easetype", iTween.EaseType.easeOutBack));
			}

			posX = posX + 300;
		}

		RectTransform content = CharactersContent.GetComponent<RectTransform>();
		// Content width is 1152 plus the span of the items. For example, 4 items give posX = 1200
		// and a width of 2052, with the last item at 1476, which leaves 576 (half of 1152) past
		// each end item.
		content.sizeDelta = new Vector2(1152 + posX - 300, content.sizeDelta.y);

		// Init trails.
		posX = 0.0f;
		IEnumerable<Trail> trails = System.Enum.GetValues(typeof(Trail)).Cast<Trail>();
		foreach (Trail trailType in trails) {
			GameObject castPrefab = Resources.Load<GameObject>("Prefabs/UI/Trails/" + trailType);
			GameObject buttonObj = Instantiate(castPrefab) as GameObject;
			RectTransform rectTransform = buttonObj.GetComponent<RectTransform>();
			rectTransform.SetParent(TrailsContent.transform);
			rectTransform.localScale = Vector3.one;
			rectTransform.position = TrailsContent.transform.position + new Vector3(576 * rectTransform.lossyScale.x, 0.0f, 0.0f) + new Vector3(posX * rectTransform.lossyScale.x, 0.0f, 0.0f);
			rectTransform.localScale = unfocusScale;

			Canvas canvas = buttonObj.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingOrder = 2;

			BCollectionItemInfo itemInfo = buttonObj.GetComponent<BCollectionItemInfo>();
			if (Player.UnlockedTrails.Contains(trailType)) {
				buttonObj.GetComponent<CanvasGroup>().alpha = 1.0f;
				itemInfo.Unlocked = true;
			} else {
				itemInfo.Unlocked = false;
			}

			// Trails only set the flag here; resetCurrents attaches the rays when the tab is
			// opened.
			itemInfo.Equipped = Player.CurrentTrail == trailType;

			posX = posX + 300;
		}

		content = TrailsContent.GetComponent<RectTransform>();
		content.sizeDelta = new Vector2(1152 + posX - 300, content.sizeDelta.y);

		// Init boost badges.
		posX = 0.0f;
		IEnumerable<BoostBadge> boosts = System.Enum.GetValues(typeof(BoostBadge)).Cast<BoostBadge>();
		foreach (BoostBadge badgeType in boosts) {
			GameObject castPrefab = Resources.Load<GameObject>("Prefabs/UI/Boosts/" + badgeType);
			GameObject buttonObj = Instantiate(castPrefab) as GameObject;
			// When a boost sponsor image is mapped, it replaces the coin boost badge's sprite.
			if (badgeType == BoostBadge.CoinBoost && BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["boost"] != null) {
				buttonObj.GetComponent<Image>().sprite = BSponsorshipManager.GetSponsorImage("boost");
			}
			RectTransform rectTransform = buttonObj.GetComponent<RectTransform>();
			rectTransform.SetParent(BoostsContent.transform);
			rectTransform.localScale = Vector3.one;
			rectTransform.position = BoostsContent.transform.position + new Vector3(576 * rectTransform.lossyScale.x, 0.0f, 0.0f) + new Vector3(posX * rectTransform.lossyScale.x, 0.0f, 0.0f);
			rectTransform.localScale = unfocusScale;

			Canvas canvas = buttonObj.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingOrder = 2;

			BCollectionItemInfo itemInfo = buttonObj.GetComponent<BCollectionItemInfo>();
			if (Player.UnlockedBadges.SingleOrDefault(b => b.Type == badgeType) != null) {
				buttonObj.GetComponent<Image>().CrossFadeAlpha(255.0f, 0.1f, true);
				itemInfo.Unlocked = true;
			} else {
				itemInfo.Unlocked = false;
			}

			// With no badge equipped, each badge keeps the Equipped value from its prefab.
			if (Player.CurrentBoostBadge != null) {
				itemInfo.Equipped = Player.CurrentBoostBadge.Type == badgeType;
			}

			posX = posX + 300;
		}

		content = BoostsContent.GetComponent<RectTransform>();
		content.sizeDelta = new Vector2(1152 + posX - 300, content.sizeDelta.y);

		// Runs once, after every prefab has been loaded and instantiated.
		Resources.UnloadUnusedAssets();
	}

}
