/*
 * Moves the gameplay scene from loading into play. Awake sets the state to Loading, and Start
 * launches waitForLoad and switches the environment, forcing Grass for the tutorial. waitForLoad
 * polls the static isLoading every frame. Once that flag is false, it loads and fills the door,
 * portal, coin and pickup pools in order, opens the curtains, and sets Countdown unless this is
 * the tutorial. It then plays the crane intro. In the tutorial the state becomes Tutorial after
 * the crane, and waitForTutorial spawns the countdown once other code sets the state to Countdown.
 */
using UnityEngine;
using System.Collections;

public class BGameplayLoading : MonoBehaviour
{
    public GameObject CountdownPrefab;
    public BLoadingScreen LoadingScreenImpl;

    /// <summary>
    /// It is static and starts true; waitForLoad does nothing until other code sets it to false.
    /// Being static, its value carries over between scene loads.
    /// </summary>
    public static bool isLoading = true;

    public GameObject CraneObject;


	// Use this for initialization
	void Awake ()
	{
        BGameStateManager.CurrentGameState = GameState.Loading;
	}
	
	void Start ()
	{
        StartCoroutine(waitForLoad());

	    if (ChunkGenerator.GenerateTutorial)
	    {
            // This is set before SwitchToNextEnvironment so that the switch lands on Grass for the
            // tutorial.
            EnvironmentManager.ForceNextEnvironment = GameEnvironment.Grass;
        }
	    EnvironmentManager.SwitchToNextEnvironment();
    }

    IEnumerator waitForLoad()
    {
        while (true)
        {
            if (!isLoading)
            {
                DoorBlock.LoadResources();
                // Each pool fill is awaited before the next resource set is loaded.
                yield return StartCoroutine(DoorBlock.DoorPool.Fill(3, 3));
                PortalBlock.LoadResources();
                yield return StartCoroutine(PortalBlock.PortalPool.Fill(3, 3));
                BCoinsFromCrates.LoadResources();
                yield return StartCoroutine(BCoinsFromCrates.Pool.Fill(5, 5));
                BPickup.LoadResources();
                BPickup.Pool.Fill(15);
                // The curtains open at the same time as the crane sequence rather than before it.
                StartCoroutine(LoadingScreenImpl.OpenCurtains());
                // Countdown is set before the crane runs, so bringInPlayerWithCrane spawns
                // CountdownPrefab; in the tutorial waitForTutorial spawns it later instead.
                if (!ChunkGenerator.GenerateTutorial)
                {
                    BGameStateManager.CurrentGameState = GameState.Countdown;
                }
                yield return StartCoroutine(bringInPlayerWithCrane());
                if (ChunkGenerator.GenerateTutorial)
                {
                    BGameStateManager.CurrentGameState = GameState.Tutorial;
                }

                if (ChunkGenerator.GenerateTutorial)
                {
                    StartCoroutine(waitForTutorial());

                }

                break;
            }
            yield return null;
        }
      

    }

    /// <summary>
    /// Crane intro. The player and shield are hidden while the clamp animation plays, and after 0.5
    /// s the crane is parented to the player and both are shown. The player is tweened in from an
    /// offset of 12 over 2 s, then the crane unclamps, moves back under the main camera and tweens
    /// away, and is finally hidden.
    /// </summary>
    IEnumerator bringInPlayerWithCrane()
    {
        GameObject crane = CraneObject;
        crane.SetActive(true);
        Animator craneAnimator = crane.GetComponent<Animator>();
        craneAnimator.SetTrigger("ClampTrigger");
        GameObject playerGO = Player.PlayerBlock.PlayerGameObject;
        MeshRenderer rend = playerGO.GetComponent<MeshRenderer>();
        rend.enabled = false;
        GameObject shieldGO = GameObject.FindGameObjectWithTag("Shield");
        MeshRenderer shieldRend = null;
        // The shield is hidden only when the player has a child and a Shield-tagged object exists;
        // otherwise shieldRend stays null and the re-enable below is skipped.
        if (playerGO.transform.childCount > 0 && shieldGO != null)
        {
            shieldRend = shieldGO.GetComponent<MeshRenderer>();
            shieldRend.enabled = false;
        }
        yield return new WaitForSeconds(0.5f);
        // The crane's original local position is saved so it can be returned under the camera at
        // the same spot.
        Vector3 oldCamLocal = crane.transform.localPosition;
        crane.transform.SetParent(Player.PlayerBlock.TransformHandle);
        crane.transform.localPosition = Vector3.zero;
        rend.enabled = true;
        if (shieldRend)
        {
            shieldRend.enabled = true; 
        }
        if (BGameStateManager.CurrentGameState == GameState.Countdown)
        {
            Instantiate(CountdownPrefab);
        }
        // MoveFrom starts the player at PlayerToWorldSpace(0, 12) and eases it back to where it
        // stands now; the crane rides along as its child.
        iTween.MoveFrom(Player.PlayerBlock.TransformHandle.gameObject, iTween.Hash(
            "position", PlayerBlock.PlayerToWorldSpace(0, 12),
            "time", 2f,
            "easeType", iTween.EaseType.easeOutExpo));
        yield return new WaitForSeconds(2f);
        craneAnimator.SetTrigger("UnclampTrigger");
        yield return new WaitForSeconds(0.25f);

        Vector3 cranePos = crane.transform.position;
        // The crane is reparented and placed at its old local position, and MoveFrom then animates
        // it from the world x/y it just left to that spot.
        crane.transform.SetParent(Camera.main.transform);
        crane.transform.localPosition = oldCamLocal;

        iTween.MoveFrom(crane, iTween.Hash(
            "x", cranePos.x,
            "y", cranePos.y,
            "time", 1f,
            "easeType", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(1f);
        crane.SetActive(false); 
        // The local position is reset after deactivation, so the next activation starts from the
        // resting spot.
        crane.transform.localPosition = oldCamLocal;
    }

    /// <summary>
    /// It polls each frame until the state is Countdown, spawns the countdown once and exits.
    /// </summary>
    IEnumerator waitForTutorial()
    {
        while (true)
        {
            if (BGameStateManager.CurrentGameState == GameState.Countdown)
            {
                Instantiate(CountdownPrefab);
                break;
            }
            yield return null;
        }
    }
}
