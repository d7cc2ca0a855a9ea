/*
 * Turns queued player input into moves, block breaks, elevator rides, door transitions and a
 * portal-driven rebuild of the world. AddInputToQueue holds at most one pending getter. Update
 * dequeues it only while no action is running, evaluates it, and dispatches to doMove or doBreak
 * by block type. currentAction works as the busy flag: animation callbacks clear it, either
 * directly or through onInputActionComplete, and only then can the next input start. A landing can
 * lead into engageElevator or engageEnterableBlock. A portal starts
 * clearCurrentWorldAndCreateNewWorld, which tears down the world, swings a crane while the new one
 * loads, and then hands control back to gameplay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class BInputManager : MonoBehaviour
{
    /// <summary>
    /// Raised with the block the player is about to land on, both before a step in doMove and when
    /// an elevator ride starts. It is raised again with the player's own block when the ride
    /// arrives.
    /// </summary>
    public delegate void OnBeforePlayerMoved(Block _target);
    public static event OnBeforePlayerMoved HandleBeforePlayerMoved;

    /// <summary>
    /// The queue never holds more than this many getters, so with 1 only a single input can wait
    /// behind the running action and any further same-direction inputs are dropped.
    /// </summary>
    private const int AllowedQueueCount = 1;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static BInputManager Instance { get; private set; }

    /// <summary>
    /// Each clip is played through BAudioManager at the matching moment of the door, portal or
    /// crane sequences below.
    /// </summary>
    public AudioClip DoorUnlock;
    public AudioClip DoorOpen;
    public AudioClip DoorClose;
    public AudioClip CraneButton;
    public AudioClip CraneEnter;
    public AudioClip CraneClamp;
    public AudioClip CraneRushStart;
    public AudioClip CraneRushLoop;
    public AudioClip CraneRushEnd;
    public AudioClip CraneExit;
    /// <summary>
    /// SpinnerPrefab is instantiated fresh for each portal transition, while CraneObject and
    /// SpeedLinesObject are scene objects that are switched active only for its duration.
    /// </summary>
    public GameObject SpinnerPrefab;
    public GameObject CraneObject;
    public GameObject SpeedLinesObject;

    /// <summary>
    /// Created in Start. It stores getters rather than blocks, so a target is resolved against the
    /// world only when it is dequeued.
    /// </summary>
    private Queue<Player.BlockGetter> inputQueue;
    /// <summary>
    /// Non-null from dequeue until a completion callback clears it; Update starts nothing new while
    /// it is set.
    /// </summary>
    private Player.BlockGetter currentAction;
    /// <summary>
    /// Horizontal delta of the last input, starting at 0. The first input to the right (delta 1)
    /// therefore differs, clears the queue and tries to interrupt a break.
    /// </summary>
    private int previousDirection;

    /// <summary>
    /// doorToSpecial is the door unlocked to enter the special room and doorInSpecial is the one
    /// registered inside it; each is shrunk away by destroyDoorIfPlayerLeftDoorBlock and then reset
    /// to null.
    /// </summary>
    private DoorBlock doorToSpecial;
    private DoorBlock doorInSpecial;
    /// <summary>
    /// Set just before shiftyCraneMovement starts and cleared by it once loading ends; the portal
    /// coroutine polls it.
    /// </summary>
    private bool craneIsShifting = false;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        inputQueue = new Queue<Player.BlockGetter>();
    }

    void Update()
    {
        if (inputQueue.Count > 0 && currentAction == null)
        {
            currentAction = inputQueue.Dequeue();
            // Evaluated at dequeue time, so the result reflects the world as it is now, not as it
            // was when the input was queued.
            Block b = currentAction();

            // Traversable targets are stepped onto and breakable targets are broken.
            TraversableBlock targetBlock = b as TraversableBlock;
            BreakableBlock breakableTarget = b as BreakableBlock;

            if (targetBlock != null)
            {
                doMove(targetBlock);
            }
            else if (breakableTarget != null)
            {
                doBreak(breakableTarget);
            }
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void AddInputToQueue(Player.BlockGetter _getter)
    {
        // Inputs are discarded entirely while an elevator ride is in progress.
        if (Player.InElevator)
            return;

        // The getter is also called here to find the direction. With the target at x 5 and the
        // player at x 4, xDelta is 1.
        int xDelta = _getter().x - Player.PlayerBlock.x;
        // Reversing direction drops the pending input and tries to stop a running break, so the
        // new direction takes effect without waiting behind old input.
        if (previousDirection != xDelta)
        {
            ClearQueue();
            previousDirection = xDelta;

            //if player block is breaking, attempt to interrupt
            BBlockBreak blockBreakScript = Player.PlayerBlock.PlayerGameObject.GetComponent<BBlockBreak>();
            if (blockBreakScript)
            {
                blockBreakScript.AttemptInterrupt();
            }
        }

        // When the queue is full the new input is dropped instead of replacing the waiting one.
        if (inputQueue.Count == AllowedQueueCount)
            return;

        inputQueue.Enqueue(_getter);
    }

    public void ClearQueue()
    {
        inputQueue.Clear();
    }

    public void SetDoorInSpecial(DoorBlock _door)
    {
        doorInSpecial = _door;
    }

    public void SetDoorToSpecialVisible(bool _visible)
    {
        // Does nothing when no door has been unlocked, or after the door has been shrunk and the
        // field reset.
        if(doorToSpecial!= null)
            doorToSpecial.TransformHandle.GetComponent<MeshRenderer>().enabled = _visible;
    }

    #region Move Helper Functions

    static void faceInputDirection(int _dir)
    {
        tk2dSprite sprite = Player.PlayerBlock.PlayerGameObject.GetComponent<tk2dSprite>();
        // A negative direction flips the sprite to face left; zero or positive leaves it
        // unflipped.
        sprite.FlipX = _dir < 0;
    }

    void onInputActionComplete()
    {
        // The idle animation is skipped once play is no longer allowed, but the busy flag is
        // cleared either way.
        if (BGameStateManager.PlayerAllowedToPlay)
        {
            Player.PlayerBlock.PlayerAnimator.Play("Idle");
        }

        currentAction = null;
    }

    static void moveGODown(GameObject _go)
    {
        // Relative move of ten block sizes downward over half a second, easing in so objects
        // accelerate off the screen.
        iTween.MoveBy(_go, iTween.Hash("y", -GameplayCameraSettings.BlockSize * 10, "time", 0.5f, "easeType", iTween.EaseType.easeInCubic));
    }

    IEnumerator clearCurrentWorldAndCreateNewWorld(GameObject _portalHandle)
    {
        // The Transition state and the cleared queue keep new input from acting while the world is
        // rebuilt.
        BGameStateManager.CurrentGameState = GameState.Transition;
        ClearQueue();

        BCameraCreepAndFollow camFollow = Camera.main.GetComponent<BCameraCreepAndFollow>();
        // StartCoroutine runs the recentring enumerator on this manager rather than on the camera
        // component being destroyed.
        UnityEngine.Object.Destroy(camFollow);
        StartCoroutine(camFollow.RecenterCamera(0.5f));

        GameObject spinnerInstance = Instantiate(SpinnerPrefab) as GameObject;
        BSpinner spinnerScript = spinnerInstance.GetComponent<BSpinner>();

        BAudioManager.Instance.StopMusic(0.0f);

        StartCoroutine(spinnerScript.SpinAndDecide());

        // Waits 0.1 s and then the spinner's full SpinTime before the crane sequence begins.
        yield return new WaitForSeconds(0.1f);

        yield return new WaitForSeconds(spinnerScript.SpinTime);

        // A visual copy of the player is made. It is pushed to z -290 and the PortalLines sorting
        // layer, and its physics, jump and trail components are stripped so it is only a picture
        // while the real player block is deactivated.
        GameObject dummyPlayer = Instantiate(Player.PlayerBlock.TransformHandle.gameObject) as GameObject;
        Vector3 pos = dummyPlayer.transform.position;
        pos.z = -290;
        dummyPlayer.transform.position = pos;

        Player.PlayerBlock.SetActive(false);

        foreach (Renderer dummyrend in dummyPlayer.GetComponentsInChildren<Renderer>())
        {
            dummyrend.sortingLayerName = "PortalLines";
            dummyrend.sortingOrder = 1;
        }

        Destroy(dummyPlayer.GetComponent<Collider2D>());
        Destroy(dummyPlayer.GetComponent<Rigidbody2D>());
        Destroy(dummyPlayer.GetComponent<BJumpMotion>());
        Destroy(dummyPlayer.GetComponent<BTrailController>());

        GameObject crane = CraneObject;
        crane.SetActive(true);
        // Remembered so the crane can be put back into its framing position after it lifts off.
        Vector3 craneInitialPos = crane.transform.localPosition;
        iTween.MoveTo(crane, iTween.Hash("x", dummyPlayer.transform.position.x, "y", dummyPlayer.transform.position.y, "time", 0.7f, "easeType", iTween.EaseType.easeOutCubic));

        BAudioManager.Instance.CreateAndPlayAudio(CraneEnter, false, 1, AudioType.Sfx, 0);
        yield return new WaitForSeconds(0.7f); //wait for movement to finish

        BAudioManager.Instance.CreateAndPlayAudio(CraneClamp, false, 1, AudioType.Sfx, 0);
        Animator craneAnimator = crane.GetComponent<Animator>();
        craneAnimator.SetTrigger("ClampTrigger");

        yield return new WaitForSeconds(0.3f); //wait for adding shake and moving things down

        //move all blocks in place down
        for (int x = -4; x <= 4; ++x)
        {
            for (int y = -4; y <= 10; ++y)
            {
                int worldX = Player.PlayerBlock.x + x;
                uint worldY = (uint)(Player.PlayerBlock.y + y);
                Block mirrorBlock = World.Instance[worldX, worldY];
                if (mirrorBlock != null && mirrorBlock != Player.PlayerBlock && mirrorBlock.TransformHandle)
                {
                    BPickup pickUp = mirrorBlock.TransformHandle.gameObject.GetComponent<BPickup>();
                    if (pickUp)
                        pickUp.StopBobAnimation();

                    moveGODown(mirrorBlock.TransformHandle.gameObject);
                }
            }
        }

        //move all slimes down
        foreach (var slime in FindObjectsOfType<BProjectileHazard>())
        {
            moveGODown(slime.transform.gameObject);
        }

        //move portal down
        moveGODown(_portalHandle);

        //add speed lines
        BAudioManager.Instance.CreateAndPlayAudio(CraneRushStart, false, 1, AudioType.Sfx, 0);
        yield return new WaitForSeconds(0.25f); //wait for audio plays clamp and engine

        // The looping source is kept so it can be destroyed when the rush ends.
        AudioSource craneRushLoopAS = BAudioManager.Instance.CreateAndPlayAudio(CraneRushLoop, true, 1, AudioType.Sfx, 0);
        

        //destroy all hazard spawners
        foreach (var hazard in FindObjectsOfType<BHazardSpawner>())
        {
            hazard.StopHazardAndCleanUp(0.0f);
        }

        GameObject lines = SpeedLinesObject;
        lines.SetActive(true);
        tk2dSprite linesSprite = lines.GetComponent<tk2dSprite>();

        Color opaque = new Color(linesSprite.color.r, linesSprite.color.g, linesSprite.color.b, 1);
        Color transparent = new Color(opaque.r, opaque.g, opaque.b, 0);

        // Fades the speed lines in over 0.3 s; the assignment after the loop pins full opacity,
        // because the loop exits before the fraction reaches 1.
        float time = 0;
        while(time < 0.3f)
        {
            linesSprite.color = Color.Lerp(transparent, opaque, time / 0.3f);
            yield return null;
            time += Time.deltaTime;
        }
        linesSprite.color = opaque;

        //stop stuff
        GameObject renderThing = FindObjectOfType<BWorldRenderer>().gameObject;
        Destroy(renderThing.GetComponent<BWorldRenderer>());
        yield return null;

        //destroy the player gameobject
        Destroy(Player.PlayerBlock.PlayerGameObject);

        //clear the world of parts
        World.Instance.DestroyWorld();

        //destroy the background
        Camera.main.GetComponent<BBackgroundPicker>().DestroyCurrentBackground();

        // The prefab cache is refilled before the new world is built. The crane is then parented
        // to the dummy so the two swing as one object.
        yield return StartCoroutine(PrefabCache.FillCache());
        crane.transform.SetParent(dummyPlayer.transform, true);

        yield return null; //wait because unity

        //move camera up and move dummyplayer down the same delta

        //get camera in same place vertically
        Vector3 oldPos = Camera.main.transform.position;
        // Centres the camera at x 0 and at the world height of the player's row plus 3 × (9/16 ÷
        // aspect), truncated to a whole row, while keeping z. In a 9:16 portrait view (aspect
        // 0.5625) that is 3 rows above the player.
        Camera.main.transform.position = Vector3.zero + Block.BlockSpaceToWorldSpace(0, (uint)(Player.PlayerBlock.y + 3 * (9.0f / 16.0f / Camera.main.aspect))).y * Vector3.up + Camera.main.transform.position.z * Vector3.forward;

        // Shifting the dummy by the same delta as the camera keeps the dummy and crane at the same
        // place on screen.
        Vector3 delta = oldPos - Camera.main.transform.position;

        dummyPlayer.transform.position -= delta;


        // The new world starts at the highest row reached plus the generator's origin offset, and
        // the crane's final destination is one row above it.
        uint targetY = ScoreManager.HighestRow + ChunkGenerator.OriginYOffset;

        //calculate final move destination
        Vector3 dest = PlayerBlock.PlayerToWorldSpace(0, targetY + 1);
        craneIsShifting = true;
        // Not awaited directly; the loop further down polls craneIsShifting instead.
        StartCoroutine(shiftyCraneMovement(dest, dummyPlayer, 3.0f));

        BDifficultyManager.Instance.IncreaseBaseDifficulty();
        // After subtraction this equals ScoreManager.HighestRow.
        ChunkGenerator.SemanticZeroPoint = targetY - ChunkGenerator.OriginYOffset;

        // The new renderer is not made the shared Instance until the end of the sequence.
        BWorldRenderer instance = renderThing.AddComponent<BWorldRenderer>();

        // Continues only once the crane has finished swinging and the player's new visual exists.
        while (craneIsShifting || Player.PlayerBlock.TransformHandle == null)
            yield return null; //wait for crane to stop moving and load

        Destroy(dummyPlayer.GetComponent<AudioListener>());

        //move blocks up
        for (int x = -4; x <= 4; ++x)
        {
            for (int y = -4; y <= 10; ++y)
            {
                int worldX = x;
                uint worldY = (uint)(targetY + y);
                Block currentBlock = World.Instance[worldX, worldY];
                if (currentBlock != null && currentBlock != Player.PlayerBlock)
                {
                    if (currentBlock.TransformHandle == null)
                        currentBlock.CreateVisual(false);

                    BPickup pickUp = currentBlock.TransformHandle.gameObject.GetComponent<BPickup>();
                    if (pickUp)
                        pickUp.StopBobAnimation();

                    iTween.MoveFrom(currentBlock.TransformHandle.gameObject, iTween.Hash("y", currentBlock.TransformHandle.position.y + GameplayCameraSettings.BlockSize * 10, 
                        "time", 0.5f, "easeType", iTween.EaseType.easeOutCubic, "oncomplete", "StartBobAnimation", "oncompletetarget", currentBlock.TransformHandle.gameObject));

                }
            }
        }

        // The real player takes over the dummy's facing so the swap is invisible.
        Player.PlayerBlock.PlayerGameObject.GetComponent<tk2dSprite>().FlipX = dummyPlayer.GetComponent<tk2dSprite>().FlipX;
        BAudioManager.Instance.CreateAndPlayAudio(CraneRushEnd, false, 1, AudioType.Sfx, 0);
        Destroy(craneRushLoopAS);

        //delete speed lines
        time = 0;
        while (time < 0.3f)
        {
            linesSprite.color = Color.Lerp(opaque, transparent, time / 0.3f);
            yield return null;
            time += Time.deltaTime;
        }
        linesSprite.color = transparent; //ensure transparency
        lines.SetActive(false);

        // The crane is moved back under the camera before the dummy is destroyed, so it is not
        // destroyed along with the dummy's children.
        crane.transform.SetParent(Camera.main.transform, true);

        Destroy(dummyPlayer);

        yield return new WaitForSeconds(0.25f); //wait for blocks to fly into place
        BAudioManager.Instance.CreateAndPlayAudio(CraneClamp, false, 1, AudioType.Sfx, 0);
        craneAnimator.SetTrigger("UnclampTrigger");

        yield return new WaitForSeconds(0.3f); //wait for shake and clamp animation

        //lift off
        Vector3 curCranePos = crane.transform.position;
        yield return null; //wait because reasons
        // Snapping back to the initial local position and then calling MoveFrom from the old world
        // position makes the crane fly from where it was up to its framing spot in 1 s, with a
        // back-ease.
        crane.transform.localPosition = craneInitialPos; //place crane back into top bounds of framing
        BAudioManager.Instance.CreateAndPlayAudio(CraneExit, false, 1, AudioType.Sfx, 0);

        iTween.MoveFrom(crane, iTween.Hash("x", curCranePos.x, "y", curCranePos.y, "time", 1.0f, "easeType", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(1.0f);
        crane.SetActive(false);
        // Reset again after deactivation so the next transition starts from the same spot.
        crane.transform.localPosition = craneInitialPos;

        //start spawners
        foreach (var hazard in FindObjectsOfType<BHazardSpawner>())
        {
            hazard.RestartSpawning();
        }

        yield return new WaitForSeconds(0.1f);
        // The renderer is published and the moves-down count is reset before gameplay resumes and
        // the state is saved.
        BWorldRenderer.Instance = instance;
        ScoreManager.MovesDownCount = 0;

        BGameStateManager.CurrentGameState = GameState.Gameplay;
        SaveLoadManager.Save();
    }

    IEnumerator shiftyCraneMovement(Vector3 _dest, GameObject _playerAndCrane, float _swingTime)
    {
        // Each swing first travels to a random offset of ±500 horizontally and ±200 vertically,
        // then to the destination, each leg taking half of _swingTime.
        int yOffset = UnityEngine.Random.value > 0.5f ? 200 : -200;
        int xOffset = UnityEngine.Random.value > 0.5f ? 500 : -500;
        iTween.MoveTo(_playerAndCrane, iTween.Hash("x", _playerAndCrane.transform.position.x + xOffset, "y", _playerAndCrane.transform.position.y + yOffset, "time", _swingTime * 0.5f, "easeType", iTween.EaseType.easeInOutQuad));

        yield return new WaitForSeconds(_swingTime * 0.5f);

        iTween.MoveTo(_playerAndCrane, iTween.Hash("x", _dest.x, "y", _dest.y, "time", _swingTime * 0.5f, "easeType", iTween.EaseType.easeInOutQuad));

        yield return new WaitForSeconds(_swingTime * 0.5f);

        //if not done loading, swing again
        if (BGameplayLoading.isLoading)
            StartCoroutine(shiftyCraneMovement(_dest, _playerAndCrane, _swingTime));
        else
            craneIsShifting = false;
    }


    void engageEnterableBlock(EnterableBlock _landedOn)
    {
        // A door that has already been entered is ignored. Inside the special room a door needs no
        // key and leads out; elsewhere it needs a key and leads in.
        DoorBlock door = _landedOn as DoorBlock;
        if (door != null && !door.HasBeenEntered)
        {
            //create coroutine to start level back up
            BSceneManager.CoroutineType disengageDoor = () =>
                {
                    BGameStateManager.CurrentGameState = GameState.Gameplay;

                    BAudioManager.Instance.CreateAndPlayAudio(DoorClose, false, 1, AudioType.Sfx, 0);
                    return null;
                };

            if (World.InSpecial) 
            {
                door.HasBeenEntered = true;

                ClearQueue();
                BGameStateManager.CurrentGameState = GameState.Transition;

                BAudioManager.Instance.CreateAndPlayAudio(DoorOpen, false, 1, AudioType.Sfx, 0);
                BAudioManager.Instance.StopMusic(0.3f);

                BSceneManager.Instance.StartFade(World.DestroySpecialRoomWorld,
                    disengageDoor);
            } 
            else if(Player.KeyCount > 0)
            {
                doorToSpecial = door;
                doorToSpecial.TransformHandle.gameObject.tag = "Untagged";

                door.HasBeenEntered = true;
                Player.KeyCount--;

                ClearQueue();
                BGameStateManager.CurrentGameState = GameState.Transition;

                BAudioManager.Instance.CreateAndPlayAudio(DoorUnlock, false, 1, AudioType.Sfx, 0);
                BAudioManager.Instance.CreateAndPlayAudio(DoorOpen, false, 1, AudioType.Sfx, 0);
                BAudioManager.Instance.StopMusic(0.3f);

                BSceneManager.Instance.StartFade(World.CreateSpecialRoomWorld,
                    disengageDoor);
            }
        }

        PortalBlock portal = _landedOn as PortalBlock;
        if (portal != null)
        {
            //signify completion of level by environment
            switch (EnvironmentManager.CurrentEnvironment)
            {
                case GameEnvironment.Grass:
                    BGameCenterManager.ReportProgress(GameCenterConstants.AchSurvivedSlimeSlopes);
                    BGameCenterManager.GrassSeen = true;
                    BGameCenterManager.SurvivedGrass = true;
                    break;
                case GameEnvironment.Ice:
                    BGameCenterManager.ReportProgress(GameCenterConstants.AchSurvivedMountFrostbite);
                    BGameCenterManager.IceSeen = true;
                    BGameCenterManager.SurvivedIce = true;
                    break;
                case GameEnvironment.Lava:
                    BGameCenterManager.ReportProgress(GameCenterConstants.AchSurvivedTheFaceMelter);
                    BGameCenterManager.LavaSeen = true;
                    BGameCenterManager.SurvivedLava = true;
                    break;
                case GameEnvironment.Space:
                    BGameCenterManager.ReportProgress(GameCenterConstants.AchSurvivedLaserBaseX);
                    BGameCenterManager.SpaceSeen = true;
                    BGameCenterManager.SurvivedSpace = true;
                    break;
                default:
                    break;
            }

            // Progress is saved only when CheckEnvStreakBools returns true.
            if(BGameCenterManager.CheckEnvStreakBools())
                GameCenterSaveLoadManager.Save();


            BAudioManager.Instance.CreateAndPlayAudio(CraneButton, false, 1, AudioType.Sfx, 0);
            StartCoroutine(clearCurrentWorldAndCreateNewWorld(portal.TransformHandle.gameObject));
        }
    }

    #endregion

    #region Input Actions

    IEnumerator engageElevator()
    {
        // The elevator is the block directly under the player's cell.
        ElevatorBlock landedOn = World.Instance[Player.PlayerBlock.x, Player.PlayerBlock.y - 1] as ElevatorBlock;

        Block targetBlock = null;
        int x = Player.PlayerBlock.x;
        uint y = Player.PlayerBlock.y;

        uint yOffset = GeneratorValues.MinElevatorTravelDistance;

        // Scans upward from the minimum to the maximum travel distance, inclusive, for the first
        // traversable-based or floating block. With limits 3 and 6 and the player in row 10, rows
        // 13 to 16 are checked.
        while (yOffset <= GeneratorValues.MaxElevatorTravelDistance)
        {
            targetBlock = World.Instance[x, y + yOffset];
            if (targetBlock != null && targetBlock.isBase<TraversableBlock>() || targetBlock is FloatingBlock)
                break;

            targetBlock = null;
            ++yOffset;
        }

        //we didnt find anything so establish a block and physically add it to the world
        if (targetBlock == null)
        {
            //should be valid
            Block cur = World.Instance[x, y + yOffset];
            targetBlock = new TraversableBlock(x, y + yOffset);

            if (cur != null)
            {
                //use the same chunk handle 
                //we use this instead of the chunker because chunker forces a row of blocks...
                targetBlock.ChunkHandle = cur.ChunkHandle;
            }
                   
            World.Instance.AddBlock(targetBlock);

            //remove original block since we added a new one because nothing was there
            World.Instance.RemoveBlock(World.Instance[x, y + yOffset + 1], true, 0);
        }

        // Whatever enterable block sits on the landing spot is engaged after the ride ends.
        EnterableBlock aboveTarget = World.Instance[targetBlock.x, targetBlock.y + 1] as EnterableBlock;

        // After one frame, InElevator makes AddInputToQueue ignore input for the rest of the ride.
        yield return null; //wait an extra frame
        Player.InElevator = true;

        ClearQueue();

        GameObject playerGO = Player.PlayerBlock.TransformHandle.gameObject;
        Renderer playerRenderer = playerGO.GetComponent<Renderer>();

        Renderer shieldRend = null;
        GameObject shieldGO = GameObject.FindGameObjectWithTag("Shield");
        // A shield renderer is used only when the player has child objects and a Shield-tagged
        // object exists.
        if (playerGO.transform.childCount > 0 && shieldGO != null)
        {
            shieldRend = shieldGO.GetComponent<Renderer>();
        }

        PortalBlock portal = aboveTarget as PortalBlock;
        Vector3 offset = Vector3.zero;
        // Landing under a portal raises the player 25 units, the same lift doMove applies.
        if (portal != null)
        {
            offset = 25 * Vector3.up;
        }

        BCameraCreepAndFollow cam = Camera.main.GetComponent<BCameraCreepAndFollow>();

        // The elevator's top image is placed at the player's own cell below them before it starts
        // rising.
        GameObject elevator = landedOn.SetImageToBase();
        //match to current players location
        elevator.transform.position = Block.BlockSpaceToWorldSpace(Player.PlayerBlock.x, Player.PlayerBlock.y - 1);
        float swapTime = 1.3f;

        // The player and the elevator top each travel for swapTime seconds. The first callback
        // runs as the ride starts and the second when the player arrives.
        BBlockElevator.SetBlockInMotion(Player.PlayerBlock.TransformHandle,
            new ElevatorPacket(PlayerBlock.PlayerToWorldSpace(targetBlock.x, targetBlock.y + 1) + offset, swapTime,
            () =>
            {
                cam.SetToElevatorLerpRate();
                BAudioManager.Instance.PlayElevatorBurstSFX();

                // During the ride the player (order 3) and shield (order 4) draw in the Effects
                // layer above the slime segments, which use order 2.
                playerRenderer.sortingOrder = 3;
                playerRenderer.sortingLayerName = "Effects";

                if (shieldRend)
                {
                    shieldRend.sortingOrder = 4;
                    shieldRend.sortingLayerName = "Effects";
                }
                StartCoroutine(growSlime(swapTime, elevator, landedOn.TransformHandle.gameObject));

                if (HandleBeforePlayerMoved != null)
                    HandleBeforePlayerMoved(targetBlock);


                // The |= means the flag, once set during the tutorial, is never cleared here.
                BTutorialController.HasSteppedOnFirstElevator |= BGameStateManager.CurrentGameState == GameState.Tutorial;
            },
            () =>
            {
                BCoroutine.WaitAndPerform(cam.SetToDefaultLerpRate, 0.4f);
                

                // On arrival the Player sorting layer is restored. The block is moved in the world
                // data and on screen, input is allowed again, and leftover input is dropped.
                playerRenderer.sortingOrder = 0;
                playerRenderer.sortingLayerName = "Player";

                if (shieldRend)
                {
                    shieldRend.sortingOrder = 1;
                    shieldRend.sortingLayerName = "Player";
                }

                World.Instance.MoveBlockTo(Player.PlayerBlock, targetBlock.x, targetBlock.y + 1, false);

                Player.PlayerBlock.UpdateLocationAndTransform(targetBlock.x, targetBlock.y + 1, offset, true);

                HandleBeforePlayerMoved(Player.PlayerBlock);

                Player.InElevator = false;

                ClearQueue();

                // Finishing the first elevator ends the tutorial: generation switches off tutorial
                // mode, the game saves, and the countdown state starts.
                if (BGameStateManager.CurrentGameState == GameState.Tutorial)
                {
                    BTutorialController.HasSteppedOffFirstElevator = true;
                    ChunkGenerator.GenerateTutorial = false;

                    SaveLoadManager.Save();
                    BGameStateManager.CurrentGameState = GameState.Countdown;
                }

                // An enterable block above the landing is engaged only after another swapTime, and
                // the busy flag is held until then; otherwise it is released at once.
                if (aboveTarget != null)
                {
                    if (portal != null)
                    {
                        portal.DepressButton(0.0f);
                    }
                    BCoroutine.WaitAndPerform(() =>
                    {
                        engageEnterableBlock(aboveTarget);
                        currentAction = null;
                    }, swapTime /* adjust time here based on when the slime is recalled back */);
                }
                else
                {
                    currentAction = null;
                }
            }));

        // The elevator top rises to the target block's own cell in the same time, so it ends up
        // under the player.
        BBlockElevator.SetBlockInMotion(elevator.transform,
            new ElevatorPacket(Block.BlockSpaceToWorldSpace(targetBlock.x, targetBlock.y), swapTime));

        // The player's row is not updated until arrival, so this counts the landing block's row
        // and the one above it. From row 10 to a target in row 14, that is 5 rows.
        if (!World.InSpecial)
            StartCoroutine(updateScore(swapTime, 1 + (targetBlock.y - Player.PlayerBlock.y)));
    }

    /// <summary>
    /// Passing by ref lets this reset the caller's field. It acts only when the door has been
    /// entered, still has a visual, and occupies the cell the player just left; the door then
    /// shrinks and shakes over 0.75 s.
    /// </summary>
    void destroyDoorIfPlayerLeftDoorBlock(ref DoorBlock door, int _x, uint _y)
    {
        if (door != null && door.TransformHandle && door.HasBeenEntered && door.x == _x && door.y == _y)
        {
            iTween.ScaleTo(door.TransformHandle.gameObject, iTween.Hash(
                "scale", Vector3.zero, "time", 0.75f, "easeType", iTween.EaseType.easeInElastic));

            iTween.ShakeRotation(door.TransformHandle.gameObject, iTween.Hash("z", 10f, "time", 0.75f));
            door = null;
        }
    }

    //straight move in a direction aka left or right, no special cases
    void doMove(TraversableBlock _targetBlock)
    {
        int oldX = Player.PlayerBlock.x;
        uint oldY = Player.PlayerBlock.y;

        int dir = _targetBlock.x - Player.PlayerBlock.x;

        // A target in the player's own column counts as a finished action with no movement.
        if (dir == 0)
        {
            onInputActionComplete();
            return;
        }

        if (HandleBeforePlayerMoved != null)
            HandleBeforePlayerMoved(_targetBlock);

        EnterableBlock blockAboveTarget = World.Instance[_targetBlock.x, _targetBlock.y + 1] as EnterableBlock;
        bool landedOnElevator = World.Instance[_targetBlock.x, _targetBlock.y] is ElevatorBlock;

        PortalBlock portal = blockAboveTarget as PortalBlock;
        Vector2 portalOffset = Vector2.zero;

        if (portal != null)
        {
            portalOffset = 25 * Vector2.up;
        }

        BoxCollider2D hitbox = Player.PlayerBlock.PlayerGameObject.GetComponent<BoxCollider2D>();

        // The world data is updated before the jump animation, so later lookups already see the
        // player at the new cell.
        World.Instance.MoveBlockTo(Player.PlayerBlock, _targetBlock.x, _targetBlock.y + 1, false);
        Vector3 finalPosition = PlayerBlock.PlayerToWorldSpace(_targetBlock.x, _targetBlock.y + 1);

        // Only true when something enterable sits above the target and the landing spot would be
        // off-screen.
        bool willBeDead = (blockAboveTarget != null || portal != null) && BCameraCreepAndFollow.WillPlayerBeOffScreen(finalPosition);
        BCameraCreepAndFollow cam = Camera.main.GetComponent<BCameraCreepAndFollow>();
        cam.LeadCamera(dir);

        if (landedOnElevator)
        {
            cam.SetToJumpOnElevatorLerpRate();
        }
        else
        {
            // On a normal landing the camera row follows the target's row; on an elevator a
            // separate lerp rate is used instead.
            cam.TargetRow = PlayerBlock.PlayerToWorldSpace(0, _targetBlock.y).y;
            cam.SetToDefaultLerpRate();
        }

        //move player to location with new block
        Player.PlayerBlock.UpdateLocationAndTransform(_targetBlock.x, _targetBlock.y + 1, portalOffset, false,
            () =>
            {//On Jump Start
                faceInputDirection(dir);

                if (!World.InSpecial)
                {
                    // The player stands one row above its support block, so the change is measured
                    // from oldY-1. Standing on row 10 and stepping onto a block in row 12 gives
                    // +2, and stepping down gives a negative value.
                    ScoreManager.OnRowChange((int)_targetBlock.y - (int)(oldY - 1));
                }

                // The Jump clip plays only for motions with no alternate jump time.
                if (Player.CurrentJumpMotion.AltJumpTime == 0)
                {
                    Player.PlayerBlock.PlayerAnimator.Play("Jump");
                }


                if (Player.CurrentJumpMotion.CharMotionType != MotionType.Float)
                {
                    BAudioManager.Instance.PlayRandomDefaultMoveSFX();
                }
                else
                {
                    BAudioManager.Instance.PlayRandomWooshMoveSFX();
                }

                // The hitbox is off for the whole jump when the jump ends on an elevator or under
                // a door.
                hitbox.enabled = !(landedOnElevator || blockAboveTarget is DoorBlock);
            },
            () =>
            {//On Jump End

                // In these cases none of the rest runs: the hitbox stays as set, doors are not
                // checked, and no completion is signalled.
                if (!BGameStateManager.PlayerAllowedToPlay ||
                    willBeDead && !Player.PlayerBlock.PlayerGameObject.GetComponent<BInvulnerable>())
                    return;

                hitbox.enabled = true;

                // Only the door belonging to the current world is checked against the cell the
                // player left.
                if (doorToSpecial != null && !World.InSpecial)
                {
                    destroyDoorIfPlayerLeftDoorBlock(ref doorToSpecial, oldX, oldY);
                }
                else if (doorInSpecial != null && World.InSpecial)
                {
                    destroyDoorIfPlayerLeftDoorBlock(ref doorInSpecial, oldX, oldY);
                }

                // The busy flag is not cleared on this path; engageElevator's arrival callback
                // clears it. The coroutine is hosted on the world renderer's instance.
                if (landedOnElevator)
                {
                    ClearQueue();
                    Player.PlayerBlock.PlayerAnimator.Play("Idle");
                    BWorldRenderer.Instance.StartCoroutine(engageElevator());
                }
                else
                {
                    // The busy flag is cleared before engaging the block above, which may then
                    // clear the queue and switch to a transition.
                    onInputActionComplete();
                    if (blockAboveTarget != null)
                    {
                        engageEnterableBlock(blockAboveTarget);
                    }
                }
            });

        if (portal != null)
        {
            // The portal button is pressed with 0.2, where the elevator arrival uses 0.
            portal.DepressButton(0.2f);
        }


        // The trail is played in the same direction the camera leads.
        Player.CurrentTrailController.PlayMoveTrail(dir);
    }

    void doBreak(BreakableBlock _target)
    {
        int dir = _target.x - Player.PlayerBlock.x;

        // Break duration is the clip's frame count divided by its fps; 24 frames at 12 fps gives 2
        // s.
        float pieceTime = Player.PlayerBlock.PlayerAnimator.GetClipByName("BreakBlock").frames.Length
            / Player.PlayerBlock.PlayerAnimator.GetClipByName("BreakBlock").fps;


        BCameraCreepAndFollow cam = Camera.main.GetComponent<BCameraCreepAndFollow>();
        cam.LeadCamera(dir);

        // The start callback turns the player and plays BreakBlock; completion releases the busy
        // flag through onInputActionComplete.
        BBlockBreak.SetBlockToBreak(Player.PlayerBlock.TransformHandle, new BreakPacket(_target, pieceTime,
            () =>
            {
                faceInputDirection(dir);
                Player.PlayerBlock.PlayerAnimator.Play("BreakBlock");
            },
            onInputActionComplete));

    }

    #endregion

    IEnumerator updateScore(float _time, uint _blockDelta)
    {
        // One row is credited per step, with waits of half the interval. For 1.3 s and 5 rows the
        // interval is 0.26, each wait is 0.13, and the coroutine ends after about 0.65 s, with the
        // first row credited at once.
        float timeInterval = _time / _blockDelta;
        int i = 0;
        while (i < _blockDelta)
        {
            ScoreManager.OnRowChange(1);
            yield return new WaitForSeconds(timeInterval * 0.5f);
            ++i;
        }
    }

    IEnumerator growSlime(float _time, GameObject _elevatorTop, GameObject _elevatorBottom)
    {
        // childCount starts at 1 so the first mid segment sits one 133-unit step below the top.
        int childCount = 1;
        var timer = 0.0f;

        GameObject mid = PrefabCache.CurrentCache.ElevatorMid;
        GameObject lastChild = _elevatorTop;

        var topFrameAnim = lastChild.transform.GetChild(0).FindChild("MidFlow").GetComponent<tk2dSpriteAnimator>();

        while (timer < _time)
        {
            // Whenever the newest segment is more than 133 units above the bottom, a pooled mid
            // segment is added one step further down. Its flow animation is synced to the top's
            // frame and time, so the chain fills the gap as the top rises.
            var distance = (lastChild.transform.position - _elevatorBottom.transform.position).magnitude;
            if (distance > 133f)
            {
                tk2dSpriteAnimator sprite;
                GameObject instance = ElevatorBlock.ElevatorMidPool.Acquire(mid);

                Renderer rend = instance.GetComponentInChildren<Renderer>();
                rend.sortingLayerName = "Effects";
                rend.sortingOrder = 2;

                sprite = instance.transform.FindChild("MidFlow").GetComponent<tk2dSpriteAnimator>();
                sprite.SetFrame(topFrameAnim.CurrentFrame);
                sprite.PlayFrom(topFrameAnim.ClipTimeSeconds);

                instance.transform.SetParent(_elevatorTop.transform);
                instance.transform.localPosition = Vector3.down * (childCount * 133f);

                lastChild = instance;
                ++childCount;
            }

            yield return null;

            // Stops growing once play is disallowed, unless the game is in Purgatory.
            if (!BGameStateManager.PlayerAllowedToPlay && BGameStateManager.CurrentGameState != GameState.Purgatory)
                break;

            timer += Time.deltaTime;
        }

		// Teardown runs only when timer has reached at least the current frame's delta. A break on
		// the first frame, with timer still 0, leaves the pieces in place.
		if (timer >= Time.deltaTime)
		{
			yield return new WaitForSeconds (0.2f);
			// The top drops four block sizes over 1.25 s while the segments hang from it.
			iTween.MoveBy (_elevatorTop, iTween.Hash (
			         "y", -(GameplayCameraSettings.BlockSize * 4), 
					"time", 1.25f,
	                "easeType", iTween.EaseType.linear)); //setting this to expo causes lag spikes from high weight


			yield return new WaitForSeconds (1.25f);
			// Mid segments are returned to the pool from the last child down to index 1. Index 0
			// is left alone; that is the child the top's flow animator was read from.
			for (int i = _elevatorTop.transform.childCount - 1; i > 0; --i)
			{
				GameObject c = _elevatorTop.transform.GetChild (i).gameObject;
				if (c.name.Contains ("Mid"))
					ElevatorBlock.ElevatorMidPool.Release (c);
			}

			Destroy (_elevatorTop);
			Destroy (_elevatorBottom);
		}
    }
}
