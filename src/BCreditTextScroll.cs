using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Streams tab-separated lines from credits.txt into UI objects that scroll up, and loops once the
/// last one leaves the screen.
/// </summary>
public class BCreditTextScroll : BUICallback {
  
  private enum CreditItem {
    None,
    Heading1,
    Heading2,
    Normal,
    GameImage,
    DevImage,
    CNImage
  }
  
  /// <summary>
  /// Reference screen height; the scroll speed is scaled by Screen.height over this so the pace
  /// looks the same at any resolution.
  /// </summary>
  public const float baseScreenResolution = 712f;
  
  public float ScrollSpeed = 1f;
  
  public GameObject Header1Prefab;
  public GameObject Header2Prefab;
  public GameObject NormalTextPrefab;
  public GameObject GameLogoPrefab;
  public GameObject DevLogosPrefab;
  public GameObject CNLogoPrefab;
  public BLoadingScreen LoadingScreen;
  
  private LinkedList<GameObject> toScroll = new LinkedList<GameObject>();
  
  private LinkedList<string> lines;
  private LinkedListNode<string> currentLine;
  
  private CreditItem itemAboveNewest = CreditItem.None;
  
  private bool didLeave = false;
  
  public bool AllowScrolling {
    get; set;
  }
  
  private static float halfScreenHeight {
    get {
      return GameplayCameraSettings.TargetHeight / 2f;
    }
  }
  
  /// <summary>
  /// Can be used to fire the the close overlay event that goes through CreditScene (invoked through event in Inspector)
  /// </summary>
  public void GoToTitle() {
    // Using this bool cause it can be triggered twice, which causes weird side effects in the curtain close
    if(!didLeave) {
      // Set before the coroutine starts so a second Escape or button press cannot close the
      // curtains twice.
      didLeave = true;
      StartCoroutine(bringCurtainsInAndGotoTitle());
    }
  }

  private void Start() {
    TextAsset creditText = Resources.Load("Prefabs/UI/credits") as TextAsset;
    // Splitting on '\n' keeps any '\r' on each line, and a trailing newline yields an empty last
    // line.
    lines = new LinkedList<string>(creditText.text.Split(new char[]{'\n'}));
    currentLine = lines.First;
  }
  
  private void Update() {
    
    if (Input.GetKeyDown(KeyCode.Escape)) {
      GoToTitle();
    }
    
    if (AllowScrolling) {
      
      // Check if we need another line to scroll and we've scrolled past the last one already:
      if (toScroll.Count == 0 || // Need one if none scrolling
          toScroll.Last.Value.transform.localPosition.y > -halfScreenHeight) { // Need one if the last is on screen
        if (currentLine != null) {
          convertLine(currentLine.Value);
          currentLine = currentLine.Next;
        }
      }
      
      foreach (GameObject obj in toScroll) {
        // World-space move, but the spawn and removal checks read localPosition.
        obj.transform.position += Vector3.up * Time.deltaTime * (ScrollSpeed * (Screen.height/baseScreenResolution));
      }
    }
    
    // Check if the first (oldest) item is off the top, and remove if so
    if (toScroll.Count > 0) {
      GameObject first = toScroll.First.Value;
      float y = first.transform.localPosition.y;
      RectTransform rtrans = first.GetComponent<RectTransform>();
      // Removed once its bottom edge passes the top, e.g. a height 40 item at y 380 with half
      // height 356 (380 - 20 > 356).
      if (y - rtrans.rect.height/2 > halfScreenHeight) {
        toScroll.RemoveFirst();
        Destroy(first.gameObject);
        
        // If credits are over go back to the start of the list to loop it
        if (toScroll.Count == 0) {
          // Restarts from the first line only after every item has left, so a new pass never
          // overlaps the old one.
          currentLine = lines.First;
        }
      }
    }
  }
  
  // Spacing of the bottom item, given the items above and below it
  private float getSpacingForPair(CreditItem _above, CreditItem _below) {
    // The spacing depends on the kind of the item above, and for headings and normal text also on
    // the kind below; the first item gets 0.
    switch (_above) {
    case CreditItem.None:
      return 0f;
    case CreditItem.Heading1:
      if (_below == CreditItem.DevImage) {
        return 50f;
      }
      return 100f;
    case CreditItem.GameImage:
      return 500f;
    case CreditItem.DevImage:
      return 400f;
    case CreditItem.CNImage:
      return 300f;
    case CreditItem.Heading2:
      return 30f;
    case CreditItem.Normal:
      switch (_below) {
      case CreditItem.Heading1:
        return 150f;
      case CreditItem.Heading2:
        return 70f;
      default:
        return 20f;
      }
    default:
      return 0;
    }
  }
  
  private void convertLine(string _line) {
    // Each line must contain a tab, otherwise splitStr[1] throws IndexOutOfRange.
    string[] splitStr = _line.Split(new char[]{'\t'});
    string type = splitStr[0];
    string text = splitStr[1];
    
    // Create prefab based on item type
    GameObject obj = null;
    CreditItem tempItemAbove = itemAboveNewest;
    // An "_image" type with no known suffix leaves obj null and fails at GetComponent below.
    if (type.Contains("_image")) {
      if (type.Contains("_game")) {
        obj = Instantiate(GameLogoPrefab);
        itemAboveNewest = CreditItem.GameImage;
      } else if (type.Contains("_dev")) {
        obj = Instantiate(DevLogosPrefab);
        itemAboveNewest = CreditItem.DevImage;
      } else if (type.Contains("_cn")) {
        obj = Instantiate(CNLogoPrefab);
        itemAboveNewest = CreditItem.CNImage;
      }
    } else {
      if (type.Contains("_h1")) {
        obj = Instantiate(Header1Prefab);
        itemAboveNewest = CreditItem.Heading1;
      } else if (type.Contains("_h2")) {
        obj = Instantiate(Header2Prefab);
        itemAboveNewest = CreditItem.Heading2;
      } else {
        obj = Instantiate(NormalTextPrefab);
        itemAboveNewest = CreditItem.Normal;
      }
      Text uiText = obj.GetComponent<Text>();
      uiText.text = text;
    }
    
    // Get the distance from the bottom and store it based on item above and
    // item below, since you can't know when generating
    float spacing = getSpacingForPair(tempItemAbove, itemAboveNewest);
    
    // Move below the last item in the list
    RectTransform rect = obj.GetComponent<RectTransform>();
    float baseY = -halfScreenHeight;
    // The first item is placed from the bottom edge; later ones go under the last item's position.
    Vector3 lastPos = toScroll.Count == 0 ? new Vector3(0, baseY) : toScroll.Last.Value.transform.localPosition;
    obj.transform.position = new Vector3(0, lastPos.y - rect.rect.height/2 - spacing, lastPos.z);
    // worldPositionStays is false, so the position set above is read as local to this transform.
    rect.SetParent(transform, false);
    
    // Add to list to scroll
    toScroll.AddLast(obj);
  }
  
  private IEnumerator bringCurtainsInAndGotoTitle() {
    LoadingScreen.gameObject.SetActive(true);
    BAudioManager.Instance.StopMusic(1f);
    // The scene only changes after the curtains are fully closed.
    yield return StartCoroutine(LoadingScreen.CloseCurtains());
    Resources.UnloadUnusedAssets();
    SceneManager.LoadScene("Title");
  }
  
}
