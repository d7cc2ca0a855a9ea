using UnityEngine;
using UnityEngine.UI;

/*
* Class to handle debug settings and bring up the debug widgets.
* Static callback functions on the button components can still be an issue
* so I'm using static members so that it can be instantiated as an overlay.
* Since static members are only reset when the class is reloaded the debug
* parameters can be remembered.
*
* To set specific settings add members and make sure to initialize them in the
* Start. Then UI components can user there current status using def initialization.
* This initialization will fire and event triggering the action but since the bool
* should be the same nothing should change.
*/
public class BDebugCallback : MonoBehaviour {

  // Environment dropdown
  public Dropdown EnvironmentDropdown;
  
  public Toggle InvulnerableToggle;
  public Toggle AlwaysPlayAdToggle;
  public Toggle AlwaysEarnOppToggle;
  public Toggle UnlockCharactersToggle;
  public Toggle UnlockBadgesToggle;
  public Toggle UnlockTrailsToggle;
  public Toggle ShowSponsorToggle;
  public Toggle AllHazardsToggle;
  
  /// <summary>
  /// Static so the setting survives while the overlay is opened and closed.
  /// </summary>
  public static bool HideSDKLogs = true;
  
  /// <summary>
  /// Nullable: null means no special world is forced.
  /// </summary>
  public static int? ForceSpecial;

  private void Start() {
    // Set the dropdown the current environment
    if (EnvironmentDropdown) {
      // This cast requires the dropdown order to match the GameEnvironment enum values.
      EnvironmentDropdown.value = (int)EnvironmentManager.CurrentEnvironment;
    }
    
    if (AlwaysPlayAdToggle) {
      AlwaysPlayAdToggle.isOn = BDebugCallback.SkipAds;
    }
    
    if (AlwaysEarnOppToggle) {
      AlwaysEarnOppToggle.isOn = BDebugCallback.AlwaysEarnOpp;
    }
    
    if (ShowSponsorToggle) {
      ShowSponsorToggle.isOn = BDebugCallback.ShowSponsor;
    }
    
    if (UnlockCharactersToggle) {
      UnlockCharactersToggle.isOn = BDebugCallback.UnlockCharacters;
    }
    
    if (UnlockBadgesToggle) {
      UnlockBadgesToggle.isOn = BDebugCallback.UnlockBadges;
    }
    
    if (UnlockTrailsToggle) {
      UnlockTrailsToggle.isOn = BDebugCallback.UnlockTrails;
    }
    
    if (InvulnerableToggle) {
      InvulnerableToggle.isOn = BDebugCallback.Invulnerable;
    }
    
    if (AllHazardsToggle) {
      AllHazardsToggle.isOn = BDebugCallback.AllHazards;
    }
  }
  
  public void SetEnvironmentTo(int _to) {
    // Choosing the current environment does nothing, which also covers the change event fired when
    // Start sets the value.
    if (_to != (int)EnvironmentManager.CurrentEnvironment) {
      CloseWidget();
      // The overlay is closed before the forced environment is set and the game restarted.
      OverlayInstantiater.TransitionOutCurrentOverlay(true);
      EnvironmentManager.ForceNextEnvironment = (GameEnvironment)_to;
      BGameStateManager.DebugRestart();
      // Unpaused last, after the restart has been requested.
      BUICallback.isPaused = false;
    }
  }
  
  public void GoToSpecialWorld(int _special) {
    // Ignored while already in a special world so rooms do not nest.
    if (!World.InSpecial) {
      ForceSpecial = _special;
      CloseWidget();
      BGameStateManager.CurrentGameState = GameState.Transition;
      // Started on this overlay, which is being closed, so the coroutine stops if the object is
      // destroyed.
      StartCoroutine(World.CreateSpecialRoomWorld());
      BUICallback.isPaused = false;
    }
  }

  /// <summary>
  /// The name says 100, but 10000 coins are added each time.
  /// </summary>
  public void Add100Coins() {
    // We dont use int so that the value can loop and stay positive if
    // multiple button presses before save
    Player.CoinCount += 10000u;
    // This only affects memory temporarily especially for Coin doubling
    // which is why we rely on Load
    SaveLoadManager.Save();
  }

  public static bool SkipAds {get; private set;}
  public void SetShouldSkipAds(bool _val) {
    SkipAds = _val;
  }

  public static bool AlwaysEarnOpp {get; private set;}
  public void SetShouldAlwaysEarnOpp(bool _val) {
    AlwaysEarnOpp = _val;
  }

  public static bool ShowSponsor {get; private set;}
  public void SetShouldShowSponsor(bool _val) {
    ShowSponsor = _val;
  }

  // Debug method to reset the wait time for gifts
  public void ZeroOutWaitTimeForGift () {
    // Moves the last-gift time back by the current tier's wait, so the free gift is due at once.
    GiftSpawner.TimeSinceLastFreeGift = 
      System.DateTime.UtcNow.Subtract(GiftSpawner.HoursTillFreeGift[GiftSpawner.FreeGiftWaitTier]);
  }

  public void CloseWidget() {
    OverlayInstantiater.TransitionOutCurrentOverlay(false);
  }

  public static bool UnlockCharacters {get; private set;}
  public void SetUnlockCharacters(bool _val) {
    UnlockCharacters = _val;
  }

  public static bool UnlockBadges {get; private set;}
  public void SetUnlockBadges(bool _val) {
    UnlockBadges = _val;
  }

  public static bool UnlockTrails {get; private set;}
  public void SetUnlockTrails(bool _val) {
    UnlockTrails = _val;
  }

  public static bool Invulnerable {get; private set;}
  public void SetInvulnerable(bool _val) {
    Invulnerable = _val;
  }

  public static bool AllHazards {get; private set;}
  public void SetAllHazards(bool _val) {
    AllHazards = _val;
  }
  
}
