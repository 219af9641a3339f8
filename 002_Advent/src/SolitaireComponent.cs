/*
 * Drives one solitaire board in a Unity scene. It loads a game definition from Resources into a
 * SolitaireEngine game, creates a sprite GameObject for every stack placeholder and card, and lays
 * them out in world space from the engine's grid coordinates. Each physics tick it eases cards
 * toward their targets, moves dragged or selected cards, runs auto-play, detects win and loss, and
 * refreshes the stats text. The shared state is `game`: its stacks and cards keep references to
 * their sprite objects, and UpdateSprites writes each card's target position into card.x/card.y
 * for _animateSprites to read. Start must load the card designs before LoadGame and Recalculate,
 * because CreateSprites indexes `sprites` through `spriteIndices`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Advent.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using SolitaireEngine;
using System.Linq;
#pragma warning disable CS0618
public class SolitaireComponent : MonoBehaviour
{
    /// <summary>
    /// Static copy of the inspector value, assigned in Start. Other code can read the active game
    /// variant through it without holding a reference to this component.
    /// </summary>
    public static SolitaireGame solitaireName = SolitaireGame.NOTASSIGNED;
    /// <summary>
    /// Static copy of the inspector bonus setting, assigned in Start. GetBonusCards returns this
    /// static value, not the instance field.
    /// </summary>
    public static BonusCards bonusCardsStatus = BonusCards.OFF;
    /// <summary>
    /// Resource name of the game definition. If it is empty, Start falls back to PlayerPrefs
    /// "defaultGame" and then to "klondike". LoadGame overwrites it, and it is also the key passed
    /// to the stats calls.
    /// </summary>
    public string gameFile;

    [SerializeField]
    private SolitaireGame solitaireGame;

    [SerializeField]
    private BonusCards bonusType;

    /// <summary>
    /// When true, Start adds no DragDropCardsComponent, layout is scaled into previewArea, the safe
    /// area is ignored, and queued moves do not start an animation.
    /// </summary>
    public bool previewOnly = false;
    /// <summary>
    /// An alpha of zero means unset: UpdateSprites then tints card backs grey instead of using this
    /// color.
    /// </summary>
    public Color cardBackColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    public Color placeholderColor = new Color(0.2f, 0.2f, 0.2f, 0.7f);

    /// <summary>
    /// When overridden to true, column spacing follows the card sprite width instead of dividing
    /// horizontalSize evenly.
    /// </summary>
    protected virtual bool cardRelativeHorizontalSpacing { get; }
    /// <summary>
    /// When overridden to true, row spacing follows the card sprite height instead of dividing
    /// verticalSize evenly.
    /// </summary>
    protected virtual bool cardRelativeVerticalSpacing { get; }

    /// <summary>
    /// Set false while pulseColorOfTopCardInStack is running and true again once all its iterations
    /// finish.
    /// </summary>
    protected bool bonusCardColorPulseCompleted = true;

    /// <summary>
    /// Enables the cascading follow, the tilt while dragging and the staggered settle animation.
    /// </summary>
    public bool fancyDragging = true;
    /// <summary>
    /// Gives each card and placeholder a small fixed rotation taken from _getJitter.
    /// </summary>
    public bool messyCards = true;
    /// <summary>
    /// Only controls the shadows shown while dragging; the layout pass and the settle animation
    /// always turn them off.
    /// </summary>
    public bool shadows = true;

    public UnityEngine.UI.Image previewArea;

    private int currentBackgroundColor = -1;
    /// <summary>
    /// -1 means not read yet. CreateSprites loads it from PlayerPrefs "cardcolor" on its first
    /// call.
    /// </summary>
    private int currentCardColor = -1;

    public UnityEngine.UI.Text movesText;
    public TMPro.TMP_Text timeText;

    public TMPro.TMP_Text scoreText;
    /// <summary>
    /// Scoring table read by GetPointValueFromMoveType. Every move type that gets scored must have
    /// an entry here, or the lookup throws.
    /// </summary>
    public MovesAndScoreValue[] pointsAndMove;
    /// <summary>
    /// Multiplied by the Undo point value in ApplyUndoPenalty. NewGame and Restart reset it to
    /// zero.
    /// </summary>
    protected int undosUsed = 0;
    public TMPro.TMP_Text comboText;
    public GameObject gameResultPopup;
    public GameObject loseGamePopup;
    public ConfirmModal restartModal;
    public ConfirmModal exitModal;
    public ConfirmModal forfeitModal;
    public GameObject forfeitButton;

    /// <summary>
    /// Set the first time CheckIfNoMovesAvailable finds no moves, so the lose popup, the loss sound
    /// and the timer pause happen only once.
    /// </summary>
    public bool forfeitDetectedThisGame = false;

    /// <summary>
    /// When true, the next Hint shows the first move instead of advancing the cycle. ResetHintIndex
    /// sets it back to true.
    /// </summary>
    protected bool setHintIndexAtZero = true;

    public delegate void SolitaireGameAction();
    public event SolitaireGameAction OnGameWin;
    public event SolitaireGameAction OnGameLoss;
    /// <summary>
    /// If nothing subscribes, ForfeitGame starts a new game instead of raising this event.
    /// </summary>
    public event SolitaireGameAction OnGameForfeit;
    public event SolitaireGameAction OnNewGame;
    public event SolitaireGameAction OnUpdateGameStats;
    /// <summary>
    /// Raised when a settle animation finishes and the final forced layout has run.
    /// </summary>
    public event SolitaireGameAction OnCardSpriteAnimationCompleted;
    public event SolitaireGameAction OnUndo;
    public event SolitaireGameAction OnRedo;
    public event SolitaireGameAction OnSolitaireComponentStart;
    public event SolitaireGameAction OnLateUpdate;

    /// <summary>
    /// Last seen screen size in pixels. FixedUpdate compares it to Screen to detect a resize and
    /// trigger a full rebuild.
    /// </summary>
    protected float screenWidth = 100.0f;
    protected float screenHeight = 100.0f;
    /// <summary>
    /// Pixel rectangle the board must fit in: either the safe area or the full screen, as chosen in
    /// Recalculate.
    /// </summary>
    protected Rect boardArea = new Rect(0.0f, 0.0f, 100.0f, 100.0f);
    /// <summary>
    /// Uniform sprite scale computed in CreateSprites so the whole grid fits the board area.
    /// </summary>
    protected float cardScale = 0.5f;
    protected float previewScale = 0.6f;
    /// <summary>
    /// Comes from AdjustSolitaireBoardPerPlatform when that component is present; otherwise 1.
    /// </summary>
    private float boardScale = 1.0f;

    /// <summary>
    /// Delay used by showEndGameCanvasGroup when it is given a negative wait override.
    /// </summary>
    private float waitTimeWinModal = 1.0f;

    [Tooltip("Max time between click events before considering them double clicks")]
    public float maxTimeBetweenClick = 0.5f;

    /// <summary>
    /// When true and not in preview mode, the board fits Screen.safeArea, and FixedUpdate also
    /// rebuilds when the safe area changes.
    /// </summary>
    protected virtual bool fitToSafeArea { get; }

    /// <summary>
    /// Prefers a Camera on the direct parent object, so a board can render through its own camera;
    /// otherwise falls back to Camera.main.
    /// </summary>
    private Camera _getCamera()
    {
        Transform parent = gameObject.transform.parent;
        if (parent) {
            Camera camera = parent.gameObject.GetComponent<Camera>();
            if (camera) {
                return camera;
            }
        }
        return Camera.main;
    }

    /// <summary>
    /// Ignored until `game` exists, so calls made before a game is loaded have no effect.
    /// </summary>
    public void SetPointerUpEventsActive(bool enabled)
    {
        if(game != null)
        {
            game.enablePointerUpCardSelection = enabled;
        }
    }

    /// <summary>
    /// Order matters here. The statics and stats are set first, the design selector fills the
    /// sprites, and only then do LoadGame and Recalculate build the board. The cache restore runs
    /// after the board exists, and hint and click settings are applied last. An unassigned game
    /// type or a missing design selector throws and stops initialisation.
    /// </summary>
    void Start()
    {
        solitaireName = solitaireGame;
        bonusCardsStatus = bonusType;

        statsComponent = gameObject.GetComponent<StatsComponent>();

        if (statsComponent == null)
        {
            statsComponent = gameObject.AddComponent<StatsComponent>();
        }

        if(solitaireName == SolitaireGame.NOTASSIGNED)
        {
            throw new ArgumentException("Game type must be assigned. Game type is currently NOTASSIGNED");
        }

        // Turns off 2D physics collisions between objects that are both on layer 1.
        Physics2D.IgnoreLayerCollision(1, 1, true);
        // Ratio of the camera size to an orthographic size of 5. It scales fan spacing, shadow
        // offset, drag spacing and the snap distance so they follow the zoom; a size of 10 gives
        // 2.
        _orthoScale = _getCamera().orthographicSize / 5.0f;
        if (!previewOnly) {
            gameObject.AddComponent<DragDropCardsComponent>();
        }

        AdjustSolitaireBoardPerPlatform adjustBoardController = GetComponent<AdjustSolitaireBoardPerPlatform>();
        if (adjustBoardController != null)
        {
            boardScale = adjustBoardController.GetBoardScale();
        }

        var designSelector = GetComponent<SolitaireCardDesignSelector>();
        if (designSelector != null)
        {
            // Fills `sprites` and `spriteIndices`. Lookups in this class use these entries: the
            // card's own index for an open face, 52 for a face-down card, 53 for a stack
            // placeholder, 54 for the back overlay and 0 for the shadow.
            designSelector.LoadCardDesigns(this,out sprites,out spriteIndices);
        }
        else
        {
            throw new MissingComponentException("No SolitaireCardDesignSelector added. Please add one as a component to this gameobject.");
        }

        // Fallback chain: the inspector value, then PlayerPrefs "defaultGame", then "klondike". A
        // null or empty string counts as missing at each step.
        string file = gameFile;
        if (file == null || file == "") {
            file = PlayerPrefs.GetString ("defaultGame", gameFile);
        }
        if (file == null || file == "") {
            file = "klondike";
        }
        LoadGame(file);

        Recalculate();

        SolitaireStateCache cache = GetComponent<SolitaireStateCache>();
        // The "onPrenavigation" event triggers OnExitScene, which saves an unfinished game to the
        // cache.
        EventManager.instance.AddEventListener("onPrenavigation", OnExitScene);
        if (cache != null && ShouldSaveGameState)
        {
            cache.LoadGameStateFromCache();
            // The cached state is cleared for this game type right after loading, so it is
            // restored only once.
            cache.ClearGameStateFromCache(solitaireGame);
            
        }       
        gameResultPopup.SetActive(false);
        loseGamePopup.SetActive(false);

        setUpHint();
        game.setClickVariables(maxTimeBetweenClick,doubleClickOn);
        OnSolitaireComponentStart?.Invoke();
    }

    protected void OnEnable() { }

    protected void OnDisable() { }

    // Saves the game state for the game if the scene is exited because of the event
    void OnExitScene(object o)
    {
        if (game.IsWon() || game.IsLoss() ) // let other scripts clear the cache
        {
            return;
        }
        SolitaireStateCache cache = GetComponent<SolitaireStateCache>();
        if (cache != null && ShouldSaveGameState)
        {
            cache.SaveGameStateToCache();
        }            
    }

    /// <summary>
    /// A game held in the static gameState, put there by SaveGameState, takes priority over the
    /// file and is consumed once. If the text asset cannot be found, the method returns and leaves
    /// `game` unchanged.
    /// </summary>
    public void LoadGame(string file)
    {
        gameFile = file;
        if (RestoreGameState()) {
            return;
        }

        // Resources.Load takes names without an extension, so "klondike.txt" becomes
        // "Games/TriPeaks/games/klondike".
        TextAsset solitaire_txt = Resources.Load<TextAsset>("Games/TriPeaks/games/" + file.Replace(".txt",""));
        if (solitaire_txt == null)
        {
            return;
        }

        GameInfo info = new GameInfo();
        // Only the header info is read first, so the right SolGame subclass is created before
        // LoadText parses the full definition. NewGame(0) then deals with seed 0.
        Interpreter.ExtractGameInfo(info, solitaire_txt.text);

        game = InstantiateGameClass(file, info);
        game.LoadText(solitaire_txt.text);
        game.NewGame(0);
    }

    /// <summary>
    /// Override point for subclasses that need their own SolGame type; the default chooses one from
    /// the file name and the parsed game type.
    /// </summary>
    protected virtual SolGame InstantiateGameClass(string file, GameInfo gameInfo)
    {
        return SolitaireEngine.SolGame.InstantiateGame(file, gameInfo.type);
    }

    /// <summary>
    /// Builds a root object with a CardComponent and the face SpriteRenderer, plus two disabled
    /// child renderers: "_design" for the back and "_shadow".
    /// GetComponentsInChildren&lt;SpriteRenderer&gt;() returns the root first and then these
    /// children in order, which is why later code uses [1] for the back and [2] for the shadow. The
    /// component starts with a placeholder stack and card; UpdateSprites calls Init again with the
    /// real ones.
    /// </summary>
    GameObject _createCardGameObject(SolitaireEngine.Card card, string name, int spriteIndex)
    {
        GameObject go = new GameObject(name);
        CardComponent cc = go.AddComponent<CardComponent>();
        cc.Init(game, new SolitaireEngine.SolStack(), new SolitaireEngine.Card(), 0);
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = sprites[spriteIndices[spriteIndex]];
        // Parenting to the board lets CreateSprites destroy every card by walking this transform's
        // children.
        cc.transform.parent = gameObject.transform;

        GameObject back = new GameObject(name + "_design");
        SpriteRenderer bsr = back.AddComponent<SpriteRenderer>();
        bsr.sprite = sprites[spriteIndices[54]];
        bsr.transform.parent = sr.transform;
        bsr.enabled = false;

        GameObject shadow = new GameObject(name + "_shadow");
        SpriteRenderer ssr = shadow.AddComponent<SpriteRenderer>();
        ssr.sprite = sprites[spriteIndices[0]];
        ssr.transform.parent = sr.transform;
        ssr.enabled = false;
        ssr.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        return go;
    }

    /// <summary>
    /// Full rebuild. It sizes the board, destroys all child objects, creates fresh placeholder and
    /// card objects, reseeds the jitter, and places everything at once with UpdateSprites(true).
    /// Undo, Redo, Restart and NewGame use it instead of animating.
    /// </summary>
    public void CreateSprites()
    {
        Utility.Log("CreateSprites");
        if (currentCardColor == -1)
        {
            currentCardColor = PlayerPrefs.GetInt("cardcolor", 0);
        }

        // World height available for cards: the camera height, times the multiplier, times
        // boardScale, times the board's share of the screen height. With orthographic size 5,
        // multiplier 0.9, boardScale 1 and a full-height board this gives 9. A 1080×1920 board
        // then gets a width of 9 × 1080/1920 × 0.98 ≈ 4.96.
        verticalSize = (float)(_getCamera().orthographicSize * 2.0) * cardVerticalSizeMultiplier * boardScale * (boardArea.height / screenHeight);
        horizontalSize = (float)(verticalSize * boardArea.width / boardArea.height) * cardHorizontalSizeMultiplier;
        Utility.Log("(" + horizontalSize.ToString() + "," + verticalSize.ToString() + ")");

        // Takes the smaller fit so the grid fits both ways, with half a card of horizontal and a
        // quarter card of vertical margin. Example: width 4.96, 7 columns and a sprite 2.5 wide
        // give 4.96/7.5/2.5 ≈ 0.26; height 9, 4 rows and a sprite 3.5 tall give about 0.60, so
        // 0.26 is used.
        float hScale = horizontalSize / (game.width + 0.5f) / sprites[0].bounds.size.x;
        float vScale = verticalSize / (game.height + 0.25f) / sprites[0].bounds.size.y;
        cardScale = hScale < vScale ? hScale : vScale;

        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        // The hint line was a child and is destroyed above, so its reference is cleared.
        hintLine = null;

        // Each stack gets a placeholder object stored on stack.gameObject, tinted placeholderColor
        // and hidden for noPlaceholder stacks. Each card gets its own object, named and textured
        // by its card index.
        foreach (SolitaireEngine.SolStack stack in game.stacks)
        {
            GameObject placeholder = _createCardGameObject(new SolitaireEngine.Card(), "placeholder", 53);
            stack.gameObject = placeholder;
            SpriteRenderer sr = ((GameObject)stack.gameObject).GetComponent<SpriteRenderer>();
            sr.color = placeholderColor;
            if (stack.noPlaceholder)
            {
                sr.enabled = false;
            }
            foreach (SolitaireEngine.Card card in stack.cards)
            {
                int index = card.GetIndex();
                card.gameObject = _createCardGameObject(card, "card_" + index, index);
            }
        }

        isAnimating = false;
        gameIsDone = false;

        // Seed 1 is fixed, so a given index always gets the same jitter angle and the messy layout
        // does not change across rebuilds. The array is sized from the child count, which includes
        // every new placeholder and card object.
        cardSeeds = new float[transform.childCount];
        Rand rand = new Rand();
        rand.Reinitialise(1);
        for (int i = 0; i < transform.childCount; i++)
        {
            cardSeeds[i] = (float)rand.NextDouble();
        }
        UpdateSprites(true);
    }

    public static float orthoScale
    {
        get { return _orthoScale; }
    }

    /// <summary>
    /// Default mode splits horizontalSize into equal columns centred on zero. With 7 columns and
    /// horizontalSize 7, x=0 maps to -3 and x=6 to 3. Relative mode instead spaces columns by the
    /// scaled sprite width, widened by (width+0.5)/width, around the middle column.
    /// </summary>
    protected virtual float _layoutXtoScreen(float x)
    {
        if (!cardRelativeHorizontalSpacing || sprites == null || sprites.Length == 0 || sprites[0] == null) {
            return (x + 0.5f) * (horizontalSize / game.width) - (horizontalSize * 0.5f);
        }

        float hSpacing = cardScale * sprites[0].bounds.size.x * ((game.width + 0.5f) / game.width); // similar to v layout
        return (x - (game.width - 1) * 0.5f) * hSpacing;
    }

    /// <summary>
    /// Row 0 is at the top, and larger y moves down. In landscape, with 4 rows and verticalSize 8,
    /// y=0 maps to (2−0.6)×2 = 2.8. In portrait, two extra rows shrink the spacing and y shifts a
    /// quarter row down; a preview adds the same again.
    /// </summary>
    protected virtual float _layoutYtoScreen(float y)
    {
        float height = game.height;

        if (cardRelativeVerticalSpacing && sprites != null && sprites.Length > 0 && sprites[0] != null) {
            float vSpacing = cardScale * sprites[0].bounds.size.y * ((height + 0.25f) / height);
            return (height * 0.5f - (y + 0.6f)) * vSpacing;
        }

        // Shift the board down if the screen is not wide enough to fit the board
        if (screenHeight > screenWidth)
        {
            height += 2f;
            y += 0.25f;

            if (previewOnly)
            {
                height += 2f;
                y += 0.25f;
            }          
        }

        return (height * 0.5f - (y + 0.6f)) * (verticalSize / height);
    }

    Vector2 _layoutToScreen(Vector2 v)
    {
        return new Vector2(_layoutXtoScreen(v.x), _layoutYtoScreen(v.y));
    }

    float[] cardSeeds;
    /// <summary>
    /// Returns a rotation in degrees between -3 and 3 from the stored seed; a seed of 0.25 gives
    /// -1.5. Negative indices use seed 0.
    /// </summary>
    protected float _getJitter(int idx)
    {
        if (idx < 0)
        {
            idx = 0;
        }
        float jitter = 6.0f;
        return jitter * cardSeeds[idx] - jitter * 0.5f;
    }

    /// <summary>
    /// Base sorting order for laid-out stacks. Drag, animation and hint offsets are added on top of
    /// it so moving cards draw above resting ones.
    /// </summary>
    protected const int cardsSortingOrder = 100;

    private const int shadowSortingOrder = 5000;
    private const int dragSortingOrder = 6000;
    private const int animateSortingOrder = 7000;
    private const int hintSortingOrder = 8000;
    public bool doubleClickOn = false;

    /// <summary>
    /// Computes the target of every stack and card, stores it in card.x/card.y, and sets scale,
    /// sorting order, face or back sprite and visibility. Transforms only move when forcePositions
    /// is true; otherwise _animateSprites eases them there. The whole pass stops at the first stack
    /// without an object.
    /// </summary>
    public virtual void UpdateSprites(bool forcePositions = false)
    {
        if (forcePositions)
        {
            isAnimating = false;
        }

        foreach (SolitaireEngine.SolStack stack in game.stacks)
        {
            float stackScale = 1.0f;
            float cardx = _layoutXtoScreen(stack.x);
            float cardy = _layoutYtoScreen(stack.y);

            // World y of the bottom row's lower edge. With 4 rows and verticalSize 8 it is (2 −
            // 3.5) × 2 = -3. A fan that reaches below it is compressed.
            float floor = (game.height * 0.5f - (game.height - 1 + 0.5f)) * (verticalSize / game.height);

            // Preview mode fits the layout into the previewArea image. It uses the image's width
            // ratio, or half its height ratio when that is larger, and recentres the cards on the
            // image's centre.
            if (previewOnly && previewArea) {
                Image img = previewArea.GetComponentInChildren<Image>();
                img.enabled = false;
                Vector3[] prevPos = new Vector3[] {Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero};
                var mimg = img.rectTransform;

                mimg.GetWorldCorners(prevPos);
                float deltaWidth = (prevPos[2].x - prevPos[0].x);
                float deltaHeight = (prevPos[2].y - prevPos[0].y);    
                float deltaWidthRaw = (deltaWidth/ (float)screenWidth);
                float deltaHeightRaw = (deltaHeight/ (float)screenHeight);
                previewScale = deltaWidthRaw;
                if (previewScale < deltaHeightRaw)
                { 
                    previewScale = deltaHeightRaw;
                    previewScale *= 0.5f;
                }
                stackScale = previewScale;
                cardx *= stackScale;
                cardy *= stackScale;
                cardx += ((prevPos[0].x + deltaWidth / 2f) / screenWidth) * horizontalSize - horizontalSize / 2f;
                cardy += ((prevPos[0].y + deltaHeight / 2f) / screenHeight) * verticalSize - verticalSize / 2f;
            }

            GameObject stack_go = (GameObject)stack.gameObject;
            if (!stack_go)
            {
                return;
            }
            CardComponent cc = stack_go.GetComponent<CardComponent>();
            SpriteRenderer sr = stack_go.GetComponent<SpriteRenderer>();
            sr.transform.position = new Vector3(cardx, cardy, 0);
            sr.transform.localScale = new Vector3(cardScale * stackScale, cardScale * stackScale, cardScale * stackScale);
            // Rows are separated by width×104 steps, so later rows draw above earlier ones. Each
            // card then takes two consecutive orders above its stack, one for the face and one for
            // the back.
            sr.sortingOrder = cardsSortingOrder + (int)(stack.x + stack.y * game.width * 104);

            if(stack.hidden)
            {
                sr.enabled = false;
            }

            if (messyCards)
            {
                sr.transform.rotation = Quaternion.AngleAxis(_getJitter(stack.id), Vector3.forward);
            }
            cc.Init(game, stack, new SolitaireEngine.Card(), 0);
            cc.card.x = cardx;
            cc.card.y = cardy;
            int i = 0;
            float py = 0;
            float magnitude = 1.0f;
            // On a Talon, cards past the first fan step are hidden, so only the top of the pile
            // shows.
            bool hideOnBottom = stack.GetType() == typeof(SolitaireEngine.Talon);

            int cardsSorting = sr.sortingOrder + 1;
            for (int cardIndex = 0; cardIndex < stack.Count; cardIndex++)
            {
                SolitaireEngine.Card card = stack[cardIndex];
                float px = 0;
                float cardpy = 0;
                bool visible = true;
                cardpy = -py * 0.45f * magnitude;

                int showCards = stack.showCards;

                // A showCards of -1 or 0 is treated as 26.
                if (showCards == -1 || showCards == 0)
                {
                    showCards = 26;
                }

                // Cards before the fanned tail stay stacked at the base with no offset, and only
                // the three just below the tail stay visible. With 30 cards and showCards 26,
                // indices 0–4 stack and only 2–4 are shown.
                if (showCards != -1 && i < stack.Count && i <= stack.Count - showCards)
                {
                    cardpy = 0;
                    py = 0;
                    visible = (i > stack.Count - showCards - 3);
                }

                // Horizontal stacks fan along x at 0.35 of the step and do not offset in y.
                if (stack.orientation == SolitaireEngine.Stack.Orientation.Horizontal)
                {
                    px = py * 0.35f;
                    cardpy = 0;
                }

                // When a card would land below the floor, the spacing factor drops by 0.01 and the
                // counters are reset so the stack is laid out again tighter. This stops once the
                // factor reaches 0.5.
                if (cardy + cardpy < floor && magnitude > 0.5f)
                {
                    magnitude -= 0.01f;
                    // start over closer
                    cardIndex = 0;
                    py = 0;
                    i = 0;
                }
                if (hideOnBottom && py > 1)
                {
                    visible = false;
                }
                // Face-down cards advance by cardVerticalOffsetMultiplier and face-up cards by 1,
                // both scaled by _orthoScale; the y offset uses 0.45 of that total. At scale 1,
                // two closed cards followed by an open one sit at 0, -0.29 and -0.585.
                if (!card.open)
                {
                    py += cardVerticalOffsetMultiplier * _orthoScale;
                }
                else
                {
                    py += 1.0f * _orthoScale;
                }
                GameObject go = (GameObject)card.gameObject;
                if (!go)
                {
                    break;
                }
                CardComponent mycc = go.GetComponent<CardComponent>();
                SpriteRenderer csr = mycc.GetComponent<SpriteRenderer>();
                card.x = cardx + px;
                card.y = cardy + cardpy;
                if (forcePositions)
                {
                    csr.transform.position = new Vector3(card.x, card.y, 0);
                }
                csr.transform.localScale = new Vector3(cardScale * stackScale, cardScale * stackScale, cardScale * stackScale);
                // Steps by 2 because the back overlay takes the order just above the face.
                csr.sortingOrder = cardsSorting;
                cardsSorting += 2;

                int cindex = spriteIndices[(card.open ? card.GetIndex() : 52)];
                csr.sprite = sprites[cindex];
                csr.enabled = visible;
                

                if (messyCards)
                {
                    csr.transform.rotation = Quaternion.AngleAxis(_getJitter(card.GetIndex()), Vector3.forward);
                }
                else
                {
                    csr.transform.rotation = Quaternion.identity;
                }
                // The back overlay is drawn directly above the face and is enabled only for
                // visible face-down cards.
                SpriteRenderer backSr = mycc.GetComponentsInChildren<SpriteRenderer>()[1];
                backSr.sortingOrder = csr.sortingOrder + 1;
                backSr.enabled = (visible && !card.open);
                if (cardBackColor.a != 0)
                {
                    backSr.color = cardBackColor;
                }
                else
                {
                    backSr.color = Color.grey;
                }
                // Shadows stay off at rest; only the drag branch of _animateSprites turns them on.
                SpriteRenderer shadowSr = mycc.GetComponentsInChildren<SpriteRenderer>()[2];
                shadowSr.enabled = false;

                // Binds the card's component to its real stack and index, replacing the
                // placeholders set at creation.
                mycc.Init(game, stack, card, cardIndex);
                i++;
            }
        }

    }

    // Recalcuates screen dimensions
    public void Recalculate()
    {
        
        // Stores the current screen and safe area, then repositions the camera and rebuilds all
        // sprites. FixedUpdate calls it whenever these values change.
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        _lastScreenSafeArea = Screen.safeArea;
        boardArea = (fitToSafeArea && !previewOnly ? _lastScreenSafeArea : new Rect(0.0f, 0.0f, screenWidth, screenHeight));

        PositionCamera();
        
        CreateSprites();
    }

    protected float verticalSize;
    protected float horizontalSize;

    private void PositionCamera()
    {
        Camera cam = _getCamera();
        // World units per screen pixel. With orthographic size 5 and a height of 2000 this is
        // 0.005, so a board centre 60 px above screen centre becomes a 0.3 world offset.
        float pixelSize = cam.orthographicSize * 2.0f / screenHeight;
        Vector2 screenCenter = new Vector2(screenWidth * 0.5f, screenHeight * 0.5f);
        Vector2 screenSafeOffset = (boardArea.center - screenCenter) * pixelSize;

        Vector2 adjustedCameraOffset = cameraOffset * (boardArea.height / screenHeight);
        // The camera moves opposite to the board offset, so the world origin appears at the centre
        // of the board area. Its z stays 10 units in front of the sprites at z 0.
        cam.transform.position = new Vector3(
            adjustedCameraOffset.x - screenSafeOffset.x,
            adjustedCameraOffset.y - screenSafeOffset.y,
            cameraOffset.z - 10.0f
            );
    }

    Rect _lastScreenSafeArea;
    protected bool isAnimating = false;
    bool gameIsDone = false;
    bool hasKeyDown = false;

    /// <summary>
    /// Static, so it outlives this component. SaveGameState stores the game here, and the next
    /// LoadGame consumes it through RestoreGameState.
    /// </summary>
    static SolitaireEngine.SolGame gameState = null;
    protected static float _orthoScale = 1.0f;

    /// <summary>
    /// Returns false when nothing is stored. Otherwise it adopts the stored game and clears the
    /// slot, so it can restore only once.
    /// </summary>
    public bool RestoreGameState()
    {
        if (gameState == null)
        {
            return false;
        }

        game = gameState;
        gameState = null;
        return true;
    }
    public void SaveGameState()
    {
        // Removes the hint line first, so no hint object remains on the board when the game is
        // stored.
        _removeHint();
        gameState = game;
    }
    /// <summary>
    /// Runs in a fixed order each physics step: resize check, keyboard, auto-play, animation,
    /// one-time win or loss handling, the games-played count, stats text and the deferred new-game
    /// sound. gameIsDone keeps win and loss from firing twice and is cleared again by
    /// CreateSprites.
    /// </summary>
    void FixedUpdate()
    {
        if (screenWidth != Screen.width || screenHeight != Screen.height || (fitToSafeArea && _lastScreenSafeArea != Screen.safeArea)) {
            Recalculate();
        }
        _getKeyInput();

        // Each idle tick uses up one frame and tries one auto move, so a single TriggerAutoPlay
        // gives at most four attempts.
        if (autoPlayFrames > 0 && !isAnimating)
        {
            autoPlayFrames--;
            if (game.CanAutoPlay() && game.AutoPlay())
            {
                SoundEffectsComponent.PlayEffect(SoundEffect.MoveCard);
            }
        }

        _animateSprites();
        if (game.IsWon() && !gameIsDone)
        {
            gameIsDone = true;
            statsComponent.IncrementGamesWon(gameFile);
            OnWin();
        }
        if (game.IsLoss() && !gameIsDone)
        {
            gameIsDone = true;
            OnLoss();
        }
        // A game counts as played once, after its first history entry and once animations have
        // settled.
        if (!isAnimating && !didIncrementGamePlayed && game.history.Count > 0)
        {
            didIncrementGamePlayed = true;
            statsComponent.IncrementGamesPlayed(gameFile);
        }
        _updateGameStats();
        

        if (PlayNewGameSound)
        {
            SoundEffectsComponent.PlayEffect(SoundEffect.NewGame);
            PlayNewGameSound = false;
        }
    }

    void LateUpdate()
    {
        OnLateUpdate?.Invoke();
    }

    /// <summary>
    /// Coroutine that pulses every renderer of the stack's top card. In each iteration the color
    /// goes from pulseColorEnd to pulseColor over the first half of pulseTime and back over the
    /// second half; at a quarter of the time it is halfway. Color.Lerp clamps, so each pulse ends
    /// on pulseColorEnd. An empty stack does nothing and leaves the flag untouched.
    /// </summary>
    public IEnumerator pulseColorOfTopCardInStack(SolitaireEngine.SolStack stack, float pulseTime, Color pulseColor, Color pulseColorEnd, int iterations = 1)
    {
        if (stack.Count > 0)
        {
            bonusCardColorPulseCompleted = false;
            var card = stack[stack.Count - 1];
            var rends = ((GameObject)card.gameObject).GetComponentsInChildren<SpriteRenderer>();

            if (rends.Length < 0)
            {
                yield break;
            }

            float timer = 0;

            while (iterations-- > 0)
            {
                while (timer < pulseTime)
                {
                    timer += Time.deltaTime;
                    float lerp = timer / pulseTime;
                    foreach (SpriteRenderer rend in rends)
                    {
                        if (rend == null)
                        {
                            continue;
                        }

                        if (lerp < 0.5f)
                        {
                            rend.color = Color.Lerp(pulseColorEnd, pulseColor, Mathf.InverseLerp(0, 0.5f, lerp));
                        }
                        else
                        {
                            rend.color = Color.Lerp(pulseColor, pulseColorEnd, Mathf.InverseLerp(0.5f, 1f, lerp));
                        }
                    }
                    yield return null;
                }
                timer = 0;
            }
            bonusCardColorPulseCompleted = true;
        }
    }

    public GameObject hintPulse;
    GameObject hintInstantiate;
    Coroutine delayCall;
    /// <summary>
    /// Creates the hint pulse from its prefab only once, at animate sorting order and hidden; later
    /// calls reuse it.
    /// </summary>
    private void setUpHint()
    {
        if (hintInstantiate != null)
        {
            return;
        }
        // Set up cached object
        hintInstantiate = Instantiate(hintPulse);

        hintInstantiate.GetComponent<SpriteRenderer>().sortingOrder = animateSortingOrder;

        hintInstantiate.SetActive(false);
    }

    //Takes the top card of the from stack and plays the pulse animation
    private void playHintAnimation(Move move)
    {
        // Looks up the object of the card at move.cardIndex in the source stack and pulses it.
        var transf = ((GameObject)move.fromStack[move.cardIndex].gameObject).transform;
        playHintAnimation(transf);
    }

    private void playHintAnimation(Transform transf)
    {
        // If it exists already, edit the hint's time and the color
        if( delayCall != null)
        {
            // Stops the previous hide timer so it cannot hide this new hint early.
            StopCoroutine(delayCall);
        }

        if (hintInstantiate == null)
        {
            setUpHint();
        }

        hintInstantiate.SetActive(true);
        // Parenting to the target card makes the pulse follow it, and unit local scale makes it
        // match the card's scale.
        hintInstantiate.transform.SetParent(transf);
        hintInstantiate.transform.position = transf.position;
        hintInstantiate.transform.rotation = Quaternion.identity;
        hintInstantiate.transform.localScale = Vector3.one;

        SpriteRenderer sr_pulse = hintInstantiate.GetComponent<SpriteRenderer>();
        if (sr_pulse != null) {
            sr_pulse.color = hintColor;
        }

        // After some amount of time, reset the hint object
        delayCall = StartCoroutine(ExecuteAfterTime(hintDuration, () => {
            // reset the hint pulse prefab
            if (hintInstantiate != null)
            {
                hintInstantiate.SetActive(false);
            }
        }));

    }

    private IEnumerator ExecuteAfterTime(float time, System.Action task)
    {
        yield return new WaitForSeconds(time);

        task();
    }

    /// <summary>
    /// Time is shown as minutes and seconds from the engine's UpdateTime, so 125 seconds shows as
    /// "02:05". The time stops updating once the game is won or lost. scoreText is used without a
    /// null check, so it must be assigned.
    /// </summary>
    private void _updateGameStats() {
        if (movesText != null) {
            movesText.text = game.Moves.ToString();
        }
        if (timeText != null && !game.IsWon() && !game.IsLoss()) {
            TimeSpan t = TimeSpan.FromSeconds(game.UpdateTime(Time.time));
            string answer = string.Format("{1:D2}:{2:D2}",
                t.Hours,
                t.Minutes,
                t.Seconds,
                t.Milliseconds);
            timeText.text = answer;
            gameTimeSpan = t;
        }
        scoreText.text = game.score.ToString();
        OnUpdateGameStats?.Invoke();
    }

    public void TriggerAutoPlay()
    {
        // Gives FixedUpdate four idle ticks in which to try auto moves.
        autoPlayFrames = 4;
    }

    /// <summary>
    /// Has three branches. If the engine needs a relayout and nothing is dragged, it runs
    /// UpdateSprites and marks the board as animating. If a card is dragged or selected, it moves
    /// that pile. Otherwise it advances every out-of-place card one step toward its target.
    /// </summary>
    void _animateSprites()
    {
        if(game == null)
        {
            return;
        }
        
        // Shadow offset down and to the right, scaled with the camera zoom.
        Vector3 shadowOffset = new Vector3(0.05f * _orthoScale, -0.05f * _orthoScale, 0.0f);

        if (DragDropCardsComponent.DraggedInstance == null && game.RequiresGraphicsUpdate()) {
            isAnimating = true;
            UpdateSprites();
        }
        else if (DragDropCardsComponent.DraggedInstance != null || CardComponent.SelectedInstance != null)
        {
            _removeHint();
            isAnimating = true;
            bool hasSelectedInstance = CardComponent.SelectedInstance != null;
            CardComponent cc;
            if (DragDropCardsComponent.DraggedInstance != null) {
                cc = DragDropCardsComponent.DraggedInstance.GetComponent<CardComponent>();
            } else {
                cc = CardComponent.SelectedInstance.GetComponent<CardComponent>();
                float offset = 0.2f * _orthoScale;
                SpriteRenderer csr = CardComponent.SelectedInstance.GetComponent<SpriteRenderer>();
                Vector3 pos = csr.transform.position;
                // A selected card, as opposed to a dragged one, eases 25% per tick toward a point
                // offset up and to the left of its slot.
                csr.transform.position = Vector3.Lerp(pos, new Vector3(cc.card.x - offset, cc.card.y + offset, 0), 0.25f);
            }
            float py = 0;
            Vector3 ypos = Vector2.zero;
            SolitaireEngine.Card previousCard = null;
            SolitaireEngine.Stack stack = cc.stack;
            int currentSortingOrder = ((GameObject)stack.gameObject).GetComponent<SpriteRenderer>().sortingOrder;
            // The held pile draws above the laid-out board, starting from its stack's sorting
            // order plus the drag offset.
            currentSortingOrder += dragSortingOrder;
            for (int i = 0; i < stack.Count; i++)
            {
                if (i < cc.cardIndex)
                {
                    continue;
                }
                SolitaireEngine.Card card = stack[i];

                Vector3 previousPosition = Vector3.zero;
                if (previousCard != null)
                {
                    previousPosition = ((GameObject)previousCard.gameObject).GetComponent<CardComponent>().PreviousPosition();
                }

                GameObject go = (GameObject)card.gameObject;
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                sr.sortingOrder = currentSortingOrder;
                currentSortingOrder += 2;
                py++;
                Vector3 pos = sr.transform.position;
                if (fancyDragging)
                {
                    // Each card below the held one waits two more ticks than the card before it.
                    // The settle branch counts this down, so a released pile lands in a cascade.
                    card.delayAnimation = (i - cc.cardIndex) * 2;
                    go.GetComponent<CardComponent>().AddPosition(pos);
                }

                // Each following card trails the recorded position of the card before it, 0.645 ×
                // _orthoScale lower. It jumps there at once without fancyDragging and halfway per
                // tick with it.
                if (previousPosition != Vector3.zero)
                {
                    pos.x = previousPosition.x;
                    pos.y = previousPosition.y + (-0.645f * _orthoScale);
                    if (fancyDragging)
                    {
                        sr.transform.position = Vector3.Lerp(sr.transform.position, pos, 0.5f);
                    }
                    else
                    {
                        sr.transform.position = pos;
                    }
                    // When dragged, not merely selected, each follower tilts toward the held card.
                    // The first follower's tilt is also eased onto the held card itself.
                    if (fancyDragging && !hasSelectedInstance)
                    {
                        Vector3 spos = pos;
                        spos = Vector3.Lerp(ypos, pos, 0.25f);

                        Vector3 direction = ypos - spos;
                        if (direction != Vector3.zero)
                        {
                            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

                            Quaternion localrot = go.transform.localRotation;
                            go.transform.localRotation = Quaternion.Lerp(localrot, Quaternion.AngleAxis(angle - 90, Vector3.forward), 0.15f);
                            if (i == (cc.cardIndex + 1))
                            {
                                GameObject prevgo = (GameObject)previousCard.gameObject;
                                localrot = prevgo.transform.localRotation;
                                prevgo.transform.localRotation = Quaternion.Lerp(localrot, go.transform.rotation, 0.15f);
                            }
                        }
                    }
                }

                if (i == cc.cardIndex)
                {
                    ypos = go.transform.position;
                }

                SpriteRenderer shadowSr = go.GetComponentsInChildren<SpriteRenderer>()[2];
                shadowSr.sortingOrder = shadowSortingOrder;
                shadowSr.transform.position = sr.transform.position + shadowOffset;
                shadowSr.enabled = shadows;
                previousCard = card;
                // Stacks that move single cards only let the held card follow the pointer.
                if (cc.stack.moveRule.singleCardOnly)
                {
                    break;
                }
            }
        }
        else
        {
            // Queued engine moves only switch on animation here; the movement starts on the next
            // tick.
            if (!isAnimating && !previewOnly && game.HasQueuedMoves())
            {
                isAnimating = true;
                return;
            }

            Physics2DRaycaster raycaster = _getCamera().GetComponent<Physics2DRaycaster>();
            if (raycaster != null)
            {
                // The raycaster is disabled while cards move, so pointer input cannot hit cards in
                // mid-flight.
                raycaster.enabled = !isAnimating;
            }
            if (!isAnimating)
            {
                return;
            }

            _removeHint();

            // Step length for this tick. A card more than 1 unit away steps 0.3 of its distance; a
            // closer one steps at most its distance. The result is then scaled by 0.5 for stacks
            // under 5 cards or 0.95 otherwise. The value carries over to later cards in the same
            // pass; a card 3 units away in a 10-card stack steps 0.855. Within 0.2 × _orthoScale a
            // card snaps to its target.
            float smallestOffset = 0.4f;

            bool redraw = isAnimating;

            isAnimating = false;
            List<SpriteRenderer> srList = new List<SpriteRenderer>();
            foreach (SolitaireEngine.SolStack stack in game.stacks)
            {
                int currentSortingOrder = ((GameObject)stack.gameObject).GetComponent<SpriteRenderer>().sortingOrder + 1;
                for (int i = 0; i < stack.Count; i++)
                {
                    SolitaireEngine.Card card = stack[i];
                    if (card.gameObject == null)
                    {
                        break;
                    }

                    Transform btrans = ((GameObject)card.gameObject).transform;
                    CardComponent ccPos = btrans.gameObject.GetComponent<CardComponent>();
                    if (ccPos == null || ccPos.card.suit == SuitType.Stock)
                    {
                        continue;
                    }
                    SpriteRenderer backSr = ccPos.GetComponentsInChildren<SpriteRenderer>()[1];
                    SpriteRenderer shadowSr = ccPos.GetComponentsInChildren<SpriteRenderer>()[2];
                    shadowSr.enabled = false;

                    SpriteRenderer sr = ccPos.GetComponent<SpriteRenderer>();
                    if (!sr || sr.enabled == false)
                    {
                        continue;
                    }
                    // Counts down the cascade delay set while dragging; the card waits in place
                    // until it reaches zero.
                    if (ccPos.card.delayAnimation > 0 && fancyDragging)
                    {
                        ccPos.card.delayAnimation--;
                        continue;
                    }

                    if (messyCards)
                    {
                        sr.transform.rotation = Quaternion.AngleAxis(_getJitter(ccPos.card.GetIndex()), Vector3.forward);
                    }
                    Vector3 targetPosition = new Vector3(ccPos.card.x, ccPos.card.y, (float)(ccPos.cardIndex / cardsSortingOrder));
                    Vector3 currentPosition = sr.transform.position;

                    sr.sortingOrder = currentSortingOrder;
                    currentSortingOrder += 2;
                    backSr.sortingOrder = sr.sortingOrder + 1;
                    if (targetPosition != currentPosition)
                    {
                        sr.sortingOrder += animateSortingOrder;
                        // Remember, the back found by sr.GetComponentsInChildren
                        // is always the second item in that list. Only the first
                        // item in the list (the card's front face) needs this
                        // offset; the second item in the list is a one-to-one
                        // replica of the card's back, which always needs to be
                        // directly in line with it. If we don't do this step,
                        // it will create the effect where the backs of the cards,
                        // which should be visually 1:1 with their fronts, and
                        // attached to them in *every* other way *besides* this
                        // offset step, end up being rendered *in front* of their
                        // fronts when they're being animated - which is not how
                        // they are supposed to appear - or at all.
                        backSr.sortingOrder = sr.sortingOrder + 1;
                        Vector3 difference = targetPosition - currentPosition;
                        srList.Add(sr);
                        srList.Add(backSr);
                        if (difference.magnitude > 1)
                        {
                            smallestOffset = difference.magnitude * 0.3f;
                        }
                        else if (smallestOffset > difference.magnitude)
                        {
                            smallestOffset = difference.magnitude;
                        }

                        smallestOffset *= stack.Count < 5 ? 0.5f : 0.95f;

                        Vector3 normalizedDirection = difference.normalized * smallestOffset;
                        float xoff = normalizedDirection.x;
                        float yoff = normalizedDirection.y;

                        if (difference.magnitude < 0.2f * _orthoScale)
                        {
                            currentPosition = targetPosition;
                        }
                        else
                        {
                            isAnimating = true;
                            Vector3 previousCardPosition = currentPosition;
                            currentPosition.x += xoff;
                            currentPosition.y += yoff;
                            currentPosition.z = targetPosition.z;
                            if (fancyDragging)
                            {
                                previousCardPosition.y -= 2.0f * _orthoScale;
                                Vector3 direction = currentPosition - previousCardPosition;
                                if (direction != Vector3.zero)
                                {
                                    float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                                    Quaternion localrot = ccPos.gameObject.transform.localRotation;
                                    ccPos.gameObject.transform.localRotation = Quaternion.Lerp(localrot, Quaternion.AngleAxis(angle - 90, Vector3.forward), 0.15f);
                                }
                            }
                        }

                        sr.transform.position = currentPosition;
                        shadowSr.sortingOrder = shadowSortingOrder;
                        shadowSr.transform.position = sr.transform.position + shadowOffset;
                        shadowSr.enabled = false;
                    }
                }
            }
            // Once nothing moved this tick, a final forced layout snaps every card exactly into
            // place before the completion event is raised.
            if (redraw && !isAnimating)
            {
                UpdateSprites(true);
                OnCardSpriteAnimationCompleted?.Invoke();
            }
        }
    }

    /// <summary>
    /// Controls whether Start restores from SolitaireStateCache and whether OnExitScene saves to
    /// it.
    /// </summary>
    public bool ShouldSaveGameState;
    /// <summary>
    /// Set by the restart confirmation; FixedUpdate plays the new-game sound on its next tick and
    /// clears this flag.
    /// </summary>
    public static bool PlayNewGameSound = false;

    #region Button Press Methods

    /// <summary>
    /// Resets the per-game counters, deals with the given seed and rebuilds all sprites. It hides
    /// both popups, raises OnNewGame and reapplies the hint and click settings.
    /// </summary>
    public void NewGame(int seed = 0)
    {
        didIncrementGamePlayed = false;
        autoPlayFrames = 0;
        undosUsed = 0;

        game.NewGame(seed);
        CreateSprites();
        UpdateSprites(true);
        gameResultPopup.SetActive(false);
        loseGamePopup.SetActive(false);
        OnNewGame?.Invoke();
        pulseTimer = 10000f;
        setUpHint();
        game.setClickVariables(maxTimeBetweenClick,doubleClickOn);
    }

    public void RestartOnClickNeedConfirm()
    {
        if (loseGamePopup || gameResultPopup)
        {
            gameResultPopup.SetActive(false);
            loseGamePopup.SetActive(false);
        }
        // Confirming starts a new game with seed 0 and queues its sound; cancelling does nothing.
        restartModal.SetupModal(() => {
            NewGame(0);
            PlayNewGameSound = true;
        }, () => { });
        restartModal.showModal();
    }
    public void ExitOnClickNeedConfirm()
    {
        if (loseGamePopup || gameResultPopup)
        {
            gameResultPopup.SetActive(false);
            loseGamePopup.SetActive(false);
        }
        exitModal.SetupModal(() => {
            SceneNavigator.GoToLastHub();
        }, () => { });
        exitModal.showModal();
    }

    public void ShowForfeitGameModal()
    {
        if (loseGamePopup || gameResultPopup)
        {
            gameResultPopup.SetActive(false);
            loseGamePopup.SetActive(false);
        }

        if (forfeitModal == null) { return; } // The ths component in the scene might not have the modal attatches. This is the case for widgets.

        forfeitModal.SetupModal(() => {
            ForfeitGame();
        }, () => { });
        forfeitModal.showModal();
    }

    /// <summary>
    /// Shows the result popup fully opaque. OnGameForfeit subscribers handle what happens next; if
    /// there are none, a new game starts at once.
    /// </summary>
    public void ForfeitGame() {
        gameResultPopup.SetActive(true);
        gameResultPopup.GetComponent<CanvasGroup>().alpha = 1;
        loseGamePopup.SetActive(false);

        if (OnGameForfeit != null)
        {
            OnGameForfeit();
        }
        else
        {
            NewGame(0);
        }
    }

    /// <summary>
    /// Ignored while cards animate, while moves are queued, or after a win or loss, and it always
    /// cancels pending auto-play. A successful undo rebuilds every sprite instead of animating,
    /// hides both popups and raises OnUndo.
    /// </summary>
    public void Undo()
    {
        autoPlayFrames = 0;
        if (isAnimating)
        {
            return;
        }

        if(game.HasQueuedMoves())
        {
            return;
        }

        if (game.IsWon())
        {
            return;
        }

        if (game.IsLoss())
        {
            return;
        }

        if (game.Undo())
        {
            CreateSprites();
            gameResultPopup.SetActive(false);
            loseGamePopup.SetActive(false);

            SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.Undo);

            OnUndo?.Invoke();
        }
    }
    /// <summary>
    /// Uses the same guards as Undo, but it leaves pending auto-play and the popups alone.
    /// </summary>
    public void Redo()
    {
        if (isAnimating)
        {
            return;
        }

        if (game.HasQueuedMoves())
        {
            return;
        }

        if (game.IsWon())
        {
            return;
        }

        if (game.IsLoss())
        {
            return;
        }

        if (game.Redo())
        {
            CreateSprites();

            SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.Redo);

            OnRedo?.Invoke();
        }
    }
    public float hintDuration = 3;
    public Color pulseColor = Color.red;
    public Color pulseColorEnd = Color.white;
    public float pulseTime = 0.5f;

    /// <summary>
    /// White for a normal hint; Hint sets it to red when no move exists.
    /// </summary>
    private Color hintColor = Color.white;
    private float pulseTimer;

    // Destroys the line if it's currently on the board
    private void _removeHint()
    {
        if (hintLine != null)
        {
            Destroy(hintLine);
            hintLine = null;
        }
    }

    protected int hintIndex = 0;
    GameObject hintLine = null;
    /// <summary>
    /// When no move exists, it pulses the first stack red with a fail sound. Otherwise it cycles
    /// through the filtered moves on each press: 0, 1, 2, 0 for three moves. Moves that come from
    /// solver prediction stacks pulse the first stack instead of a card.
    /// </summary>
    public void Hint()
    {
        if (game.IsWon())
        {
            return;
        }

        if (DragDropCardsComponent.DraggedInstance != null || CardComponent.SelectedInstance != null) {
            return;
        }

        List<Move> moves = game.solver.FindMoves();
        if (moves.Count == 0)
        {
            Transform btrans = ((game.stacks[0].gameObject as GameObject).transform);
            hintColor = Color.red;
            playHintAnimation(btrans);
            SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.MoveCardFail);
            return;
        }

        SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.Hint);
        _removeHint();
        GameObject line = new GameObject("line");
        line.transform.SetParent(gameObject.transform);
        var _ = UnityEngine.Resources.Load<Sprite>("Images/TriPeaks/hintArrow");

        // filter moves to prevent redundant moves when pressing hint repeatedly
        List<Move> filteredMoves = new List<Move>();
        bool wasteTopCardMoveAdded = false;
        foreach (Move candidateMove in moves)
        {
            // Prediction moves are reduced to at most one. A prediction move of the card already
            // on top of the Waste is dropped, while ordinary moves are all kept.
            if (candidateMove.fromStack is SolverPredictionSolStack)
            {
                if (!(((SolverPredictionSolStack)candidateMove.fromStack).referencedStack is Waste) || candidateMove.fromStack[candidateMove.cardIndex] != game.FindStack<Waste>().TopCard())
                {
                    if (!wasteTopCardMoveAdded)
                    {
                        filteredMoves.Add(candidateMove);
                        wasteTopCardMoveAdded = true;
                    }
                }          
                continue;
            }

            filteredMoves.Add(candidateMove);
        }
        moves = filteredMoves;

        if (setHintIndexAtZero)
        {
            hintIndex = 0;
            setHintIndexAtZero = false;
        }
        else
        {
            hintIndex = (hintIndex + 1) % moves.Count;
        }
        Move move = moves[hintIndex];

        hintColor = Color.white;
        if ((moves.Count == 0) || (moves[hintIndex].fromStack is SolverPredictionSolStack))
        {
            Transform btrans = ((game.stacks[0].gameObject as GameObject).transform);
            playHintAnimation(btrans);
        }
        else {
            playHintAnimation(move);
        }

        SolitaireEngine.Card fromCard = move.fromStack.CardAt(move.cardIndex);
         SolitaireEngine.Card toCard = move.toStack.TopCard();
        Vector3 hintStartPos = ((GameObject)fromCard.gameObject).transform.position;
        GameObject   hintToStack = (GameObject)toCard.gameObject;
        if (hintToStack == null)
        {
            hintToStack = (GameObject)move.toStack.gameObject;
        }
        Vector3 direction = hintToStack.transform.position - hintStartPos;
        // The empty "line" object is kept so that _removeHint destroys it on the next hint, drag,
        // animation or rebuild.
        hintLine = line;
    }

    /// <summary>
    /// Returns false, with no sound or relayout, when the engine refuses to reshuffle. On success
    /// the relayout is not forced, so cards animate into place.
    /// </summary>
    public bool ReshuffleAndDeal()
    {
        if (!game.ReshuffleAndDeal())
        {
            return false;
        }
        SoundEffectsComponent.PlayEffect(SoundEffect.Deal);
        UpdateSprites(false);
        return true;
    }

    /// <summary>
    /// Checks whether the cards from cardIndex to the top may be built onto the target stack. On
    /// success it moves them. On failure it plays the fail sound and relays out anyway, which sends
    /// dragged cards back to their slots.
    /// </summary>
    public bool MoveAndBuild(SolitaireEngine.SolStack from, int cardIndex, SolitaireEngine.SolStack to) {
        SolitaireEngine.Stack fromSet = from.CardsAt(cardIndex);
        bool canBuildTo = game.CanBuild(to, fromSet, from);
        if (canBuildTo) {
            game.MoveAndBuild(from, cardIndex, to);
            UpdateSprites();
            return true;
        }
        SoundEffectsComponent.PlayEffect(SoundEffect.MoveCardFail);
        UpdateSprites();
        return false;
    }

    /// <summary>
    /// Replays the current deal through the engine, resets the counters and rebuilds all sprites.
    /// </summary>
    public void Restart()
    {
        didIncrementGamePlayed = false;
        undosUsed = 0;
        game.Restart();
        CreateSprites();
    }

    #endregion

    /// <summary>
    /// Reacts to a key press only once: after any key goes down, input is ignored until every key
    /// is released. A undoes, B redoes and C reshuffles. These call the engine directly, without
    /// the animation and end-of-game checks that Undo and Redo apply.
    /// </summary>
    void _getKeyInput()
    {
        if (hasKeyDown)
        {
            if (!Input.anyKey) {
                hasKeyDown = false;
            }
            return;
        }
        hasKeyDown = Input.anyKey;

        if (Input.GetKeyDown(KeyCode.A)) {
            if (game.Undo()) {
                CreateSprites();
            }
        }
        if (Input.GetKeyDown(KeyCode.B)) {
            if (game.Redo()) {
                CreateSprites();
            }
        }
        if (Input.GetKeyDown(KeyCode.C)) {
            game.ReshuffleAndDeal();
        }
    }

    public void back()
    {
        // Loads ReturnScene through LoaderManager.
        var loaderData = new LoaderSettings
        { 
            nextScenes = new[] {ReturnScene},
        }; 
        LoaderManager.instance.Load(loaderData);
    }

    /// <summary>
    /// Called once per game from FixedUpdate, after the win is counted in stats. While a
    /// TripeaksTutorial is active, the popup, win sound and victory event are skipped. OnGameWin is
    /// raised in either case.
    /// </summary>
    public virtual void OnWin()
    {
        bool isWon = game.IsWon();
        SolitaireEngine.Utility.Log("Hey this is where we call cloudscriot for the win!");

        
        bool showGameResponsePopup = true;
        
        // This handles the (badly-written) isomorphic tutorial script. It will show it's own popups by default.
        // The nonisomorphic mode of this game will auto-dismiss it's popup lol.
        TripeaksTutorial tuto = FindObjectOfType<TripeaksTutorial>();
        if (tuto != null && tuto.tutorialActive) { 
            showGameResponsePopup = false;
        }

        if (showGameResponsePopup) {
            gameResultPopup.SetActive(true);
            loseGamePopup.SetActive(false);
            SoundEffectsComponent.PlayEffect(SoundEffect.Win);
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new TriPeaksVictoryAnimationTriggered());
        }
        if (OnGameWin != null)
        {
            OnGameWin();
        }
    }

    public virtual void OnLoss()
    {
        if (OnGameLoss != null)
        {
            OnGameLoss();
        }
    }

    /// <summary>
    /// Coroutine that hides the group, waits, and then fades it in with DOTween. Negative overrides
    /// mean the default wait and a one-second fade. On a win it waits one more second and plays
    /// every games_particleSequencer in the scene.
    /// </summary>
    public IEnumerator showEndGameCanvasGroup(CanvasGroup cg, float waitTimeOverride = -1, float fadeDurationOverride = -1)
    {
        cg.alpha = 0;
        if (waitTimeOverride < 0)
        {
            yield return new WaitForSeconds(waitTimeWinModal);
        }
        else
        {
            yield return new WaitForSeconds(waitTimeOverride);
        }

        float fadeDur = fadeDurationOverride < 0 ? 1f : fadeDurationOverride;

        cg.DOFade(1, fadeDur);
        if (game.IsWon())
        {
            yield return new WaitForSeconds(1);
            foreach (var j in FindObjectsOfType<games_particleSequencer>()) {
                j.PlayParticles();
            }
        }
    }

    bool didIncrementGamePlayed = false;
    /// <summary>
    /// Last elapsed time shown by _updateGameStats; it stops changing once the game ends.
    /// </summary>
    public System.TimeSpan gameTimeSpan = new System.TimeSpan();
    StatsComponent statsComponent;
    private int autoPlayFrames = 0;

    /// <summary>
    /// Also resumes the timer that CheckIfNoMovesAvailable paused.
    /// </summary>
    public void HideGameOverModalPopup()
    {
        loseGamePopup.SetActive(false);
        UnpauseTimer();
    }

    public SolitaireGame GetSolitaireGame()
    {
        return solitaireGame;
    }

    public BonusCards GetBonusCards()
    {
        return bonusCardsStatus;
    }

    public void OnDrawGizmos()
    {
    }

    public SolitaireEngine.SolStack selectedStack;
    public SolitaireEngine.Card selectedCard;
    public SolitaireEngine.SolGame game;
    protected Sprite[] sprites;
    protected Cardset spriteIndices;

    public void PauseTimer()
    {
        if (game != null)
        {
            game.timePaused = true;
        }
    }

    public void UnpauseTimer()
    {
        if (game != null)
        {
            game.timePaused = false;
        }
    }

    /// <summary>
    /// Only OpenTop moves score, using the TableauFaceUp value. The score never drops below zero: a
    /// score of 3 plus -5 becomes 0.
    /// </summary>
    void AddPointsFlippingUp(SolitaireEngine.Move move)
    {
        if (move.moveType == SolitaireEngine.Move.MoveType.OpenTop)
        {
            game.score = Mathf.Max(0, game.score + GetPointValueFromMoveType(MovesAndScoreValue.cardMoveType.TableauFaceUp));
        }
    }
    /// <summary>
    /// Classifies the move by the types of its source and target stacks. Any pair not listed counts
    /// as NoMove, which must also have an entry in pointsAndMove. The score is floored at zero.
    /// </summary>
    void AddPointsByMoveType(SolitaireEngine.SolStack from, int cardIndex, SolitaireEngine.SolStack to)
    {
        MovesAndScoreValue.cardMoveType moveType;
        if (from is SolitaireEngine.Waste && to is SolitaireEngine.Tableau)
        {
            moveType = MovesAndScoreValue.cardMoveType.WasteToTableau;
        }
        else if (from is SolitaireEngine.Waste && to is SolitaireEngine.Foundation)
        {
            moveType = MovesAndScoreValue.cardMoveType.WasteToFoundation;
        }
        else if (from is SolitaireEngine.Foundation && to is SolitaireEngine.Tableau)
        {
            moveType = MovesAndScoreValue.cardMoveType.FoundationToTableau;
        }
        else if (from is SolitaireEngine.Tableau && to is SolitaireEngine.Foundation)
        {
            moveType = MovesAndScoreValue.cardMoveType.TableauToFoundation;
        }
        else
        {
            moveType = MovesAndScoreValue.cardMoveType.NoMove;
        }

        game.score = Mathf.Max(0, game.score + GetPointValueFromMoveType(moveType));
    }

    void ResetHintIndex()
    {
        hintIndex = 0;
        setHintIndexAtZero = true;
    }

    /// <summary>
    /// Takes the same arguments as AddPointsByMoveType, ignores them, and just restarts the hint
    /// cycle.
    /// </summary>
    void ResetHintIndex(SolitaireEngine.SolStack from, int cardIndex, SolitaireEngine.SolStack to)
    {
        ResetHintIndex();
    }

    /// <summary>
    /// When the game is neither won nor lost and the solver finds no move, it shows the forfeit
    /// button. The first time in a game it also shows the lose popup, plays the loss sound and
    /// pauses the timer. In every other case the forfeit button is hidden.
    /// </summary>
    void CheckIfNoMovesAvailable()
    {
        if (!game.IsWon() && !game.IsLoss() && game.solver.FindMoves().Count == 0)
        {
            //if first time unwinnable per game
            if (!forfeitDetectedThisGame)
            {
                gameResultPopup.SetActive(false);
                loseGamePopup.SetActive(true);
                StartCoroutine(showEndGameCanvasGroup(loseGamePopup.GetComponent<CanvasGroup>()));

                SoundEffectsComponent.PlayEffect(SoundEffect.Loss);

                forfeitDetectedThisGame = true;


                PauseTimer();
            }

            forfeitButton.SetActive(true);
        }
        else
        {
            forfeitButton.SetActive(false);
        }
    }


    [System.Serializable]
    public struct MovesAndScoreValue
    {
        public enum cardMoveType
        {
            WasteToTableau,
            WasteToFoundation,
            TableauToFoundation,
            FoundationToTableau,
            TableauFaceUp,
            Undo,
            Win,
            NoMove,
        }

        public cardMoveType move;
        public int points;
    }


    /// <summary>
    /// Returns the first entry whose move type matches; a type missing from the table throws
    /// ArgumentException.
    /// </summary>
    public int GetPointValueFromMoveType(MovesAndScoreValue.cardMoveType move)
    {
        foreach (MovesAndScoreValue pair in pointsAndMove)
        {
            if (move == pair.move)
            {
                return pair.points;
            }
        }

        throw new ArgumentException("This move type is invalid");
    }

    public void ApplyUndoPenalty()
    {
       // Charges the Undo value once per undo used, floored at zero. With a value of -10, three
       // undos and a score of 25, the result is 0.
       game.score = Mathf.Max(0, game.score + GetPointValueFromMoveType(MovesAndScoreValue.cardMoveType.Undo) * undosUsed);
    }

    /// <summary>
    /// Share of the camera height given to the card grid, used in CreateSprites.
    /// </summary>
    protected virtual float cardVerticalSizeMultiplier { get; } = 0.9f;
    protected virtual float cardHorizontalSizeMultiplier { get; } = 0.98f;
    /// <summary>
    /// Fan step for face-down cards relative to the step for face-up cards, which is 1.
    /// </summary>
    protected virtual float cardVerticalOffsetMultiplier { get; } = 0.65f;

    /// <summary>
    /// Base camera position. PositionCamera scales it by the board's share of the screen height and
    /// subtracts 10 from z.
    /// </summary>
    public Vector3 cameraOffset = new Vector3(0, 0.35f, 0);

    public string ReturnScene = "HomeInterior_Art";

    #pragma warning restore CS0618
}
